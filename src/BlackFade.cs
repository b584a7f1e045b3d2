using UnityEngine;
using System.Collections;

/// <summary>
/// Class that fades in (or out) to give us a smooth transition between scenes
/// </summary>
public class BlackFade : MonoBehaviour
{
    #region Private Variables

    //need a reference to the cube it's going to fade itself into
    public GameObject cube;

    //private
    Material mat;

    //need to know how long to take to fade
    public float fadeDuration = 1f;

    /// <summary>
    /// Shared alpha of the fade cube: 1 is fully black, 0 is clear.
    /// </summary>
    public static float blackLevel = 1f;

    #endregion

    #region Public Variables

    /// <summary>
    /// Set by the last BlackFade to run Awake; the static calls fail if none has.
    /// </summary>
    public static BlackFade Instance;
    IEnumerator BlackFadeIE;

    #endregion

    #region Void Functions

    void Awake()
    {
        Instance = this;
        Debug.Log(gameObject.name);
        
        //grab the material of the cube
        mat = cube.GetComponent<Renderer>().sharedMaterial;
        
    }

    // Use this for initialization
    void Start()
    {
        //Start the scene black
        SetBlack();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Fade the scene to black, or fade the black out
    /// </summary>
    public static void FadeToBlack(bool state = true)
    {
        Instance.FadeToBlackLocal(state);
    }

    public void FadeToBlackLocal(bool state = true)
    {
        // Only one fade runs at a time; a new request cancels the old one and continues from the
        // current blackLevel.
        if (BlackFadeIE != null) StopCoroutine(BlackFadeIE);

        //target black level
        float direction = state ? 1f : 0;


        BlackFadeIE = FadeBlacklevel(direction);
        StartCoroutine(BlackFadeIE);
    }

    /// <summary>
    /// Set the scene to completely black
    /// </summary>
    public static void SetBlack()
    {
        Instance.SetBlackLocal();
    }

    void SetBlackLocal()
    {
        Debug.Log("SetBlack");
        //Remember what color it was before we make it black
        Color startColor = mat.color;

        //Turn the cube back on
        cube.SetActive(true);
        cube.GetComponent<MeshRenderer>().enabled=true;

        //Increase the brightness to fully black
        blackLevel = 1f;

        //Keep the starting color with full opacity
        mat.color = new Color(startColor.r, startColor.g, startColor.b, blackLevel);
    }
    #endregion

    /// <summary>
    /// Moves blackLevel toward target by deltaTime/fadeDuration per frame, e.g. with fadeDuration 1
    /// at 60 fps about 60 frames from 1 to 0.
    /// </summary>
    IEnumerator FadeBlacklevel(float target)
    {
        //we need to know which way we're fading
        int direction = target>0 ? 1 : -1;
        bool transitionSoundPlayed = false;

        Debug.Log("blacklevel: " + blackLevel + " target: " + target);

        cube.SetActive(true);
        cube.GetComponent<MeshRenderer>().enabled = true;
        // The clamps below set blackLevel exactly to target, so this exact float comparison ends
        // the loop.
        while (blackLevel != target)
        {
            blackLevel += (Time.deltaTime / fadeDuration)*direction;

            if (direction==1 && blackLevel > target)
                blackLevel = target;
            else if (direction == -1 && blackLevel < target)
                blackLevel = target;

            if(direction ==1 && blackLevel > 0.25f && !transitionSoundPlayed)
            {
                transitionSoundPlayed = true;
            }

            //store the current color
            Color colTmp = mat.color;

            //apply the tweened value to the material color
            mat.color = new Color(colTmp.r, colTmp.g, colTmp.b, blackLevel);

            yield return null;
        }

        // Only a full fade-out hides the cube and turns gaze input back on.
        if (target == 0)
        {
            cube.SetActive(false);
            VRButtonController.Instance.enabled = true;
        }
    }
}
