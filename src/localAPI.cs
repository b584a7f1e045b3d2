/*
 * Moves the scene between vrView locations. It gathers every view in Awake, builds the master view
 * in Start, and builds the linked view when a button with vrGoTo is clicked. A build runs as a
 * coroutine: it raises changeVrView, fades to black, hides the old view's objects, moves the
 * camera and either has SphereBuilder build the view or finishes at once. BuildingEnded then shows
 * the new objects, raises setVrView, applies lighting and fades back in. The static changingView
 * flag blocks BuildView while a build runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class localAPI : MonoBehaviour
{
    public delegate void SetVrView(vrView vrview);
    public static event SetVrView setVrView;
    public delegate void ChangeVrView(vrView vrview);
    public static event ChangeVrView changeVrView;

    /// <summary>
    /// Setting this to false skips one fade-in, and BuildingEnded resets it to true after the skip;
    /// while neverFadeIn is set, each build clears it again, so no fade-in happens at all.
    /// </summary>
    public static bool allowFadeIn = true;

    public static vrView currentView;
    public vrView lastView;
    public bool supressBlackFade = false;
    public static bool neverFadeIn;
    public bool introTrigger = false;
    /// <summary>
    /// Set at the start of BuildViewIE and cleared in BuildingEnded; BuildView drops requests while
    /// it is true.
    /// </summary>
    public static bool changingView = false;
    public bool faderOverGrey;
    public SphereBuilder sphereBuilder;
    vrView[] views;
    public int startrotation;
    ReflectionProbe refProbe;

    void Awake()
    {
        API.LandscapeMode = true;

        // FindObjectsOfTypeAll also returns inactive views, and activating them first lets
        // FindObjectsOfType, which finds only active objects, collect every view.
        views = Resources.FindObjectsOfTypeAll<vrView>();
        foreach (vrView view in views)
        {
            view.gameObject.SetActive(true);
        }

        sphereBuilder = GetComponent<SphereBuilder>();
        views = FindObjectsOfType<vrView>();

        VRButtonController vrButtonController = FindObjectOfType<VRButtonController>();
        // Only clicks act here, because the hit and hit-out handlers are empty.
        vrButtonController.ClickCallback += clickCallback;
        vrButtonController.HitCallback += hitCallback;
        vrButtonController.HitoutCallback += hitOutCallback;

        refProbe = FindObjectOfType<ReflectionProbe>();
    }

    void Start()
    {
        LensFlare[] lenses = FindObjectsOfType<LensFlare>();
        if (lenses.Length > 0)
        {
            foreach (LensFlare flare in lenses)
            {
                if (flare)
                {
                    flare.brightness = 0;
                }
            }
        }

        // Links SphereBuilder's BuildingEnded event to this class's BuildingEnded, which completes
        // a view change.
        sphereBuilder.BuildingEnded += BuildingEnded;

        vrView masterView = null;
        // In the editor the last view flagged isEditorMaster is chosen, and it takes precedence
        // over isMaster.
        if (Application.isEditor)
        {
            foreach (vrView view in views)
            {
                if (view.isEditorMaster)
                {
                    masterView = view;
                }
            }
        }
        // The first isMaster view becomes master only when no editor master was found and the app
        // is not in viewer mode; every other view, including an editor master, has its
        // activeChilds hidden until BuildingEnded shows them.
        foreach (vrView view in views)
        {
            if (view.isMaster && masterView == null && !API.isViewer)
            {
                masterView = view;
            }
            else
            {
                foreach (GameObject go in view.activeChilds)
                {
                    go.SetActive(false);
                }
            }
        }

        // In viewer mode nothing is built at start.
        if (!API.isViewer && masterView != null)
        {
            BuildView(masterView);
        }
    }

    void hitCallback(VRButton vrButton)
    {

    }

    void hitOutCallback(VRButton vrButton)
    {

    }

    void clickCallback(VRButton vrButton)
    {
        vrGoTo vrGo = vrButton.gameObject.GetComponent<vrGoTo>();
        if (vrGo != null)
        {
            // A locked view is not built; instead its lockedHint, if set, scales up to 1 over half
            // a second.
            bool isLocked = vrGo.connectedVRview.isLocked();
            if (!isLocked)
            {
                BuildView(vrGo.connectedVRview);
            }
            else
            {
                Debug.Log("locked");
                if (vrGo.lockedHint != null)
                {
                    vrGo.lockedHint.transform.DOScale(1, 0.5f).PlayForward();
                }
            }
        }
    }

    /// <summary>
    /// The by-name and by-ID entry points start the first matching view's coroutine directly,
    /// skipping BuildView's same-view and in-progress checks; if nothing matches, they do nothing.
    /// </summary>
    public void BuildViewByName(string nameOfGo)
    {
        foreach (vrView view in views)
        {
            if (view.gameObject.name == nameOfGo)
            {
                StartCoroutine(BuildViewIE(view));
                break;
            }
        }
    }

    public void BuildViewByID(int ID)
    {
        foreach (vrView view in views)
        {
            if (view.id == ID)
            {
                StartCoroutine(BuildViewIE(view));
                break;
            }
        }
    }

    public void BuildView(vrView input)
    {
        // Reselecting the current view does nothing, and a request made while a build is running
        // is dropped rather than queued.
        if(currentView != null && currentView == input){
            Debug.Log("already there");
            return;
        }
        else if (changingView == true)
        {
            Debug.Log("Build in progress!");
        }
        else
        {
            StartCoroutine(BuildViewIE(input));
        }
    }

    System.Collections.IEnumerator BuildViewIE(vrView input)
    {
        changingView = true;

        // With neverFadeIn set, each build turns off the fade-in that BuildingEnded would
        // otherwise perform.
        if (neverFadeIn)
        {
            allowFadeIn = false;
        }

        // changeVrView fires before any waiting or fading, while currentView still holds the old
        // view.
        if (changeVrView != null)
        {
            changeVrView(input);
        }

        Debug.Log("BuildView: " + input.name);

        if (faderOverGrey && !introTrigger)
        {
            sphereBuilder.FadeGreyIn();
        }

        // An intro build skips the view's LoadDelay and the fade below, and sets the screen to
        // black at once instead.
        yield return new WaitForSeconds(introTrigger ? 0 : input.LoadDelay);

        // Waits frame by frame until BlackFade reports full black, so the old objects are hidden
        // and the camera is moved only while the screen is black.
        if (BlackFade.blackLevel < 1f && supressBlackFade == false && !introTrigger)
        {
            Debug.Log("First it should be black");
            BlackFade.FadeToBlack(true);
            while (BlackFade.blackLevel < 1f)
            {
                yield return null;
            }
        }

        if (introTrigger)
        {
            BlackFade.SetBlack();
        }

        if (currentView != null)
        {
            // Old objects are hidden here only when the view has no exit delay or during an intro;
            // otherwise they stay active.
            if (currentView.exitDelay == 0 || introTrigger)
            {
                foreach (GameObject go in currentView.activeChilds)
                {
                    go.SetActive(false);
                }
            }
        }

		// Moves the camera's grandparent to the view's sceneCenter, or to the view itself when
		// none is set.
		Camera.main.transform.parent.parent.position = input.sceneCenter == null ? input.transform.position : input.sceneCenter.position;

        // For a new view, lastView keeps the previous one. An empty path gives SphereBuilder
        // nothing to build, so BuildingEnded runs directly. It also runs directly when the same
        // view is rebuilt through the by-name or by-ID entry points.
        if(currentView != input){
            lastView = currentView;
            currentView = input;
            if (input.path != string.Empty)
            {
                sphereBuilder.buildByVrView(input);
            }
            else
            {
                BuildingEnded();
            }
        }
        else{
            BuildingEnded();
        }
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Completes a view change, whether it is called directly or through SphereBuilder's event.
    /// </summary>
    void BuildingEnded(string error = "")
    {
        if (currentView != null)
        {
            foreach (GameObject go in currentView.activeChilds)
            {
                // Objects listed in excludeActiveChilds are left as they are.
                if (!currentView.excludeActiveChilds.Contains(go))
                {
                    go.SetActive(true);
                }
            }


            if (setVrView != null)
            {
                setVrView(currentView);
            }
        }
        // Lighting applies only to views with useLighting; the probe's cubemap changes only when
        // the view has one, and only the first Light found is adjusted.
        if (currentView.useLighting)
        {
            RenderSettings.ambientIntensity = currentView.ambientIntensity;
            RenderSettings.ambientSkyColor = currentView.ambientColor;

            if (refProbe != null)
            {
                if (currentView.cubeMap != null)
                {
                    refProbe.customBakedTexture = currentView.cubeMap;
                }
            }

            Light foundLight = FindObjectOfType<Light>();

            if (foundLight != null)
            {
                foundLight.intensity = currentView.lightIntensity;
                foundLight.transform.localEulerAngles = currentView.lightDirection;
            }
        }

        // Re-enabling the button controller and clearing changingView lets the next BuildView
        // through.
        VRButtonController.Instance.enabled = true;
        changingView = false;

        // Grey fades out after a normal build, while an intro build sets grey to full instead.
        if (!introTrigger && faderOverGrey)
        {
            sphereBuilder.FadeGreyOut();
        }
        if (introTrigger)
        {
            sphereBuilder.SetGrey(1f);
        }

        Debug.Log("after build: landscape: " + API.LandscapeMode + ", bl: " + BlackFade.blackLevel + ", neverfade: " + neverFadeIn + ", allow: " + allowFadeIn);

        // Fades in from black only in landscape mode, when some black remains, fade-in is allowed
        // and the view has a path; a skipped fade-in resets allowFadeIn.
        if (API.LandscapeMode==true && BlackFade.blackLevel > 0)
        {
            if (!allowFadeIn)
            {
                Debug.Log("FadeIn is supressed and reset permission!");
                allowFadeIn = true;
            }
            else
            {
                if (currentView.path != string.Empty)
                {
                    BlackFade.FadeToBlack(false);
                }
            }
        }

        // introTrigger lasts for one build only, because every completed build clears it.
        introTrigger = false;
    }
}
