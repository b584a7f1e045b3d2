/*
 * Keeps a crosshair in front of the main camera and reacts to gaze events from VRButtonController.
 * Init, run from Start, subscribes to its hit, hit-out and click callbacks, parents the crosshair
 * to the camera and resets its tween. A hit stores the button in current, and Update fills the
 * timer image from it while a time-click button has focus. The static Show and SetDistance act
 * through Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossHair : MonoBehaviour
{

    public static CrossHair Instance;

    public UITweener tween;
    public GameObject approx;
    public Image timer;
    public Color[] circleColors;
    Image circleKontur;

    public VRButton current;
    public MyLookAtTarget lookAt;
    VRButtonController vrbc;

    void Awake()
    {
        // Set in Awake so the static Show and SetDistance work once this object exists.
        Instance = GetComponent<CrossHair>();
        tween = GetComponentInChildren<UITweener>();
        // The contour is the Image on the first UITweener's object; hitCallback tints it per
        // button.
        circleKontur = tween.GetComponent<Image>();

    }

    void Start()
    {
        Init();
        if(approx) approx.transform.localScale = Vector3.zero;
    }

    void Update()
    {

        if (current != null && current.clickType == ClickType.TIME && current.State == VRButtonState.FOCUS)
        {
            timer.fillAmount = current.TimerNormalized;
        }
    }

    public void Init()
    {
        // Each Init call adds another subscription to the controller's callbacks.
        vrbc = FindObjectOfType<VRButtonController>();
        vrbc.HitCallback += hitCallback;
        vrbc.HitoutCallback += hitOutCallback;
        vrbc.ClickCallback += clickCallback;
        timer.fillAmount = 0;

        // Parented 2 units ahead of the camera so it follows the view.
        transform.parent = Camera.main.transform;
        transform.localPosition = new Vector3(0, 0, 2);
        transform.localEulerAngles = Vector3.zero;
        tween.ResetToBeginning();
        tween.enabled = false;
    }

    void hitCallback(VRButton vrButton)
    {
        circleKontur.color = vrButton.colorOverride;
        
        // The crosshair grows only in VR mode; buttons with HideCrosshair shrink it.
        if(API.vrState && !vrButton.HideCrosshair) tween.PlayForward();

        if (vrButton.HideCrosshair) tween.PlayReverse();

        current = vrButton;

        // Hover-only buttons never become the lookAt target.
        if (lookAt && current.clickType != ClickType.HOVERONYL) {
            lookAt.target = current.transform;           
        }
        if (vrButton.State == VRButtonState.HOVER) timer.fillAmount = 0;
    }

    void hitOutCallback(VRButton vrButton)
    {
        if (vrButton.State == VRButtonState.HOVER) timer.fillAmount = 0;
        // While the ray already rests on another button, leaving this one does not clear the crosshair.
        if (!vrbc.singleRay())
        {
            tween.PlayReverse();
            current = null;
            timer.fillAmount = 0f;
        }
    }

    /// <summary>
    /// A click shrinks the crosshair unless the button asks to keep it.
    /// </summary>
    void clickCallback(VRButton button)
    {
        if (!button.keepCrosshair)
            tween.PlayReverse();
    }

    public static void Show(bool state = true)
    {
        Instance.tween.Play(state);

    }

  

    void Reset()
    {
        
    }

    public static void SetDistance(float dist, float centerDistance, float colliderRadius)
    {
      
        Instance.transform.localPosition = new Vector3(0, 0, dist);

        // Scale grows with distance: at 3 it is 1, at 6 it is 2, so the on-screen size stays the
        // same.
        float scale = dist/3;

        Instance.transform.localScale = new Vector3(scale, scale, scale);
        if (Instance.current != null && Instance.current.clickType == ClickType.HOVERONYL)
        {
            if (Instance.approx) Instance.approx.transform.localScale = Vector3.zero;
            if (Instance.lookAt) Instance.lookAt.transform.localScale = Vector3.zero;
        }
        else
        {
            // Clamped to the collider radius, e.g. 0.8 with radius 0.5 becomes 0.5.
            if (centerDistance > colliderRadius) centerDistance = colliderRadius;

            if (Instance.approx) {
            }
            if (Instance.lookAt)
            {
                Instance.lookAt.transform.localScale = Vector3.one;
                // The child moves 50 times centerDistance over the button's x scale: 0.5 with
                // scale 2 gives z 12.5.
                Instance.lookAt.transform.GetChild(0).localPosition = new Vector3(0, 0, 50f * centerDistance / Instance.current.transform.localScale.x);
            }
        }
    }
}
