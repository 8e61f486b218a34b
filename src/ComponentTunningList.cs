/*
 * Keeps a persistent list of components, each named by a type name and an object path, with float
 * properties chosen for tuning and their ranges. Instance loads the asset from Resources and works
 * on clones of its entries. The static get and set helpers find entries by name and path, and
 * setObjectComponent adds one when it is absent. Each ObjectCompnent resolves its live Component
 * lazily and reads or writes registered floats through its indexer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ComponentTunningList : ScriptableObject{
    private static ComponentTunningList mInstance = null;
	public List<ObjectCompnent> objectsComponents = new List<ObjectCompnent>();
    public bool liveUpdate = true;
    /// <summary>
    /// These combine into Assets/Resources/componentTunningList.asset, while Resources.Load below
    /// uses only the bare file name.
    /// </summary>
    private static string mlPath = "Assets/Resources";
    private static string mlFileName = "componentTunningList";
    private static string mlFullFileName = mlPath + "/" + mlFileName + ".asset";

    [Serializable]
    public class ComponentProperty
    {
        public string name;
        public float initValue;
        public float startValue; 
        public float endValue; 
        public float slidValue;

		/// <summary>
		/// The component's current value becomes the initial value and the range start, with the
		/// end one above it; for example 2.5 gives a range of 2.5 to 3.5.
		/// </summary>
		public ComponentProperty(Component comp, string pName){
			name = pName;
			initValue = startValue = endValue = utiles.GetComponentFValue(comp, name);
			endValue++;
		}
		/// <summary>
		/// Clone uses this copy constructor so a cloned entry shares no property objects with its
		/// source.
		/// </summary>
		public ComponentProperty(ComponentProperty src){
			name = src.name;
			initValue = src.initValue;
            startValue = src.startValue;
            endValue = src.endValue;
            slidValue = src.slidValue;
		}
    };

    [Serializable]
    public class ObjectCompnent{
        public bool isFloaded = false;
        public int selectedProp = 0;
        public string name;
        public string fullPathObject;
        public Component objectComponent;
        public List<ComponentProperty> propertys;
		public string[] floatProperies = new string[0];
		public ObjectCompnent(string Name, string FPathObject){
			name = Name;
			fullPathObject = FPathObject;
			propertys = new List<ComponentProperty>();
            isFloaded = false;
            selectedProp = 0;
		}
        // getter property
        public Component component{
            get{
                getcomp();
                return objectComponent;
            }
        }
        private bool getcomp(){
            if (objectComponent != null) return true;
            Transform ct = utiles.Find(this.fullPathObject);
            if (ct == null) return false;
            string t = this.name;
            // A qualified name such as a.b.Type is cut to its last segment, Type, before the
            // lookup by name.
            if (t.IndexOf(".") >= 0){
                string[] part = t.Split(new char[]{'.'});
                t = part[part.Length-1];
            }
			objectComponent = ct.GetComponent(t);
			if (objectComponent){
				floatProperies = utiles.GetAllFloats(objectComponent);
			}
            return objectComponent != null;
        }

        /// <summary>
        /// Reads and writes go to the live component, not to the stored ComponentProperty. The list
        /// lookup only checks that the name was registered, and any failure logs an error and reads
        /// as 0.
        /// </summary>
        public float this[string pname]{
            get{
				if(!this.getcomp()){Debug.LogError("objetc is null");return 0;}
                ComponentProperty p =  this.propertys.Find(delegate(ComponentProperty x) { return x.name.Equals(pname); });
                if (p == null) {Debug.LogError("property not added"); return 0;}
                return utiles.GetComponentFValue(objectComponent, pname);
            }
            set{
				if(!this.getcomp()){Debug.LogError("objetc is null");return;}
                ComponentProperty p = this.propertys.Find(delegate(ComponentProperty x) { return x.name.Equals(pname); });
                if (p == null) {Debug.LogError("property not added"); return;}
                utiles.SetComponentFValue(objectComponent, pname, value);
            }
        }
		public bool addProperty(string pName){
			this.propertys.Add(new ComponentProperty( this.component, pName));
			return true;
		}
        /// <summary>
        /// The clone keeps name, path and properties but not the resolved component, float names or
        /// selection, so it resolves again when used.
        /// </summary>
        public ObjectCompnent Clone(){
			ObjectCompnent o = new ObjectCompnent(this.name, this.fullPathObject);
            foreach(ComponentProperty p in propertys){
				o.propertys.Add(new ComponentProperty(p));
            }
            return o;
        }
    }

    // singleton class -------------------------------
    public static ComponentTunningList Instance{
        get{
            if(mInstance == null){
                // A fresh instance is built and clones of the saved asset's entries added, so edits
                // change this instance rather than the loaded asset.
                mInstance = (ComponentTunningList)ScriptableObject.CreateInstance(typeof(ComponentTunningList));
                ComponentTunningList tunning = Resources.Load(mlFileName, typeof(ComponentTunningList)) as ComponentTunningList;
                if (tunning) mInstance.objectsComponents.AddRange(tunning.objectsComponents.ConvertAll(o => o.Clone()));
            }
            return mInstance;
        }
    }
    // static methodes ------------------
    public static int getObjectComponent(string cName, string fName){
        return Instance.iGetObjectComponent(cName, fName);
    }
    /// <summary>
    /// A linear scan that must match both name and path, returning -1 when no entry matches.
    /// </summary>
    public int iGetObjectComponent(string cName, string fName){
        for (int i=0; i<this.objectsComponents.Count; i++){
            if (cName.Equals(this.objectsComponents[i].name) && 
                fName.Equals(this.objectsComponents[i].fullPathObject)){
                return i;
            }
        }
        return -1;
    }


    public static int setObjectComponent(string cName, string fName){
        return Instance.iSetObjectComponent(cName, fName);
    }
    /// <summary>
    /// Matches like iGetObjectComponent but appends a new entry when none matches, so the index
    /// returned always points at an entry and no name and path pair is added twice.
    /// </summary>
    private int iSetObjectComponent(string cName, string fName){
        for (int i=0; i<this.objectsComponents.Count; i++){
            if (cName.Equals(this.objectsComponents[i].name) && 
                fName.Equals(this.objectsComponents[i].fullPathObject)){
                return i;
            }
        }
        this.objectsComponents.Add(new ObjectCompnent(cName,fName));
        return this.objectsComponents.Count - 1;
    }

}
