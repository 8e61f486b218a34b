using UnityEngine;
public class DriverCustomizer : MonoBehaviour
{
    // bodies
    public Transform helmet;

    public Transform body;

    private string current_body_texture;

    private string current_helmet_texture;

    private SkinnedMeshRenderer bodyMesh;

    private SkinnedMeshRenderer helmetMesh;

    private string defaultHelmet = "standardhelmet";

    private string defaultSuit = "Body/racerDiff1";

    private scrollerNextButton snb;

    // animation
    private Animation racerAnimation;

    public Combination[] colorCombinations;

    private int currentCombination = 0;
    [System.Serializable]
    public class Combination
    {
        public string name = "Combo";
        public string body_texture;
        public string face_texture;
        public string helmet_texture;
    }

    void Start()
    {
        Reset();
    }

    void OnEnable()
    {
        // subscribe to in_app_purchase successfully
        ToggleUnlockButton.OnInAppVerificationComplete += ChangeHelmet;
    }

    void OnDisable()
    {
        ToggleUnlockButton.OnInAppVerificationComplete -= ChangeHelmet;
    }



    public void Reset()
    {

        ChangeHelmet();

        ChangeBody();


        playAnimation();
    }

    public void ChangeHelmet()
    {

        current_helmet_texture= PlayerPrefsWrapper.GetString("driver_helmet_texture", defaultHelmet);

        string _helmetStatusKey = current_helmet_texture + "_locked_status";
        if (PlayerPrefsWrapper.GetString(_helmetStatusKey).Equals("true"))
        {
            current_helmet_texture = defaultHelmet;

            PlayerPrefsWrapper.SetString("driver_helmet_texture", current_helmet_texture);

        }




		utiles.ClearChildren (helmet);

		GameObject prefab = Resources.Load<GameObject> (current_helmet_texture);
		if (prefab == null) {
			Debug.LogError ("Can not find prefab " + current_helmet_texture);
			return;
		}


        GameObject _helmet = (GameObject)Instantiate(prefab);
        GhutraAnimation _ghutraAnimation = _helmet.GetComponent<GhutraAnimation>();
        if (_ghutraAnimation != null)
        {
            Destroy(_ghutraAnimation);
        }

		_helmet.name = current_helmet_texture;
		_helmet.transform.parent = helmet;
		_helmet.transform.localPosition = Vector3.zero;
		_helmet.transform.localScale = prefab.transform.localScale;
		_helmet.transform.localRotation = prefab.transform.localRotation;

    }

    public void ChangeBody()
    {
        current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture", defaultSuit);


        if (bodyMesh == null)
        {
            bodyMesh = body != null ? body.GetComponent<SkinnedMeshRenderer>() : null;
        }
        if (bodyMesh != null)
        {
			Material bodyMaterial  =new Material(   bodyMesh.renderer.material);// copy of the source texture
			bodyMaterial.mainTexture = ( Texture2D ) Resources.Load( TexturesReplacerListData.GetAlternativeTextureName( current_body_texture ), typeof( Texture2D ) );
			bodyMesh.renderer.material = bodyMaterial;
        }



    }

    private void OnUserDataChanged()
    {
        Reset();
    }

    private void playAnimation()
    {
        if(racerAnimation == null)
        {
            racerAnimation = transform.GetComponentInChildren<Animation>();
        }
        if (racerAnimation && racerAnimation["selectIdle"] != null)
        {
            racerAnimation.CrossFade("selectIdle", 0.3f);
            racerAnimation.CrossFadeQueued("idleStanding", 0.3f);

        }
    }

    private void playLookAtAnimation()
    {
            if(racerAnimation == null)
                {
                        racerAnimation = transform.GetComponentInChildren<Animation>();
                }
            if (racerAnimation && racerAnimation["LookAtCar"] != null) {
                    racerAnimation.CrossFade("LookAtCar", 0.3f);
                    racerAnimation.CrossFadeQueued("idleStanding", 0.3f);

            }
    }

    private void applyColorCombo(int index)
    {
		if (index < 0 || index > colorCombinations.Length-1) {
			return;
		}

		Combination combo = colorCombinations [index];
		current_body_texture = combo.body_texture;

		if (bodyMesh == null) {
			bodyMesh = body != null ? body.GetComponent<SkinnedMeshRenderer>() : null;
		}
		if (bodyMesh != null) {
			Material bodyMaterial = new Material (bodyMesh.renderer.material);// copy of the source texture
			bodyMaterial.mainTexture = (Texture2D)Resources.Load (TexturesReplacerListData.GetAlternativeTextureName( current_body_texture ), typeof(Texture2D));
			Destroy (bodyMesh.renderer.material);
			bodyMesh.renderer.material = bodyMaterial;
		}

		PlayerPrefsWrapper.SetInt ("driver_color_combo", index);
		PlayerPrefsWrapper.SetString ("driver_body_texture", current_body_texture);
		PlayerPrefsWrapper.Save ();


    }

    public void Change()
    {

                    // if this scrollpanel is platinum and user is not buying it, don't change players

                    if (snb == null)
                    {
                            snb = FindObjectOfType(typeof(scrollerNextButton)) as scrollerNextButton;
                    }

                    if(snb != null && snb.IsSelectedCarLocked())
                    {
                            return;
                    }


                if (currentCombination < colorCombinations.Length -1)
                 {
                               currentCombination++;
                         }
                         else
                         {
                               currentCombination = 0;
                         }

                applyColorCombo(currentCombination);
    }

    // for look at animation
#if ( UNITY_EDITOR )
    void OnMouseDown()
    {
        playLookAtAnimation();
    }
#endif

}
