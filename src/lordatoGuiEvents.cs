/*
 * Passes NGUI input on to other objects: a drop on an object named "checkCardboard" or
 * "checkSinglecam" sends DragExplore to the object named "API". A click sets the menu's swiping
 * flag and opens LORDATO's popup menu for this object.
 */
using UnityEngine;

public class lordatoGuiEvents : MonoBehaviour {
    MenuSystem menuSystem;

    // Use this for initialization
    void Start () {
        menuSystem = FindObjectOfType<MenuSystem>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnDragStart()
    {
    }

    void OnDrop()
    {
        if (gameObject.name == "checkCardboard" || gameObject.name == "checkSinglecam")
        {
            Debug.Log("there was a drop here: " + gameObject.name);
            GameObject.Find("API").SendMessage("DragExplore", gameObject);
        }
    }

    private void OnClick()
    {
        menuSystem.swiping = true;
        FindObjectOfType<LORDATO>().PopUpMenu(true, gameObject);
    }
}
