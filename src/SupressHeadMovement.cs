using UnityEngine;
using UnityEngine.VR;

public class SupressHeadMovement : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        //vrtest: nullt den positionsoffset durch die vr-brille, behält aber die Rotation bei
        if(VRSettings.enabled)
       transform.parent.localPosition = -InputTracking.GetLocalPosition(VRNode.CenterEye);        
    }

}
