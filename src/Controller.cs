using System.Collections;
using UnityEngine;
using UnityEngine.VR;

public class Controller : MonoBehaviour
{
    public GameObject menu;
    public bool vr;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {


        // The back key only leaves headset view; it never opens it.
        if (Input.GetKeyDown(KeyCode.Escape) == true && vr == true) {
            LoadCardboard();
        }
    }

    public void LoadCardboard()
    {
        StartCoroutine(LoadVR());
    }

    /// <summary>
    /// Toggles between modes; vr holds the current one, so it is set only after the switch
    /// completes.
    /// </summary>
    IEnumerator LoadVR()
    {
        Debug.Log(VRSettings.supportedDevices);
        string device = VRSettings.loadedDeviceName;
        Debug.Log("Loaded device: " + device);
        if (vr == false) {
            menu.SetActive(false);
            Debug.Log("change orientation");
            Screen.orientation = ScreenOrientation.LandscapeRight;
            // The device is loaded only when another is active; an already loaded viewer just
            // needs enabling below.
            if (device != "cardboard") {
                Debug.Log("load cardboard");
                //vr is loaded with none, so load vr now to load it!
                VRSettings.LoadDeviceByName("cardboard");
                yield return new WaitForSeconds(0.01f);  //should wait at least one frame to make sure vr load

            }
            Debug.Log("enable vr settings");
            VRSettings.enabled = true;
            vr = true;
            //if already loaded, just turn vr setting on

        } else {
            Debug.Log("disable vr settings");
            VRSettings.enabled = false;
            Debug.Log("chang orientation");
            Screen.orientation = ScreenOrientation.Portrait;
            menu.SetActive(true);
            vr = false;
        }

    }
}
