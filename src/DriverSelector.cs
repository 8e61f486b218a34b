/*
 * Loads driver suit textures from asset bundles in StreamingAssets and lets the player cycle
 * through them by clicking the object. A coroutine first downloads an index bundle whose main
 * asset lists the texture bundle names, then downloads each named bundle into body_textures at the
 * same index, so the two arrays stay parallel. It then restores the saved choice from the
 * driver_body_texture preference, falling back to the first name, and puts that texture on
 * bodyMesh. Each click moves current_body_texture to the next name, wrapping around, and saves it.
 */
using UnityEngine;
using System.Collections;
public class DriverSelector : MonoBehaviour
{
    
    /// <summary>
    /// Filled by loadDrivers; entry i holds the texture from the bundle named
    /// body_textures_names[i], or null when that bundle gave no asset.
    /// </summary>
    public Texture2D[] body_textures;
    
    // asset bundle names in the StreamingAssets folder
    public string[] body_textures_names;
    
    /// <summary>
    /// Mirrors the driver_body_texture preference and is compared by exact string against
    /// body_textures_names.
    /// </summary>
    private string current_body_texture;

    public GameObject bodyMesh;
    
    /// <summary>
    /// The only place progress and failures of the loading coroutine are reported.
    /// </summary>
    public UILabel loadingLabel;

    private string extension;
    
    
    void Start()
    {  
        // Loading runs as a coroutine so the bundle downloads are spread over frames instead of
        // blocking Start.
        StartCoroutine(loadDrivers());

    }
                
    
    IEnumerator loadDrivers()
	{
        // Each early exit below leaves bodyMesh's texture unchanged and the last label text shows
        // why.
        loadingLabel.text = "start Loading Driver";

        extension = "assetBundle";
        extension = "assetBundle_android";
         string streamingAssetsPath = Application.dataPath + "/StreamingAssets/";
         // On Android the data path is the package file, whose StreamingAssets are read through jar:.
         if (Application.platform == RuntimePlatform.Android)
             streamingAssetsPath = "jar:file://" + Application.dataPath + "!/assets/";

        
         if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && !streamingAssetsPath.Contains("://"))
             streamingAssetsPath = "file://" + streamingAssetsPath;

        loadingLabel.text = "befor get files of drivers " + streamingAssetsPath;

        // The index bundle's main asset is a GameObject whose DriverBodyTextures component lists
        // the texture bundle names, each relative to streamingAssetsPath.
        WWW www = new WWW(streamingAssetsPath + "drivers/allBodyTextures." + extension);

        while (!www.isDone)
        {

            // Yielding the WWW suspends the coroutine until the download is done, so the body runs
            // once with a finished download and the loop then exits.
            yield return www;

            GameObject allBodyTextures = www.assetBundle ? (GameObject)www.assetBundle.mainAsset : null;
            if (allBodyTextures == null)
            {
                loadingLabel.text = "all driver body textures is null";
                // Stops before body_textures_names is replaced, so whatever names were already
                // assigned stay in place.
                yield break;
            }

            body_textures_names = allBodyTextures.GetComponent<DriverBodyTextures>().textures;

        }

        loadingLabel.text = "after get files of drivers";
        // An empty name list means nothing to load, and the later code indexes element 0, so
        // loading ends here.
        if (body_textures_names.Length == 0)
        {
            loadingLabel.text = "no drivers found";
            yield break;
            
        }


            loadingLabel.text = body_textures_names.Length + " files found";
            // Sized to the name list so index i in both arrays refers to the same driver.
            body_textures = new Texture2D[body_textures_names.Length];
            
            float startTime = Time.realtimeSinceStartup;
            
            for (int i = 0; i < body_textures_names.Length; i++)
            {
                        string file = streamingAssetsPath + body_textures_names[i] + "." + extension;

                        loadingLabel.text = "loading " + file  ;

                        www = new WWW(file);

                        while (!www.isDone)
                        {

                            yield return www;

                            // A bundle that yields nothing leaves a null slot instead of stopping
                            // the loop; getBodyTexture then returns null for that name.
                            body_textures[i] = www.assetBundle ? (Texture2D)(www.assetBundle.mainAsset) : null;
                            
  

                        }
            }
            


                    
                        // An empty preference means no driver was saved yet, so the first listed
                        // name becomes the saved default.
                        current_body_texture = PlayerPrefsWrapper.GetString("driver_body_texture");
                        if (current_body_texture == string.Empty)
                        {
                            PlayerPrefsWrapper.SetString("driver_body_texture", body_textures_names[0]);
                            current_body_texture = body_textures_names[0];
                        }
                        
                        Texture2D currentTexture = getBodyTexture(current_body_texture);
                        // A saved name that is not in the list, or whose bundle failed, gives null
                        // here and takes the fallback branch.
                        if (currentTexture != null)
                        {
                            bodyMesh.renderer.material.mainTexture = currentTexture;
                        }
                        else
                        {
                            loadingLabel.text = "stored Driver is null";
                            // fall back to the first driver
                            current_body_texture = body_textures_names[0];

                            currentTexture = getBodyTexture(current_body_texture);
                            bodyMesh.renderer.material.mainTexture = currentTexture;
                        }

                        loadingLabel.text = "loading done";
            
            
       


    }

    void Update()
    {

    }

    void OnMouseDown()
    {
       // With no names, getBodyTextureNextTo would index element 0 of an empty array, so clicks
       // stop here.
       if (body_textures_names.Length == 0) return;
       current_body_texture = getBodyTextureNextTo(current_body_texture);
       bodyMesh.renderer.material.mainTexture = getBodyTexture(current_body_texture);

       // Saved on each click so the next load of this scene restores the same suit.
       PlayerPrefsWrapper.SetString("driver_body_texture", current_body_texture);
      
    }

    /// <summary>
    /// Linear search by exact name; returns the texture at the matching index, or null when no name
    /// matches.
    /// </summary>
    private  Texture2D getBodyTexture(string name)
    {
        for (int i = 0; i < body_textures_names.Length; i++)
        {
            if (body_textures_names[i] == name)
            {
                return body_textures[i];
            }
        }

        return null;

    }

    /// <summary>
    /// Returns the name after the given one, wrapping to the first; an unknown name also gives the
    /// first. With names [a, b, c]: a gives b, c gives a, x gives a.
    /// </summary>
    private string getBodyTextureNextTo(string name)
    {
        int _index = 0;
        for (int i = 0; i < body_textures_names.Length; i++)
        {
            if (body_textures_names[i] == name)
            {
                if (i < body_textures_names.Length - 1)
                {
                    _index = i + 1;
                }

                break;
            }
        }

        return body_textures_names[_index];

    }


}
