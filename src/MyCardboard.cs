/*
 * Switches from a portrait 2D menu to a landscape cardboard view and back. openViewer, taking one
 * start press, shows the rotate hint, reverses the start animations, hides the menu and enables
 * this component. Update then waits for landscape-left and runs UseLandscapeLeftLayout, which
 * forces landscape, creates or reactivates the viewer camera, sends loadViewerSettings, mutes the
 * extra audio listener and loads scene 1 unless a localAPI exists. ExitLandscape reverses this and
 * clears startPressed so openViewer works again. The fullscreen message is skipped once
 * "dontShowAgain" is stored as 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches between the portrait 2D menu and the landscape cardboard viewer.
/// </summary>

public class MyCardboard : MonoBehaviour
{

    [Header("2D UI and Orientation")]
    public static bool startPressed = false;
    public MenuSystem menuSystem;
    public GameObject cardboardPrefab;
    public GameObject rotateHint;
    public GameObject FullscreenMessage;
    public GameObject noGyro;
    /// <summary>
    /// Keeps Update from starting the landscape coroutine a second time.
    /// </summary>
    bool landscapeMode = false;
    public delegate void SetVRmodeEvent(bool state);
    public static event SetVRmodeEvent setVRmode;
    public GameObject vrCamera;
    public AudioClip click;


    void Awake()
    {
        menuSystem = GetComponent<MenuSystem>();

        if (!SystemInfo.supportsGyroscope)
        {
            NGUITools.SetActive(noGyro, true);
        }
        else NGUITools.SetActive(noGyro, false);
    }

    void Start()
    {
        // With no message set up, it counts as accepted and the menu is enabled at once.
        if (FullscreenMessage == null)
        {
            okFullscreenMessage();
            if (menuSystem) menuSystem.enabled = true;
        }
        else
        {
            // GetInt gives 0 for a missing key, so the message shows until 1 is stored.
            bool state = PlayerPrefs.GetInt("dontShowAgain") != 1;
            NGUITools.SetActive(FullscreenMessage, state);
            if (state == false) okFullscreenMessage();
        }
    }

    public void CheckFullscreenOk()
    {
        PlayerPrefs.SetInt("dontShowAgain", 1);
    }

    // Update is called once per frame
    void Update()
    {

        // The component is disabled right after starting the coroutine, so it starts once; the
        // coroutine re-enables it.
        if (!landscapeMode && startPressed && Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            StartCoroutine(UseLandscapeLeftLayout());
            this.enabled = false;
        }
    }

    public void ExitLandscape()
    {
        if (menuSystem) StartCoroutine(UsePortraitLayoutIE());
    }



    public void openViewer()
    {
        // Further presses are ignored until UsePortraitLayoutIE clears startPressed.
        if (startPressed) return;

        startPressed = true;

        if (click != null) SoundManager.Instance.playEventSound(click);

        NGUITools.SetActive(rotateHint, true);
        StaticTools.resetTweenGo(rotateHint);



        GameObject[] startAnimations = GameObject.FindGameObjectsWithTag("startanimation");

        // Every object tagged "startanimation" needs a UITweener.
        foreach (GameObject g in startAnimations)
        {
            UITweener t = g.GetComponent<UITweener>();
            t.PlayReverse();
            t.ResetToBeginning();
        }
    

        menuSystem.hidePanel();

        // rotateHint needs a child named "turntipp" with a UILabel.
        UILabel rotationLabel = rotateHint.transform.Find("turntipp").gameObject.GetComponent<UILabel>();

        rotationLabel.text = "Turn your device";
        rotateHint.GetComponent<UITweener>().PlayForward();
        GameObject obj = rotateHint.transform.Find("turntipp").gameObject;
        StaticTools.resetTweenGo(obj);
        this.enabled = true;
    }

    /// <summary>
    /// Sets API.vrState, which raises API's event, then raises this class's own event.
    /// </summary>
    void SetVRmode(bool state)
    {
        API.vrState = state;
        if (setVRmode != null) setVRmode(state);
    }

    public void okFullscreenMessage()
    {
        // The preference is written only while the toggle named "dontShowAgain" is on.
        GameObject dontShowToggle = GameObject.Find("dontShowAgain");
        if (dontShowToggle)
        {
            bool isOn = dontShowToggle.GetComponent<UIToggle>().value;
            if (isOn) PlayerPrefs.SetInt("dontShowAgain", 1);
        }
    }

    IEnumerator UsePortraitLayoutIE()
    {
        Debug.Log("portrait orientation");
        // Disabled first so Update cannot re-enter landscape during the switch back.
        this.enabled = false;
        landscapeMode = false;
        startPressed = false;

        SoundManager.Instance.StopLoop();

        // The viewer is destroyed, so the next landscape switch in the cardboard edition builds a
        // new one.
        if (vrCamera) Destroy(vrCamera);

        gameObject.GetComponent<AudioListener>().enabled = true;
        
        Screen.orientation = ScreenOrientation.Portrait;

        yield return new WaitForSeconds(0.5f);
        Debug.Log("Portrait Mode End");
        yield return new WaitForSeconds(0f);
    }

    IEnumerator UseLandscapeLeftLayout()
    {
        Debug.Log("left landscape orientation");

        landscapeMode = true;
        NGUITools.SetActive(rotateHint, false);


        Screen.orientation = ScreenOrientation.LandscapeLeft;

        yield return new WaitForSeconds(0.1f);

        //assign a new "viewer"
        if (!vrCamera && API.cardboardEdition)
        {
            vrCamera = Instantiate(cardboardPrefab);
            vrCamera.transform.parent = transform;
            vrCamera.transform.localPosition = Vector3.zero;
        }
        else if (vrCamera) vrCamera.SetActive(true);

        DontDestroyOnLoad(vrCamera);


        // Calls loadViewerSettings on components of this GameObject; SendMessage logs an error
        // when none has it.
        SendMessage("loadViewerSettings");

        AudioListener[] audioListeners = FindObjectsOfType<AudioListener>();
        Debug.Log("audiolistener: " + audioListeners.Length);
        // With more than one listener, this object's is switched off; the portrait path turns it
        // back on.
        if (audioListeners.Length > 1 && GetComponent<AudioListener>())
        {
            gameObject.GetComponent<AudioListener>().enabled = false;
        }

        this.enabled = true;
        // Scene 1 loads synchronously unless the scene already has a localAPI.
        if (FindObjectOfType<localAPI>() == null)
        {
            SceneManager.LoadScene(1);
        }
        yield return null;
    }

    public void rotationTippFinished()
    {
        // In the editor the end of the hint tween starts the landscape layout without the
        // orientation check.
        if (Application.isEditor)
        {
            StartCoroutine(UseLandscapeLeftLayout());
            this.enabled = false;
        }
    }

}
