using UnityEngine;

public class AgreeMessage : MonoBehaviour {

	public string key = "agree";
	// Use this for initialization
	void Awake () 
	{
		// Prompt shows until the key holds a positive value; default 0 means not yet agreed.
		int agree = PlayerPrefs.GetInt(key, 0);
		NGUITools.SetActive(gameObject, agree <= 0);
	}

	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetCheckbox(bool value)
	{
		// Stored as 1 or 0; checked on the next Awake.
		PlayerPrefs.SetInt(key,value?1:0);
		Debug.Log("set agree key to: " + value);
	}
}
