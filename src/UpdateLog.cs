/*
 * Shows the newest entries of a JSON update log in a label. The log is downloaded from the
 * configured link at most once per period, and otherwise a cached copy on disk is used. Start
 * converts the period into DateTime ticks and starts the coroutine. The time of the last download
 * is kept in PlayerPrefs, and each successful download overwrites the cache file. When a download
 * fails or is not yet due, the cached file is shown instead, and a fallback message appears if
 * there is no cached file.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class UpdateLog : MonoBehaviour {

    /// <summary>
    /// Minimum time between downloads in DateTime ticks, set once in Start.
    /// </summary>
    long period;
    public string link;
    public UILabel label;
    public long hours = 12;
    public long seconds = 10;
    public int entriesToShow = 5;

	// Use this for initialization
	void Start () {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // A tick is 100 nanoseconds, so 10,000 ticks make a millisecond and the default 10
            // seconds become 100,000,000 ticks; the short seconds period applies only in the
            // Windows editor.
            period = seconds * 1000 * 10000;
        }
        else
        {
            // The default 12 hours become 12 × 3,600 × 10,000,000 = 432,000,000,000 ticks, which
            // fits because hours is a long.
            period = hours * 60 * 60 * 1000 * 10000;
        }
        StartCoroutine( UpdateLogIE());
    }

    System.Collections.IEnumerator UpdateLogIE()
    {
        string localpath = Application.persistentDataPath + "/OpenMovieVR_updatelog.txt";
        long now = System.DateTime.Now.Ticks;
        bool tryOffline = false;
        // An empty string means no download has succeeded yet.
        string storedLastUpdate = PlayerPrefs.GetString("lastupdate");

        long lastUpdate;
        if (storedLastUpdate == String.Empty)
        {
            Debug.Log("no last update found: " + storedLastUpdate);
            // With no stored time the elapsed time below is zero, so it is the empty-string test
            // that forces the first download.
            lastUpdate = now;
        }
        else
        {
            lastUpdate = Convert.ToInt64(PlayerPrefs.GetString("lastupdate"));
        }

        if ((now - lastUpdate) > period || storedLastUpdate == String.Empty)
        {
            WWW www = new WWW(link);

            Debug.Log("Update and Download: " + link);
            float wwwTimer = 0f;
            // Yields once per frame until the request finishes, logging progress about once per
            // second of accumulated frame time.
            while (!www.isDone)
            {
                wwwTimer += Time.deltaTime;
                if (wwwTimer > 1f)
                {
                    wwwTimer = 0f;
                    Debug.Log(www.progress);
                }
                yield return null;
            }
            if (www.error == null)
            {
                // The stored time is when the coroutine started, not when the download finished.
                PlayerPrefs.SetString("lastupdate", now.ToString());
                File.WriteAllBytes(localpath, www.bytes);
                WriteLog(www.text);
            }
            else
            {
                Debug.Log(www.error);
                tryOffline = true;
            }
        }
        else
        {
            tryOffline = true;
        }

        // Reached after a failed download or when no download is due; the cached file is read
        // whole and shown through WriteLog.
        if (tryOffline)
        {
            if (File.Exists(localpath))
            {
                Debug.Log("found Log");
                StreamReader reader = new StreamReader(localpath);
                string txt = reader.ReadToEnd();
                reader.Close();
                WriteLog(txt);
            }
            else
            {
                Debug.Log("couldn't find a logfile");
                label.text = "Ooops... couldn't update. Please come back later!";
            }
        }

        yield return null;
    }

    void WriteLog(string input)
    {
        SimpleJSON.JSONNode jsonObject = StaticTools.tryParseJson(input);
        int logLength = jsonObject["log"].Count;
        string output = string.Empty;
        // Clamps the field itself, so a log with 3 entries permanently lowers the default 5 to 3
        // for later calls on this instance.
        if (entriesToShow > logLength) entriesToShow = logLength;

        for (int i = 0; i < entriesToShow; i++)
        {
            // Each entry, taken from the start of the log array, becomes a bold title, its date in
            // parentheses and its text, followed by a blank line.
            output += "[b][B9BABAFF]" + (string)jsonObject["log"][i]["title"] + "[/b]\n(" + (string)jsonObject["log"][i]["date"] + "[-])\n" + (string)jsonObject["log"][i]["text"] + "\n\n";
        }

        label.text = output;
        // The collider auto-resize is switched off and back on after the text changes, which
        // leaves it enabled.
        label.autoResizeBoxCollider = false;
        label.autoResizeBoxCollider = true;
    }
}
