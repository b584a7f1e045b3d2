/*
 * Finds the left-eye and right-eye cameras on each press. A true state copies the right camera's
 * culling mask onto the left camera, and a false state restores the left mask saved earlier.
 */
using UnityEngine;

public class LRCamToggle : MonoBehaviour
{
    private int savedLeftLayerMask;
  // Start is called before the first frame update
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
        
  }

    private void OnPress(bool state){
        Debug.Log("press: " + state);
        Camera leftCam = null;
        Camera rightCam = null;
        foreach(var cam in FindObjectsOfType<Camera>()){
            if(cam.stereoTargetEye == StereoTargetEyeMask.Left){
                leftCam = cam;
                // The mask is saved before the copy below runs in this same pass, so the left
                // camera's own mask is kept for restoring.
                if(state) savedLeftLayerMask = leftCam.cullingMask;
            }else if(cam.stereoTargetEye == StereoTargetEyeMask.Right){
                rightCam = cam;
            }
            if(leftCam && rightCam){
                leftCam.cullingMask = state ? rightCam.cullingMask : savedLeftLayerMask;
            }
        }
    }

    private void OnRelease(){
        Debug.Log("release");
    }
}
