/*
 * Spawns the player's chosen car when the scene starts and hooks it into the race scene. The
 * prefab name comes from the car_body_model preference; with a Photon connection the car is
 * created through PhotonNetwork.Instantiate, otherwise the Resources prefab is instantiated
 * locally. The new car is placed at a child of spawnPoints, parented under cars, and handed to
 * CarMain, RelayGUIInput, RacingSystem, RacingHUD and MiniMap when those objects exist. It also
 * applies the saved driver suit and makes sure the car carries road-exit, collision and speed-fine
 * components.
 */
using UnityEngine;



public  class SelectedCar2 : MonoBehaviour{

	public GameObject car;
	
	
	// Use this for initialization
	void Start () {
	if(!enabled){
		return;
	}
	string bodyName = PlayerPrefsWrapper.GetString("car_body_model" );
	// The loaded prefab is used only on the local path; the networked path instantiates by name.
	GameObject body = (GameObject)Resources.Load(bodyName);	
	
	// A car from an earlier Start call is destroyed so only one spawned car remains.
	if(car!=null){
		Destroy(car);
	}
	// Stays on this object's transform when there is no spawnPoints object or it has no children.
	Transform spawnPoint = transform;
		
		GameObject spawnLocation = GameObject.Find("spawnPoints");
		NetworkLobby networkLobby =  FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if (spawnLocation != null && spawnLocation.transform.childCount > 0) {
	    
			 	if (PhotonNetwork.connected)
                {
                    // The child index is parsed from the string form of the local Photon player.
                    spawnPoint = spawnLocation.transform.GetChild(int.Parse(PhotonNetwork.player.ToString()));
                }
                else
                {
                    spawnPoint = spawnLocation.transform.GetChild(0);
                }
		} 
		
		if (PhotonNetwork.connected)
        {
            // PhotonNetwork.Instantiate finds the prefab by name, so bodyName must name a
            // Resources prefab; group 0 is used.
            car =  PhotonNetwork.Instantiate(bodyName, spawnPoint.position, spawnPoint.rotation, 0);
        }
        else
        {
            car =(GameObject) Instantiate(body,spawnPoint.position,spawnPoint.rotation);
        }
		
		
		GameObject carsParent = GameObject.Find("cars");
		// A GameObject named cars must exist in the scene for this parenting.
		car.transform.parent = carsParent.transform;
		
		Transform label = car.transform.FindChild("Label");
		if (label != null)
           {
                // The car's Label child and all its descendants are hidden.
                label.gameObject.SetActiveRecursively(false);
           }
		
		

        GameObject main = GameObject.Find("MAIN");
	   if (main) {
		  CarMain carMain = main.GetComponent<CarMain>();
		  if (carMain) {
			 // Slot 0 of CarMain.Cars is replaced with the new car before it is selected, so Cars
			 // needs at least one element.
			 carMain.Cars[0] = car.GetComponent<CarControl>();
			 carMain.SelectCar(car.GetComponent<CarControl>());
		  }
		  
		  RelayGUIInput guiInput = main.GetComponent<RelayGUIInput>();
		  
		  if(guiInput){
		  	guiInput.CarObject = car;
		  }
		  
		  
	   }
	   
	   
	   GameObject racingSystem  = GameObject.Find("racingSystem");
	   if(racingSystem){
	   	RacingSystem rs = racingSystem.GetComponent<RacingSystem>();
	   	if(rs){
	   			
	   			rs.CarObject = car;
	   	}
	   }
	  
	   
	   GameObject hud = GameObject.Find("racingHUD");
	   if(hud){
	   	RacingHUD rhud = hud.GetComponent<RacingHUD>();
	   	if(rhud){
	   		rhud.Car = car;
	   	}
	   }
	   
	   
	   GameObject miniMap = GameObject.Find("miniMap/Camera");
	   if(miniMap){
	   	MiniMap map = miniMap.GetComponent<MiniMap>();
	   	if(map){
	   		map.target = car;
	   	}
	   }
		
	   // The suit texture is read from a Material loaded under the saved driver_body_texture name,
	   // so that resource must be a Material.
	   GameObject racer = GameObject.Find("Racer/body");
	   if(racer!=null){
	   	      string _driver_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture" );
                   Material suitMaterial = (Material)Resources.Load(_driver_body_texture);
		   racer.renderer.material.mainTexture = suitMaterial.mainTexture;
	   }


            OutOfRoadChecking outOfRoad = car.GetComponent<OutOfRoadChecking>();
                    if (outOfRoad == null)
                    {
                            outOfRoad = car.AddComponent<OutOfRoadChecking>();
                    }
                    // Road-exit events go to racingSystem only; any targets already on the
                    // component are replaced.
                    outOfRoad.forwardOnOutTo = new GameObject[1];
                    outOfRoad.forwardOnOutTo[0] = GameObject.Find("racingSystem");

                    ForwardOnCollision forwardOnCollision = car.GetComponent<ForwardOnCollision>();

                    if (forwardOnCollision == null)
                    {
                            forwardOnCollision = car.AddComponent<ForwardOnCollision>();
                    }

                    // Collisions are forwarded to racingHUD only, replacing any earlier targets.
                    forwardOnCollision.to = new GameObject[1];

                    forwardOnCollision.to[0] = GameObject.Find("racingHUD");

                    CarSpeedFines speedFines = car.GetComponent<CarSpeedFines>();
                    if (speedFines ==null)
                    {
                        // Added only when missing, so a CarSpeedFines that comes with the prefab
                        // keeps its settings.
                        car.AddComponent<CarSpeedFines>();
                    }


                    Transform minimapCone = car.transform.FindChild("cone");
                    if (minimapCone != null)
                    {
                            // The cone moves to the miniMap layer, so it renders only for cameras
                            // whose culling mask includes that layer.
                            minimapCone.gameObject.layer = LayerMask.NameToLayer("miniMap");
                            Debug.Log(" car " + car.name + " cone is changed to layer " + LayerMask.NameToLayer("miniMap"));
                    }

	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
