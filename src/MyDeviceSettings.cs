using UnityEngine;

public class MyDeviceSettings : MonoBehaviour {

    public static string device = "cardboard";

	// Use this for initialization
	void Start () {
        string savedDevice = PlayerPrefs.GetString("myDevice");
        // Defaults to "cardboard" when nothing was saved.
        if (savedDevice == string.Empty || savedDevice == null) device = "cardboard";
        else device = savedDevice;

        Debug.Log(device);
        UIToggle[] toggles = GetComponentsInChildren<UIToggle>();
        foreach (UIToggle t in toggles)
        {
            // Toggles are matched by GameObject name, so their names must equal the stored device
            // strings.
            if (device == t.name)
            {
                t.value = true;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ChangeDevice(UIToggle input)
    {
        // Only the toggle turning on is saved; turning one off keeps the previous device.
        if (input.value)
        {
            device = input.transform.name;
            PlayerPrefs.SetString("myDevice", device);
        }

    }

    /// <summary>
    /// MyCardboard asks for this on turning to landscape; the API object survives the scene load,
    /// so the viewer is switched on from there.
    /// </summary>
    void loadViewerSettings()
    {
        API.Instance.StartCoroutine(API.Instance.EnableViewer());
    }
}
