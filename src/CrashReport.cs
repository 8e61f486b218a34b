/*
 * Captures error and exception log messages, keeps one record per distinct stack trace in an
 * encrypted preference string, and posts unsent records to a crashlogs endpoint. CaptureLog,
 * registered in Awake, adds or counts a record and starts a send. DoInit runs shortly after Start,
 * loads the stored records and sends anything pending. Each record's sendedToServer and
 * tryingToSendToServer flags stop a record from being posted twice at once. testType raises a
 * deliberate error at a chosen point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class CrashReport : MonoBehaviour
{
    public enum TestType { None, OnWake, OnStart, AfterInit, OnUpdate, InsideCaptureLog, InsideSendingToServer }

    /// <summary>
    /// Separates the seven fields of one record; whole records are joined with -crash-.
    /// </summary>
    static string sperator = "-seperator-";

    
    public TestType testType;
    public bool logInEditor;
    /// <summary>
    /// Limits how many distinct records are held in memory and how many are loaded or saved.
    /// </summary>
    public int maxLog = 100;
    string application;
    string version;
    /// <summary>
    /// Keyed by stack trace, so repeats of one error share a single record.
    /// </summary>
    Dictionary<string, ErrorDescription> addedErrors;

    private class ErrorDescription
    {
        public string loadedScene;
        public LogType type;
        public string time;
        public string condition;
        public string stacktrace;
        public int count;
        public bool sendedToServer;
        public bool tryingToSendToServer;
        /// <summary>
        /// Holds the dictionary size when the record was made; ToString does not save it.
        /// </summary>
        public int totalErrorCount;
        public ErrorDescription()
        {
            time = string.Empty;
            loadedScene = string.Empty;
            condition = string.Empty;
            count = 0;
            sendedToServer = false;
            tryingToSendToServer = false;
            totalErrorCount = 0;
        }
        public ErrorDescription(LogType type, string loadedScene, string condition, string stacktrace)
        {
            this.type = type;
            time = System.DateTime.Now.ToString();
            this.loadedScene = loadedScene;
            this.condition = condition;
            this.stacktrace = stacktrace;
            count = 0;
            sendedToServer = false;
            tryingToSendToServer = false;
        }
        /// <summary>
        /// Writes seven fields in the order FromString reads them. tryingToSendToServer is not
        /// stored, so a reloaded record is never marked as in flight.
        /// </summary>
        public string ToString()
        {

            return type.ToString() +
            sperator + time +
            sperator + loadedScene +
            sperator + condition +
            sperator + stacktrace +
            sperator + count.ToString() +
            sperator + sendedToServer.ToString();

        }
        public bool FromString(string data)
        {

            if (data == null || data == string.Empty) return false;
            string[] sData = data.Split(new string[] { sperator }, StringSplitOptions.None);
            // Text that does not split into exactly seven fields is rejected, but a malformed
            // number, bool or enum name still throws from the Parse calls.
            if (sData.Length != 7) return false;
            type = (LogType)Enum.Parse(typeof(LogType), sData[0]);
            time = sData[1];
            loadedScene = sData[2];
            condition = sData[3];
            stacktrace = sData[4];
            count = int.Parse(sData[5]);
            sendedToServer = bool.Parse(sData[6]);
            return true;
        }
    }


    void Awake()
    {
        DontDestroyOnLoad(this);

        // Registered in Awake so errors are captured before DoInit runs; CaptureLog loads the
        // stored list itself when needed.
        Application.RegisterLogCallback(new Application.LogCallback(CaptureLog));
        if (testType == TestType.OnWake || testType == TestType.InsideCaptureLog || testType == TestType.InsideSendingToServer) Debug.LogError("test crash report test type is " + testType.ToString());
    }

    void DoInit()
    {
        if (addedErrors == null)
            addedErrors = LoadFromPrefToMemory();
        application = EncryptedPlayerPrefs.GetString("application", string.Empty);
        version = EncryptedPlayerPrefs.GetString("version", string.Empty);
        StartCoroutine(SendCrashListToServer());
        if (testType == TestType.AfterInit) Debug.LogError("test crash report test type is " + testType.ToString());
    }
    void Start()
    {
        DontDestroyOnLoad(this);
        // Loading and the first send are put off by 0.1 seconds after Start.
        Invoke("DoInit", 0.1f);
        if (testType == TestType.OnStart) Debug.LogError("test crash report test type is " + testType.ToString());
    }
    IEnumerator SendCrashListToServer()
    {
        if (testType == TestType.InsideSendingToServer) Debug.LogError("test crash report test type is " + testType.ToString());
        string[] keys;
        // The keys are copied first so the dictionary can change while the coroutine waits on
        // requests; an empty dictionary ends the pass at once.
        lock (addedErrors)
        {
            if (addedErrors.Keys.Count == 0) yield break;
            keys = new string[addedErrors.Keys.Count];
            int j = 0;
            foreach (string k in addedErrors.Keys)
            {
                keys[j] = k;
                j++;
            }
        }
        foreach (string key in keys)
        {
            lock (addedErrors)
            {
                // Skips records already sent or being posted by another pass that is still
                // running.
                if (addedErrors[key].sendedToServer || addedErrors[key].tryingToSendToServer) continue;
            }
            string postURL = PlayerPrefsWrapper.GetString("ServerUrl") + "/crashlogs/";
            WWWForm form = new WWWForm();
            ErrorDescription e = null;
            lock (addedErrors)
            {
                e = addedErrors[key];
            }

            if (e == null) continue;
            lock (addedErrors)
            {
                // Marked as in flight before the request so a pass started by a new error does not
                // post the same record.
                addedErrors[key].tryingToSendToServer = true;
            }
            string scene = e.loadedScene;
            string type = e.type.ToString();
            string clientDate = e.time.ToString();
            string condition = e.condition;
            string stacktrace = e.stacktrace;
            string count = e.count.ToString();
            form.AddField("application", application);
            form.AddField("version", version);
            form.AddField("scene", scene);
            form.AddField("type", type);
            form.AddField("clientDate", clientDate);
            form.AddField("condition", condition);
            form.AddField("stacktrace", stacktrace);
            form.AddField("count", count);
            form.AddField("platform", Application.platform.ToString());
            form.AddField("device_model", SystemInfo.deviceModel.ToString());
            form.AddField("device_name", SystemInfo.deviceName.ToString());
            form.AddField("device_type", SystemInfo.deviceType.ToString());
            WWW www = new WWW(postURL, form);
            yield return www;
            // On success the record is marked sent; on failure both flags are cleared so a later
            // pass tries it again.
            if (www.error == null)
            {
                if (!Manager.Instance.Release) Debug.Log(www.text);
                lock (addedErrors)
                {
                    addedErrors[key].sendedToServer = true;
                    addedErrors[key].tryingToSendToServer = false;
                }
            }
            else
            {
                if (!Manager.Instance.Release) Debug.Log(www.error.ToString());
                lock (addedErrors)
                {
                    if (addedErrors.ContainsKey(key))
                    {
                        addedErrors[key].sendedToServer = false;
                        addedErrors[key].tryingToSendToServer = false;
                    }
                }
            }
        }
        lock (addedErrors)
        {
            // Saved once after the whole pass so the sent flags persist.
            SaveFromMemoryToPref(addedErrors);
        }
    }
    void CaptureLog(string condition, string stacktrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            // Editor errors are ignored unless logInEditor is set, and once maxLog records exist
            // every error is ignored, repeats included.
            if (!logInEditor && Application.isEditor) return;
            if (addedErrors == null)
                addedErrors = LoadFromPrefToMemory();
            if (addedErrors.Count >= this.maxLog) return;
            if (testType == TestType.InsideCaptureLog) Debug.LogError("test crash report test type is " + testType.ToString());
            if (!Manager.Instance.Release)
                Debug.Log("add error condition : " + condition + " \n stacktrace : " + stacktrace + " \n type : " + type.ToString());
            lock (addedErrors)
            {
                if (addedErrors.ContainsKey(stacktrace))
                {

                    // The count stops at 10,000,000. Reaching a milestone such as 5, 100 or 1000
                    // clears sendedToServer so the record is posted again with its new count; the
                    // fifth occurrence triggers such a resend.
                    if (addedErrors[stacktrace].count < 10000000)
                        addedErrors[stacktrace].count++;

                    int count = addedErrors[stacktrace].count;
                    if (count == 5 || count == 10 || count == 20 || count == 50 || count == 100 || count == 500 || count == 1000 || count == 2000 || count == 5000 || count == 10000 || count == 100000 || count == 1000000 || count == 10000000)
                    {
                        addedErrors[stacktrace].sendedToServer = false;
                    }
                }
                else
                {
                    ErrorDescription add = new ErrorDescription(type, Application.loadedLevelName, condition, stacktrace);
                    add.totalErrorCount = addedErrors.Count;
                    addedErrors[stacktrace] = add;
                }
                // Nothing is saved or sent while the record is already sent or in flight, so
                // ordinary repeats only raise the count in memory.
                if (addedErrors[stacktrace].sendedToServer || addedErrors[stacktrace].tryingToSendToServer) return;
                SaveFromMemoryToPref(addedErrors);
            }
            StartCoroutine(SendCrashListToServer());
        }
    }
    Dictionary<string, ErrorDescription> LoadFromPrefToMemory()
    {
        Dictionary<string, ErrorDescription> newDic = new Dictionary<string, ErrorDescription>();
        string currentStringErrorList = EncryptedPlayerPrefs.GetString("crash_list", string.Empty);
        if (currentStringErrorList == string.Empty) return newDic;
        string[] errorList = currentStringErrorList.Split(new string[] { "-crash-" }, StringSplitOptions.None);
        // Only the first maxLog stored records are read, and a stack trace seen twice is merged by
        // adding one to the first record's count.
        for (int i = 0; i < Math.Min(errorList.Length, maxLog); i++)
        {
            ErrorDescription des = new ErrorDescription();
            if (des.FromString(errorList[i]))
            {
                if (newDic.ContainsKey(des.stacktrace))
                {
                    newDic[des.stacktrace].count++;
                }
                else newDic[des.stacktrace] = des;
            }
        }

        return newDic;
    }
    void SaveFromMemoryToPref(Dictionary<string, ErrorDescription> errors)
    {
        int historyCount = 0;
        string newStringEventList = string.Empty;
        foreach (string key in errors.Keys)
        {
            // Records are joined with -crash-, stopping after maxLog of them.
            if (newStringEventList == string.Empty)
                newStringEventList = errors[key].ToString();
            else
                newStringEventList += "-crash-" + errors[key].ToString();
            historyCount++;
            if (historyCount >= this.maxLog) break;
        }
        EncryptedPlayerPrefs.SetString("crash_list", newStringEventList);
        EncryptedPlayerPrefs.Save();


    }
    // Update is called once per frame
    void Update()
    {
        if (testType == TestType.OnUpdate) Debug.LogError("test crash report test type is " + testType.ToString());
    }
    void OnDestroy()
    {
        // The callback is removed so no log reaches CaptureLog once this object is gone, then the
        // records are saved.
        Application.RegisterLogCallback(null);
        if (addedErrors != null)
            lock (addedErrors)
            {
                SaveFromMemoryToPref(addedErrors);
            }
    }

}
