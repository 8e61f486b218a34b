/*
 * Sends the engine's stored native crash reports to an information server and deletes each one
 * locally once the server replies without an error. UploadToServers posts them one after another
 * over a copy of the list, sending identifiers, device data and the report text as a form, and
 * parses the JSON reply into PostCrashReply. UploadCrashReportToUnity instead starts a coroutine
 * per report that throws an exception carrying the report text, then removes every report at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The shape of the server's JSON reply, where an empty Error field means success.
/// </summary>
public class PostCrashReply
{
    public string Error;
    public string Message;
}


public class CrashReportUpload : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {     
    }

    void UploadCrashReportToUnity()
    {      
        Debug.Log("Uploading Crash Reports count : " + UnityEngine.CrashReport.reports.Length);

        foreach (UnityEngine.CrashReport report in UnityEngine.CrashReport.reports)
        {
            if (report != null && !string.IsNullOrEmpty(report.text))
            {
                StartCoroutine(UploadReportToUnity(report));
            }
        }
        UnityEngine.CrashReport.RemoveAll();
    }
    /// <summary>
    /// As an iterator, this throws only when StartCoroutine first advances it, raising the report
    /// text as an exception message.
    /// </summary>
    IEnumerator UploadReportToUnity(UnityEngine.CrashReport r)
    {
        if (r == null)
        {
            throw new Exception("CrashReport -- TestReport");
        }
        else
        {
            throw new Exception("CrashReport -- " + r.text);
        }

        yield break;
    }


    void UploadToServers()
    {
        Debug.Log("UploadToServers");
        StartCoroutine(UploadCrashReports());
    }

    IEnumerator UploadCrashReports()
    {
        Debug.Log("UploadCrashReports");
        // The reports are copied because successful uploads remove entries from the engine's list
        // while the loop runs.
        List<UnityEngine.CrashReport> reports = new List<UnityEngine.CrashReport>(UnityEngine.CrashReport.reports);

        Debug.Log("Uploading Crash Reports Server count : " + reports.Count);
        foreach (UnityEngine.CrashReport r in reports)
        {
            if (r != null && !string.IsNullOrEmpty(r.text))
            {
                // Waiting on each upload keeps the posts in sequence.
                yield return StartCoroutine(UploadReport(r));
            }
            else
            {
                r.Remove();
            }
        }

        Debug.Log("UploadCrashReports done");
    }

    IEnumerator UploadReport(UnityEngine.CrashReport r)
    {
        // Now upload the Crash Log
        WWWForm form = new WWWForm();

        if (!string.IsNullOrEmpty(ConfigFile.UserId))
        {
            form.AddField("userID", ConfigFile.UserId);
        }
        else
        {
            // A placeholder id is sent when none is configured, so the field is present in every
            // post.
            form.AddField("userID", "emptyId");
        }


        form.AddField("device_type", SystemInfo.deviceModel.ToString());
        form.AddField("text", r.text);
        form.AddField("time", r.time.ToString());
        form.AddField("platform", Application.platform.ToString());
        form.AddField("buildVersion", GameConfig.bundleVersion);
        form.AddField("unityVersion", Application.unityVersion);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.InformationServer + "/post_crash.jsp", form);
        yield return www;


        //Message about upload success
        if (string.IsNullOrEmpty(www.error))
        {
            PostCrashReply reply = LitJson.JsonMapper.ToObject<PostCrashReply>(www.text);
            if(reply != null && string.IsNullOrEmpty(reply.Error))
            {
                Debug.Log("report uploaded successfully, now removing it locally");
                r.Remove();
            }
            else if(reply != null)
            {
                Debug.LogError("CrashReportUploader : " + reply.Error);
            }
            else
            {
                Debug.LogError("CrashReportUploader : reply is null!!!");
            }
        }
        else
        {
            Debug.LogError("CrashReportUpload : " + www.error);
        }
    }
}
