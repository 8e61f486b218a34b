/*
 * Scales every AudioSource on this object by a shared category volume for music, effects or voice,
 * and can tie pitch to time scale. Start loads the Settings volumes once, records each source's
 * own volume and applies the category volume. It then plays a play-on-awake clip, switching to a
 * language-specific clip when an AudioLocalization on the object lists the current language.
 */
using UnityEngine;
using System.Collections;

public class ControlAudioVolume : MonoBehaviour {
    public enum AudioType{ SFX, Music, Voice }
    public AudioType audioType;

	private AudioSource[] audios;
    private float[] init_volumes;
    public bool changePitch = false;
    public float originalPitch = 1.0f;
    public float minPitch = 1.0f;
    public float maxPitch = 1.0f;

	// Use this for initialization
    void Awake(){
		// Stops the play-on-awake source at once so playback waits for Start, after volume and
		// language are set.
		if( audio != null){
            audio.Stop();
        }
    }
    void LoadVolumes()
    {
		if(!Settings.Initialized){
			Settings.MusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
			Settings.SFXVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
			Settings.VoiceVolume = PlayerPrefsWrapper.GetFloat("VoiceVolume", 0.5f);
			Settings.Initialized = true;
		}
        audios = GetComponents<AudioSource>();
        if (audios != null && audios.Length > 0)
        {
            init_volumes = new float[audios.Length];
            for (int i = 0; i < audios.Length; i++)
            {
                // The original volumes are kept so SetVolume multiplies from them rather than
                // compounding; a source at 0.8 with master 0.5 plays at 0.4.
                init_volumes[i] = audios[i].volume;
            }
			float v = Settings.MusicVolume;
			if(audioType == AudioType.SFX) v = Settings.SFXVolume; else if(audioType == AudioType.Voice) v = Settings.VoiceVolume;
            SetVolume(v);
        }
    }
	void Start () {
        LoadVolumes();
        if (audio != null && audio.clip != null && audio.playOnAwake)
        {
            AudioLocalization fa = GetComponent<AudioLocalization>();
            if (fa != null)
            {
                if (utiles.Find<LanguageCode>(fa.languageCode, Translations.CurrentLanguage))
                {
                    // The localized clip is loaded from Resources at the language name, a slash,
                    // then the clip name.
                    string path = Translations.CurrentLanguage + "/" + audio.clip.name;
                    StartCoroutine(PlayAudio(path));
                }
                else
                {
                    audio.Play();
                }
            }
            else
            {
                audio.Play();
            }
        }
    }
    IEnumerator PlayAudio(string aFile)
    {

        audio.clip = (AudioClip)Resources.Load(aFile, typeof(AudioClip));
        audio.Play();
        yield return null;

    } 
    public void SetVolume(float masterVolume){
        if (audios != null && audios.Length > 0)
        {
            for (int i = 0; i < audios.Length; i++)
            {
                audios[i].volume = init_volumes[i] * masterVolume;
            }
        }
    }
	// Update is called once per frame
	void Update () {
        if (changePitch == true && audio != null)
        {
            // Pitch follows time scale within minPitch and maxPitch, so with all three at the
            // default 1.0 it stays at 1.
            audio.pitch = Mathf.Clamp(originalPitch * Time.timeScale, minPitch, maxPitch);
        }
	}
}
