using UnityEngine;

public class LRCamToggle : MonoBehaviour
{
    /// <summary>
    /// Left mask saved at press and restored when state is false; zero before any press.
    /// </summary>
    private int tmpLeftLayerMask;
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
        Camera cam1 = null;
        Camera cam2 = null;
        foreach(var cam in FindObjectsOfType<Camera>()){
            if(cam.stereoTargetEye == StereoTargetEyeMask.Left){
                cam1 = cam;
                if(state) tmpLeftLayerMask = cam1.cullingMask;
            }else if(cam.stereoTargetEye == StereoTargetEyeMask.Right){
                cam2 = cam;
            }
            // Works in either camera order, since the left mask is saved before being overwritten.
            if(cam1 && cam2){
                cam1.cullingMask = state ? cam2.cullingMask : tmpLeftLayerMask;
            }
        }
    }

    private void OnRelease(){
        Debug.Log("release");
    }
}
