/*
 * Keeps one persistent controller that holds the VR on/off flag, turns the screen between a
 * landscape stereo viewer and a portrait 2D view, and loads scenes asynchronously. The static
 * Instance property builds a GameObject with this component when none exists, and Awake keeps only
 * the first copy. Writing vrState stores the flag on that instance and raises SetVRmode for
 * subscribers. EnableViewer is a coroutine that needs a MonoBehaviour to run it. Load clears
 * sceneLoaded, and OnSceneLoaded, hooked up in Start, sets it again once the scene is in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.VR;
using UnityEngine.SceneManagement;

/// <summary>
/// Api adds a public interface to the game controller for the VR mode and scene loading.
/// </summary>
public class API : MonoBehaviour
{

    /// <summary>
    /// Singleton slot, filled by Awake for the first instance or by Create.
    /// </summary>
    public static API me;
    /// <summary>
    /// Index from the last Load call; OnSceneLoaded reads it to decide whether VR is switched on in
    /// the editor.
    /// </summary>
    public static int sceneIndex;
    public static bool LandscapeMode = true;
    public bool vrStateLocal;
    public static bool isLandscape;
    public static bool cardboardEdition;
    public static bool isViewer;
    public bool autoload;

    /// <summary>
    /// False from a Load call until OnSceneLoaded runs for the new scene.
    /// </summary>
    public static bool sceneLoaded;


    /// <summary>
    /// Get the Controller instance
    /// </summary>
    public static API Instance
    {
        get
        {
            if (me == null)
            {
                Debug.Log("create API");
                Create();
            }
            return me;
        }
    }

    public delegate void SetVRmodeEvent(bool state);
    public static event SetVRmodeEvent SetVRmode;

    public static bool vrState
    {
        get
        {
            // Reading vrState goes through Instance, so even a read creates the controller if none
            // exists.
            return Instance.vrStateLocal;
        }
        set
        {
            Instance.vrStateLocal = value;
            // The event is raised only when someone subscribed; the flag is stored either way.
            if (SetVRmode!=null)
            {
                SetVRmode(value);
            }
        }
    }


    void Awake()
    {
        if (me == null)
        {
            me = this;
        }
        else
        {
            Debug.Log("already have one");
            // The duplicate's whole GameObject is removed, and me keeps pointing at the first
            // instance.
            DestroyImmediate(this.gameObject);
        }

        // If VR is already on at startup, the flag is set and SetVRmode subscribers are told.
        if (UnityEngine.VR.VRSettings.enabled)
        {
            vrState = true;
        }
    }

    public static void Create()
    {
        GameObject go = new GameObject();
        API api = go.AddComponent<API>();
        me = api;
    }

    /// <summary>
    /// With true it turns to landscape and enables or disables VR by the chosen device; with false
    /// it goes portrait and VR off.
    /// </summary>
    public IEnumerator EnableViewer(bool state=true)
    {
        if (state)
        {
            Debug.Log(VRSettings.supportedDevices);
            string currentDevice = VRSettings.loadedDeviceName;

            TouchLook touchLook = Camera.main.GetComponent<TouchLook>();

            Debug.Log("Loaded device: " + currentDevice);
            Debug.Log("myDevice: " + MyDeviceSettings.device);

            Screen.orientation = ScreenOrientation.LandscapeLeft;
            isLandscape = true;
            yield return new WaitForSeconds(0.01f);

            if (MyDeviceSettings.device == "cardboard")
            {
                if (currentDevice != "cardboard")
                {
                    // In the editor the "Oculus" device is loaded instead of cardboard.
                    if (Application.isEditor)
                        VRSettings.LoadDeviceByName("Oculus");
                    else
                    {
                        Debug.Log("load cardboard");

                        VRSettings.LoadDeviceByName("cardboard");
                    }
                }
                if (touchLook != null) touchLook.rootRotation = true;
                vrState = true;

                // Clears the local rotation of every child of the camera's parent, the main camera
                // included.
                foreach(Transform t in Camera.main.transform.parent)
                {
                    t.localEulerAngles = Vector3.zero;
                }
                yield return new WaitForSeconds(0.01f);
                // VR is enabled only after one more short wait, once the device and rotations are
                // set.
                VRSettings.enabled = true;
            }
            else
            {
                // Any device other than "cardboard" gets a flat view: VR off and the camera aspect
                // reset.
                VRSettings.enabled = false;
                if (touchLook != null) touchLook.rootRotation = false;
                Camera.main.ResetAspect();
                vrState = false;
            }
        }
        else
        {
            VRSettings.enabled = false;
            Screen.orientation = ScreenOrientation.Portrait;
            isLandscape = false;
            yield return new WaitForSeconds(0.01f);
            vrState = false;
        }
        yield return null;
    }

    // Use this for initialization
    void Start()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Debug.Log("Start");
        gameObject.name = "API";

        // Keeping this object across loads lets Load and the sceneLoaded hook work in every scene.
        DontDestroyOnLoad(gameObject);

        SceneManager.sceneLoaded += OnSceneLoaded;

        // With autoload on, scene 1 is loaded right away.
        if(autoload) Load(1);
    }

	public void Load(int index)
    {
        sceneLoaded = false;
        sceneIndex = index;
        if (sceneIndex > 0 && Screen.orientation == ScreenOrientation.Portrait) Debug.Log("force landscape");

        // Going back to scene 0 in the cardboard edition turns the screen to portrait.
        if (sceneIndex == 0 && cardboardEdition) Screen.orientation = ScreenOrientation.Portrait;

        Debug.Log("load scene 1");
        // Loads asynchronously; OnSceneLoaded sets sceneLoaded when it finishes.
        SceneManager.LoadSceneAsync(index);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        Debug.Log("OnSceneLoaded: " + scene.name + " loaded as " + loadMode + ". Active is " + SceneManager.GetActiveScene().name); 
        sceneLoaded = true;

        // In the editor, VR is enabled for every scene index above 0.
        if(sceneIndex>0 && Application.isEditor)
        VRSettings.enabled = true;


    }
}
