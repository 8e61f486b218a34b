/*
 * Lets the player pick body, face, helmet and flag textures for the driver model and remembers
 * each choice in preferences. Start restores each saved name, seeding it with the first list entry
 * when nothing is saved, and puts a new material carrying the matching Resources texture on each
 * part's SkinnedMeshRenderer. Each Change method moves one part to the next name in its list with
 * wraparound, rebuilds that part's material, saves and flushes the name and, except for the flag,
 * replays the select animation. Names pass through
 * TexturesReplacerListData.GetAlternativeTextureName before loading, and OnUserDataChanged reruns
 * Start to rebuild everything.
 */
using UnityEngine;
public class DriverSelector2 : MonoBehaviour
{
    // bodies
    public Transform body;

    /// <summary>
    /// Resources texture names cycled by Change; the first entry becomes the default when no body
    /// is saved.
    /// </summary>
    public string[] body_textures;
    
    // faces
    public Transform face;

    /// <summary>
    /// Cycled by ChangeFace; the first entry is the default when no face is saved.
    /// </summary>
    public string[] face_textures;
    
    // helmets
    public Transform helmet;

    /// <summary>
    /// Cycled by ChangeHelmet; the first entry is the default when no helmet is saved.
    /// </summary>
    public string[] helmet_textures;

    // flags
    public Transform flag;

    /// <summary>
    /// Cycled by ChangeFlag; the first entry is the default when no flag is saved.
    /// </summary>
    public string[] flag_textures;
    
    /// <summary>
    /// The current names mirror the driver_*_texture preferences and are what the next-name helpers
    /// look up in their lists.
    /// </summary>
    private string current_body_texture;

    private string current_face_texture;

    private string current_helmet_texture;

    private string current_flag_texture;

    /// <summary>
    /// Set in Start and fetched again by each Change method right before use.
    /// </summary>
    private SkinnedMeshRenderer bodyMesh;

    private SkinnedMeshRenderer faceMesh;

    private SkinnedMeshRenderer helmetMesh;

    private SkinnedMeshRenderer flagMesh;

    /// <summary>
    /// Looked up on the first call to Change and reused afterwards.
    /// </summary>
    private scrollerNextButton snb;

    /// <summary>
    /// Each part is handled on its own: an empty list leaves that part's name exactly as read from
    /// preferences, even when empty.
    /// </summary>
    void Start()
    {
        

        // since is resources folder we have to load from resource folder

        current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");
        // A saved value only counts when non-empty; otherwise the first entry is stored as the
        // default and used.
        if (body_textures.Length > 0 && current_body_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString("driver_body_texture", body_textures[0] );
            current_body_texture = body_textures[0];
        }

        current_face_texture = PlayerPrefsWrapper.GetString("driver_face_texture");
        if (face_textures.Length > 0 &&  current_face_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString("driver_face_texture", face_textures[0] );
            current_face_texture = face_textures[0];
        }


        current_helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture");
        if (helmet_textures.Length > 0 && current_helmet_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString( "driver_helmet_texture",helmet_textures[0]);
            current_helmet_texture = helmet_textures[0];
        }

        current_flag_texture = PlayerPrefsWrapper.GetString("driver_flag_texture");
        if (flag_textures.Length > 0 && current_flag_texture == string.Empty)
        {
            PlayerPrefsWrapper.SetString("driver_flag_texture", flag_textures[0]);
            current_flag_texture = flag_textures[0];
        }

        // body, face and helmet must be assigned for these calls; flag alone is checked and may be
        // left unassigned.
        bodyMesh = body.GetComponent<SkinnedMeshRenderer>();
        faceMesh = face.GetComponent<SkinnedMeshRenderer>();
        helmetMesh = helmet.GetComponent<SkinnedMeshRenderer>();

        if (flag)
        {
            flagMesh = flag.GetComponent<SkinnedMeshRenderer>();
        }

        if (bodyMesh != null)
        {
            Material bodyMaterial  = new Material(   bodyMesh.renderer.material);// copy of the source texture
            // If Resources.Load finds nothing under the mapped name, the cast yields null and the
            // part is left with no main texture.
            bodyMaterial.mainTexture = (Texture2D) Resources.Load( TexturesReplacerListData.GetAlternativeTextureName( current_body_texture ), typeof( Texture2D ) ); 
            bodyMesh.renderer.material = bodyMaterial;
        }

        if (faceMesh != null)
        {
            Material faceMaterial = new Material(faceMesh.renderer.material);// clone
            faceMaterial.mainTexture = (Texture2D) Resources.Load( TexturesReplacerListData.GetAlternativeTextureName( current_face_texture ), typeof( Texture2D ) ); 
            faceMesh.renderer.material = faceMaterial;
        }

        if (helmetMesh != null)
        {
            Material helmetMaterial = new Material(helmetMesh.renderer.material);// clone
            helmetMaterial.mainTexture = (Texture2D)Resources.Load(
                TexturesReplacerListData.GetAlternativeTextureName(current_helmet_texture), typeof(Texture2D));
            helmetMesh.renderer.material = helmetMaterial;
        }

        if (flagMesh != null)
        {
            Material flagMaterial = new Material(flagMesh.renderer.material);// clone


            flagMaterial.mainTexture = (Texture2D)Resources.Load(
                TexturesReplacerListData.GetAlternativeTextureName(current_flag_texture), typeof(Texture2D));
            flagMesh.renderer.material = flagMaterial;
        }



    }

    public void Change()
    {

                    // if this scrollpanel is platinum and user is not buying it, don't change players
                    if (snb == null)
                    {
                            snb = FindObjectOfType(typeof(scrollerNextButton)) as scrollerNextButton;
                    }

                    // A locked selected car blocks body changes; with no scrollerNextButton in the
                    // scene, changes go ahead.
                    if(snb != null && snb.IsSelectedCarLocked())
                    {
                            return;
                    }

        // Checked before the animation so an empty list makes the call do nothing at all.
        if (body_textures.Length == 0)
        {
            return;
        }

       

        // The idle clips play on the Animation of the body's parent: selectIdle fades in over 0.3
        // s and idleStanding is queued after it.
        Animation anim = bodyMesh.transform.parent.animation;
        if (anim && anim["selectIdle"] != null)
        {
            anim.CrossFade("selectIdle", 0.3f);
            anim.CrossFadeQueued("idleStanding", 0.3f);

        }

        // For example, with a body list [a, b] and a current, this gives b; from b it wraps back
        // to a.
        current_body_texture = getBodyTextureNextTo(current_body_texture);

        bodyMesh = body.GetComponent<SkinnedMeshRenderer>();
        if (bodyMesh != null)
        {
            Material bodyMaterial  = new Material(   bodyMesh.renderer.material);// copy of the source texture
            bodyMaterial.mainTexture = (Texture2D) Resources.Load(TexturesReplacerListData.GetAlternativeTextureName( current_body_texture ), typeof( Texture2D ) );
            // The old material is destroyed only after the new one is built from it, so repeated
            // changes do not leave unused material instances behind.
            Destroy(bodyMesh.renderer.material);
            bodyMesh.renderer.material = bodyMaterial;
        }

        // Saved and flushed at once so the choice outlives the session.
        PlayerPrefsWrapper.SetString("driver_body_texture" ,current_body_texture);
        PlayerPrefsWrapper.Save();


    }

    public void ChangeFace()
    {
        if (face_textures.Length == 0)
        {
            return;
        }

        // Uses bodyMesh, so Start must have run and found the body renderer before faces can
        // change.
        Animation anim = bodyMesh.transform.parent.animation;
        if (anim && anim["selectIdle"] != null)
        {
            anim.CrossFade("selectIdle", 0.3f);
            anim.CrossFadeQueued("idleStanding", 0.3f);

        }

        current_face_texture = getFaceTextureNextTo(current_face_texture);

        faceMesh = face.GetComponent<SkinnedMeshRenderer>();
        if (faceMesh != null)
        {
            Material faceMaterial = new Material(faceMesh.renderer.material);// clone
            faceMaterial.mainTexture = (Texture2D) Resources.Load( TexturesReplacerListData.GetAlternativeTextureName( current_face_texture )  , typeof( Texture2D ) );
            Destroy(faceMesh.renderer.material);
            faceMesh.renderer.material = faceMaterial;
        }
        
        // Like the body, the face choice is written and flushed right away.
        PlayerPrefsWrapper.SetString("driver_face_texture",current_face_texture);
        PlayerPrefsWrapper.Save();


    }

    public void ChangeHelmet()
    {
        if ( helmet_textures.Length == 0)
        {
            return;
        }

        // The same select animation as the body and face changes, played on the body's parent.
        Animation anim = bodyMesh.transform.parent.animation;
        if (anim && anim["selectIdle"] != null)
        {
            anim.CrossFade("selectIdle", 0.3f);
            anim.CrossFadeQueued("idleStanding", 0.3f);

        }
        
        current_helmet_texture = getHelmetTextureNextTo(current_helmet_texture);

        helmetMesh = helmet.GetComponent<SkinnedMeshRenderer>();
        if (helmetMesh != null)
        {
            Material helmetMaterial = new Material(helmetMesh.renderer.material);// clone
            helmetMaterial.mainTexture = (Texture2D)Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(current_helmet_texture), typeof(Texture2D));
            Destroy(helmetMesh.renderer.material);
            helmetMesh.renderer.material = helmetMaterial;
        }

        PlayerPrefsWrapper.SetString("driver_helmet_texture", current_helmet_texture);
        PlayerPrefsWrapper.Save();


    }

    /// <summary>
    /// The flag change plays no animation; when flag is unassigned, no material is touched and only
    /// the saved name advances.
    /// </summary>
    public void ChangeFlag()
    {
        if (flag_textures.Length == 0)
        {
            return;
        }
        
        current_flag_texture = getFlagTextureNextTo(current_flag_texture);


        if (flag)
        {
            flagMesh = flag.GetComponent<SkinnedMeshRenderer>();
        }
        if (flagMesh != null)
        {
            Material flagMaterial = new Material(flagMesh.renderer.material);// clone
            flagMaterial.mainTexture = (Texture2D)Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(current_flag_texture), typeof(Texture2D));
            Destroy(flagMesh.renderer.material);
            flagMesh.renderer.material = flagMaterial;
        }
        
        PlayerPrefsWrapper.SetString("driver_flag_texture", current_flag_texture);
        PlayerPrefsWrapper.Save();

    }

    /// <summary>
    /// Finds current_body_texture in the list and returns the following entry, wrapping to the
    /// first; a name not in the list also yields the first entry. The list must not be empty, which
    /// Change checks.
    /// </summary>
    private string getBodyTextureNextTo(string name)
    {
        int _index = 0;
        for (int i = 0; i < body_textures.Length; i++)
        {
            if (body_textures[i] == current_body_texture)
            {
                if (i < body_textures.Length - 1)
                {
                    _index = i + 1;
                }

                break;
            }
        }

        return body_textures[_index];

    }
    /// <summary>
    /// Same wraparound lookup over helmet_textures, driven by current_helmet_texture.
    /// </summary>
    private string getHelmetTextureNextTo(string name)
    {
        int _index = 0;
        for (int i = 0; i < helmet_textures.Length; i++)
        {
            if (helmet_textures[i] == current_helmet_texture)
            {
                if (i < helmet_textures.Length - 1)
                {
                    _index = i + 1;
                }

                break;
            }
        }

        return helmet_textures[_index];

    }

    /// <summary>
    /// Same wraparound lookup over face_textures, driven by current_face_texture.
    /// </summary>
    private string getFaceTextureNextTo(string name)
    {
        int _index = 0;
        for (int i = 0; i < face_textures.Length; i++)
        {
            if (face_textures[i] == current_face_texture)
            {
                if (i < face_textures.Length - 1)
                {
                    _index = i + 1;
                }

                break;
            }
        }

        return face_textures[_index];

    }

    /// <summary>
    /// Same wraparound lookup over flag_textures, driven by current_flag_texture.
    /// </summary>
    private string getFlagTextureNextTo(string name)
    {
        int _index = 0;
        for (int i = 0; i < flag_textures.Length; i++)
        {
            if (flag_textures[i] == current_flag_texture)
            {
                if (i < flag_textures.Length - 1)
                {
                    _index = i + 1;
                }

                break;
            }
        }

        return flag_textures[_index];

    }

    private void OnUserDataChanged()
    {
        // Rerunning Start rereads all four preferences and rebuilds every part's material.
        Start();
    }
}
