/*
 * Downloads an image into the main texture of the object named "left" and captures the screen as a
 * thumbnail. A loading tween and a percentage label are shown while the image loads. Results go to
 * the hosting page through Application.ExternalCall, which also announces readiness in Start.
 * Awake prepares the loading tween, and changeTexture and requestThumbnail are the entry points,
 * each running its own coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class getTexture : MonoBehaviour {
	GameObject sphere;
	UITweener loading;

    void Awake()
    {
        // The loading tween is reset and disabled so it plays only when a download starts.
        loading = GameObject.Find("loading").GetComponent<UITweener>();
        loading.ResetToBeginning();
        loading.enabled = false;
    }

	void Start () {
        Application.ExternalCall("VRPlayerReady");
		// The sphere has to be found here, because downloadingImage writes to its material.
		sphere = GameObject.Find ("left");
        if (Application.isEditor)
        {
            changeTexture("http://www.viewer.example/uploads/testbild.jpg");
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void requestThumbnail(){
		StartCoroutine (Screenshot ());
	}

	public void changeTexture(string url){
        Debug.Log("get texture from: " + url);
        StartCoroutine(downloadingImage(url));
	}

    IEnumerator Screenshot()
    {
        // Reading the screen has to wait until the frame has finished rendering.
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(Screen.width, Screen.height);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        tex.Apply();
        	// The screenshot goes to the page as a Base64 PNG, and the temporary texture is
        	// destroyed afterwards.
        	Application.ExternalCall("UpdateThumbnail", Convert.ToBase64String(tex.EncodeToPNG()));
        Destroy(tex);
    }

    IEnumerator downloadingImage(string url){
        loading.PlayForward();
        UILabel bar = GameObject.Find("progress").GetComponent<UILabel>();
        WWW www = new WWW(url);
        while (!www.isDone)
        {
            // Progress of 0.456 shows as "46%", because N0 rounds to a whole number.
            bar.text =(www.progress*100).ToString("N0")+"%";
            yield return null;
        }
        // A failed download keeps the shown texture and is not reported as loaded.
        if (www.error != null) {
            Debug.Log(www.error);
        } else {
            // The previous texture is destroyed so repeated loads do not pile up in memory.
            if (sphere.GetComponent<Renderer>().material.mainTexture) Destroy(sphere.GetComponent<Renderer>().material.mainTexture);
            sphere.GetComponent<Renderer>().material.mainTexture = www.texture;
            Application.ExternalCall("TextureLoaded");
        }
        // The request is disposed and the loading tween plays back whether or not the download
        // succeeded.
        www.Dispose();
        loading.PlayReverse();
    }
}
