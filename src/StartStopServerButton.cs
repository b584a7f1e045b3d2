/*
 * Toggles a stored 0/1 preference for running the server, tinting the button red for off and green
 * for on, and spawns the network prefab when needed.
 */
using UnityEngine;

public class StartStopServerButton : MonoBehaviour {

	UIButton button;
	public string pref;
	public GameObject prefab;
	SimNetworkManager mySNM;

	// Use this for initialization
	void Start () {
		int toggle = PlayerPrefs.GetInt(pref);
		button = GetComponent<UIButton>();
		button.defaultColor = toggle==0?Color.red:Color.green;
		if (toggle == 1)
		{
			Instantiate(prefab);
			mySNM = FindObjectOfType<SimNetworkManager>();
		}
	}

	public void PrefStringToggle()
	{
		int toggle = PlayerPrefs.GetInt(pref);
		toggle = toggle == 0 ? 1 : 0;
		PlayerPrefs.SetInt(pref,toggle);
		button.defaultColor = toggle==0?Color.red:Color.green;

		if (toggle == 0)
		{
			mySNM.StopServer();
		}
		else
		{
			// If the preference was off at Start, no manager exists yet, so it is created on the
			// first switch-on.
			if (mySNM == null)
			{
				Instantiate(prefab);
				mySNM = FindObjectOfType<SimNetworkManager>();
			}
			mySNM.StartServer();
		}
	}

	// Update is called once per frame
	void Update () {
	
	}


}
