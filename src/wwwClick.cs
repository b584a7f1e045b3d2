/*
 * Opens web links from UI clicks: an OnClick message opens the configured URL after clickDelay
 * seconds, and Click opens a fixed link for each known key string.
 */
using UnityEngine;
using System.Collections;

public class wwwClick : MonoBehaviour {

    public string URL;
    public float clickDelay = 0.5f;

	// Use this for initialization
	void Start () {
	}

    void OnClick()
    {
       Debug.Log(this.gameObject.name);
        StartCoroutine(ClickIE());
    }

    public void Click(string clicked)
    {
        // The store key opens the Android store link on Android and the other store link on every
        // other platform; keys that match none of the checks open nothing.
        if (clicked == "store:lordato")
        {
            string link = Application.platform == RuntimePlatform.Android ? "https://play.google.com/store/apps/details?id=com.example.viewer" : "https://itunes.apple.com/us/app/example-viewer/id0000000000";
            Application.OpenURL(link);
        }

        if(clicked == "caltevan")
        {
            Application.OpenURL("http://www.studio.example");
        }

        if (clicked == "email:caltevan")
        {
            Application.OpenURL("mailto:app@studio.example?subject=App%20Request%20via%20VR%20Pavilion");
        }
    }

    IEnumerator ClickIE(){
        // With the default delay, half a second passes between the click and opening the URL.
        yield return new WaitForSeconds(clickDelay);
        Application.OpenURL(URL);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
