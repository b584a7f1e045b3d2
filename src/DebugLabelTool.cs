using UnityEngine;

public class DebugLabelTool : MonoBehaviour {

	public UILabel label;
	public Transform trans;

	// Use this for initialization
	void Start () {
		if (label && trans)
		{
			// Disables itself unless both references are set, so Update never reads a missing
			// label.
			enabled = true;
		}
		else
		{
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		label.text = trans.position.ToString();
	}
}
