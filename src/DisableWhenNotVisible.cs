using UnityEngine;

public class DisableWhenNotVisible : MonoBehaviour 
{
	public GameObject sourceButton;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}

	void OnBecameInvisible()
	{
		// Deactivates this object once no camera renders it.
		gameObject.SetActive(false);
	}
}
