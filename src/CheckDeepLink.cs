/*
 * On app resume, or at start when simulating in the editor, reads the intent data and, for a new
 * intent, runs a coroutine that waits for the message, menu and loading screens to clear. It then
 * unwraps the link into JSON and passes it to LORDATO. The hash field keeps the last intent so a
 * resume doesn't replay it.
 */
using System;
using UnityEngine;

public class CheckDeepLink : MonoBehaviour
{
    public string[] keys;
    public UILabel debugLabel;
    public UIInput codeInput;
    public string testDeppLink;
    public bool simultateDeepLink;

    public GameObject FSMessage;
    /// <summary>
    /// Hash of the last handled intent.
    /// </summary>
    private int hash;



    private void OnApplicationPause(bool pause)
    {
        // Runs only on resume, not when going to the background.
        if (pause != true) {
            Check();
        }
    }
    private void Start()
    {
        if (simultateDeepLink == true && Application.isEditor == true) {
            Check();
        }
    }

    private void Check()
    {
        string dataString = GvrIntent.GetData();
        Debug.Log("hash: " + hash);

        if (simultateDeepLink == true && Application.isEditor == true) {
            dataString = testDeppLink;
        }else {
            // Cleared on device so the hash check below is never skipped.
            simultateDeepLink = false;
        }

        Debug.Log("get raw: " + dataString);

        if (dataString != null && dataString != string.Empty) {
       
            if (simultateDeepLink == true || hash != GvrIntent.GetIntentHashCode()) {
                StartCoroutine(LoadDeepLink(dataString));

            } else {
                Debug.Log("same hash");
            }

            // Recorded even when skipped, so repeated resumes with one intent load it once.
            hash = GvrIntent.GetIntentHashCode(); //对比记录

        } else {
            Debug.Log("no deep link");
        }

    }

    System.Collections.IEnumerator LoadDeepLink(string input)
    {
        LORDATO myLordato = FindObjectOfType<LORDATO>();
    
        if (FSMessage != null) {
            while (FSMessage.activeSelf == true) {
                yield return null;
            }
        }

        while (MenuSystem.isLoaded != true) {
            yield return null;
        }

        while (myLordato.loading.activeSelf == true) {
            yield return null;
        }

        // The prefix is stripped before unescaping, so only the payload is decoded.
        input = input.Replace("lordato://com.teldafen.lordato?post=", string.Empty);

        input = WWW.UnEscapeURL(input);

        Debug.Log("reformat: " + input);

        SimpleJSON.JSONNode json = StaticTools.tryParseJson(input);

        myLordato.deepLinkExplore = json;
        myLordato.EnterLordato(string.Empty);
    }
}
