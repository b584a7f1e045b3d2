using UnityEngine;
using System.IO;
using System;
 
/// <summary>
/// F12 or SaveScreenshot renders camToCapture into a width by height texture and writes it as PNG
/// under persistentDataPath.
/// </summary>
public class ScreenCapture : MonoBehaviour
{

	public int width;
	public int height;
	public bool onCardboard;
	public Camera camToCapture;
	public GameObject[] ObjectsToHide;

	// Use this for initialization
	void Start () {
		if (!camToCapture) {
			camToCapture = Camera.main;	
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.F12)) {
			SaveScreenshot();	
		}
	}

	public void SaveScreenshot(){
		// The name is the date and time down to the second, so only captures within the same
		// second share a file.
		string pathString = Application.persistentDataPath + 
			"/" + 
			DateTime.Now.ToString("yyyyMMdd_HHmmss") + 
			".png";
		print ("save to: " + pathString);
		bool[] wasActive = Array.ConvertAll(ObjectsToHide, objectToHide => objectToHide.activeSelf);
		if (ObjectsToHide.Length > 0) {
			foreach(GameObject objectToHide in ObjectsToHide){
				objectToHide.SetActive(false);
			}
		}
		// The 3D UI root is hidden during the render so it does not show in the capture.
		GameObject root = GameObject.Find ("UI Root (3D)");
		if (root)
			root.SetActive (false);
		Texture2D screenshotImage = GetScreenshot();
		
		byte[] pngShot = screenshotImage.EncodeToPNG();
		
		File.WriteAllBytes (pathString, pngShot);
		Destroy(screenshotImage);
		
		if (root)
			root.SetActive (true);

		// Each object gets back the active state it had before the capture.
		foreach(GameObject objectToHide in ObjectsToHide){
			objectToHide.SetActive(wasActive[Array.IndexOf(ObjectsToHide, objectToHide)]);
		}
	}
	
	public Texture2D GetScreenshot()
	{
		RenderTexture rt = new RenderTexture(width, height, 24 );
		rt.antiAliasing = 8;
		rt.anisoLevel = 16;
		Texture2D screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false );
		// The camera renders into rt once, then gets its screen target and field of view back.
		float fieldOfView = camToCapture.fieldOfView;
		camToCapture.targetTexture = rt;
		camToCapture.Render ();
		
		camToCapture.targetTexture = null;
		camToCapture.fieldOfView = fieldOfView;
		
		// ReadPixels reads from the active render texture, so rt must be active here and released
		// afterwards.
		RenderTexture.active = rt;
		screenShot.ReadPixels( new Rect(0, 0, width, height), 0, 0);
		RenderTexture.active = null;
		Destroy(rt);
		return screenShot;
	}
}
