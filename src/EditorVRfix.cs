using UnityEngine;


public class EditorVRfix : MonoBehaviour
{
    //adds a right eye camera beside the main camera to make VR work in the editor

    public LayerMask mask;

    void Start()
    {
        // Adds the right-eye camera in the editor and in every non-cardboard build.
        if (Application.isEditor || !API.cardboardEdition)
        {
            Camera.main.stereoTargetEye = StereoTargetEyeMask.Left;

            //right eye
            GameObject go = new GameObject();
            go.transform.parent = Camera.main.transform.parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.name = "CameraR";

            Camera cam = go.AddComponent<Camera>();
            cam.stereoTargetEye = StereoTargetEyeMask.Right;
            cam.nearClipPlane = Camera.main.nearClipPlane;
            // The right eye draws only the layers in mask, while the main camera now renders the
            // left eye only.
            cam.cullingMask = mask;
            cam.clearFlags = Camera.main.clearFlags;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
