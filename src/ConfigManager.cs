/*
 * Loads a Config object from Resources and copies its default values into player preference
 * profiles at startup. Awake applies commonList under the Common profile, configList under the
 * current profile and playerPrefList under an empty profile name, then refreshes dynamic labels.
 * An entry is written only when its key is missing from the profile or it is marked
 * AlwayesOverride. Config's static getters read the raw strings from the loaded lists, not from
 * preferences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Config : MonoBehaviour
{
	DataChunk data;
    
    public enum ChangeType{ 
        IfNotFound, 
        AlwayesOverride 
    }
    [Serializable]
	public class ConfigValue
	{
		public string key;
        public DataChunk.DataType type;
        public string value;
        public ChangeType change;
	}

    public List<ConfigValue> configList;
    public List<ConfigValue> commonList;
    public List<ConfigValue> playerPrefList;

    /// <summary>
    /// Parses the string that GetString finds; a missing key or unparseable text gives 0, because
    /// TryParse leaves the out value at its default.
    /// </summary>
    public static int GetInt(string key)
    {
        int ivalue;
        int.TryParse(ConfigManager.config.GetString(key), out ivalue);
        return ivalue;
    }
    public static float GetFloat(string key)
    {
		float fvalue;
		float.TryParse(ConfigManager.config.GetString(key), out fvalue);
		return fvalue;
    }
    public string GetString(string key)
    {
        // The lists are searched in the order configList, commonList, playerPrefList, so the first
        // list that holds a key wins, and an absent key returns an empty string.
        foreach (List<ConfigValue> list in new List<ConfigValue>[] { configList, commonList, playerPrefList })
        {
            ConfigValue v = list.Find(delegate(ConfigValue x) { return x.key == key; });
            if (v != null) return v.value;
        }
        return string.Empty;
    }
}
public class ConfigManager : MonoBehaviour
{
    public static Config config;
    public static string configFileName = "configFile";

    void Awake()
    {
        config = Resources.Load(configFileName, typeof(Config)) as Config;
        // Without a config no defaults can be applied, so setup stops after logging and the label
        // refresh is skipped too.
        if (config == null) { Debug.LogError("unable to find config file " + configFileName); return; }
        DoConfig("Common");
        DoConfig(PlayerPrefsWrapper.GetCurrentProfile());
        DoConfig(string.Empty);
        UILabelDynamic.Refresh();
    }
    // Use this for initialization
    void Start()
    {

    }

    public static void DoConfig(string profile, List<Config.ConfigValue> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            Config.ConfigValue v = list[i];
            switch (v.type)
            {
                case DataChunk.DataType.FloatType:
                    // IfNotFound writes only when the profile lacks the key, which keeps a value
                    // already stored, while AlwayesOverride writes every time. Values that fail to
                    // parse are skipped without a message.
                    if ((v.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, v.key)) ||
                       (v.change == Config.ChangeType.AlwayesOverride))
                    {
                        float fvalue;
                        if (float.TryParse(v.value, out fvalue))
                        {
                            PlayerPrefsWrapper.SetFloatToProfile(profile, v.key, fvalue);                         
                        }
                    }
                    break;
                case DataChunk.DataType.IntType:
                    if ((v.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, v.key)) ||
                       (v.change == Config.ChangeType.AlwayesOverride))
                    {
                        int ivalue;
                        if (int.TryParse(v.value, out ivalue))
                        {
                            PlayerPrefsWrapper.SetIntToProfile(profile, v.key, ivalue);
                        }
                    }
                    break;
                case DataChunk.DataType.StringType:
                    if ((v.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, v.key)) ||
                       (v.change == Config.ChangeType.AlwayesOverride))
                    {
                        string svalue = v.value;
                        if (svalue != null)
                        {
                            PlayerPrefsWrapper.SetStringToProfile(profile, v.key, svalue);
                        }
                    }
                    break;
                // For textures, value is a Resources path, and the entry is skipped if no
                // Texture2D loads from it.
                case DataChunk.DataType.TextureType:
                    if ((v.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, v.key)) ||
                       (v.change == Config.ChangeType.AlwayesOverride))
                    {
                        Texture2D tvalue = Resources.Load(v.value, typeof(Texture2D)) as Texture2D;
                        if (tvalue != null)
                        {
                            PlayerPrefsWrapper.SetIconToProfile(profile, v.key, tvalue);
                        }
                    }
                    break;
            }
        }
    }
    public static void DoConfig(string profile)
    {
        if (config == null) return;
        // The profile name picks the list: empty selects playerPrefList, Common selects
        // commonList, and any other name selects configList.
        if(profile == string.Empty)
        {
            DoConfig(profile, config.playerPrefList);
        }
        else if(profile == "Common")
        {
            DoConfig(profile, config.commonList);
        }
        else 
        {
            DoConfig(profile, config.configList);
        }
    }
}
