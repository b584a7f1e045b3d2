/*
 * Downloads panorama images and shows them around a point, either as a 12-face cube (six faces per
 * eye) or as a single mono or stereo sphere. buildByVrView picks the shape and starts BuildCubeIE
 * or BuildSphereIE, which fetch textures with WWW, update the static progress, put the textures on
 * materials and raise BuildingStarted and BuildingEnded. The fade coroutines then drive shader
 * floats on the cube materials through the shared visibility and greyscale values. Prefabs and
 * fallback shaders come from the static sphereMaster, so the master instance must have run Awake
 * before any other builder builds. With dualInput, builds alternate between two texture slots and
 * each finished build crossfades to the new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class SphereBuilder : MonoBehaviour {

    /// <summary>
    /// Every instance adds itself here in Awake and removes itself in OnDestroy.
    /// </summary>
    public static List<SphereBuilder> spherebuilder = new List<SphereBuilder>();

    [Header("MasterSettings")]
    public bool isMaster = false;
    public static SphereBuilder sphereMaster;

    public bool dualInput;
    /// <summary>
    /// slot1 records the view last loaded into _MainTex (visibility 1) and slot2 the view last
    /// loaded into _SecondTex (visibility 0). BuildCubeIE stops loading early when the target slot
    /// already holds the requested view.
    /// </summary>
    vrView slot1, slot2;

    public bool fadeOverGrey;

    public vrView lastView;
    public GameObject cubePrefabLow;
    public GameObject spherePrefab;
    public GameObject vrSpherePrefab;
    public int duration = 1;
    public GameObject left;
    public GameObject right;
    public bool building = false;
    GameObject api;
    GameObject cubeSphere;
    GameObject sphereSphere;
    public GameObject[] cubeSide = new GameObject[12];
    /// <summary>
    /// Static, so it is shared by all builders. BuildSphereIE destroys it before each load, which
    /// means a sphere build on one instance replaces the texture any other instance was showing.
    /// </summary>
    public static Texture2D sphereTex;
    MeshRenderer[] cubeChilds = new MeshRenderer[12];
    public Shader UnlitBG;
    public Shader UnlitTransBG_PNG;
    public Shader UnlitTransMG_JPG;
    /// <summary>
    /// Runs from 0 to 1 and is overwritten by whichever builder is currently loading.
    /// </summary>
    public static float progress = 0f;
    [Header("Local Auto Build")]
    public int renderOrder;
    public bool blenderMapping;
    public bool useLowerCase = false;
    public vrView viewToBuild = null;
    /// <summary>
    /// Holds the raw bytes of the last successful sphere download.
    /// </summary>
    public byte[] WWWCache { get; set; }

    void Awake() {

        spherebuilder.Add(this);

        if (isMaster) {
            sphereMaster = this;
        }

        // The anchor for placement is looked up in order: "API", then "localAPI", then this object
        // itself.
        api = GameObject.Find("API");
        if (!api) api = GameObject.Find("localAPI");
        if (!api) api = this.gameObject;

        // With dual input, visibility starts at 1, so the first cube build goes into _MainTex and
        // slot1. The FadeTex call at the end of that build then moves visibility to 0, so the next
        // build goes into _SecondTex.
        if (dualInput) {
            visibility = 1;
        }
    }


    /// <summary>
    /// paths is used only for cubes. When it is null, BuildCubeIE derives the face paths from the
    /// view's path.
    /// </summary>
    public void buildByVrView(vrView input, SimpleJSON.JSONNode paths = null) {

        viewToBuild = input;

        // The list is copied only when it is non-empty. BuildCubeIE empties it after each cube
        // build.
        if (input.withAlpha.Length > 0) withAlpha = input.withAlpha;

        // build sphere
        if (!input.cube) {
            StartCoroutine(BuildSphereIE(input));
        }
        // build cube
        else {
            StartCoroutine(BuildCubeIE(input, paths));
        }
    }

    public delegate void BuildEndAction(string error = null);
    public event BuildEndAction BuildingEnded;

    public delegate void BuildStartAction();
    public event BuildStartAction BuildingStarted;

    IEnumerator Fader = null;
    public void FadeInA() {
        // Stops a running fade so two coroutines never push visibility against each other.
        if (Fader != null) StopCoroutine(Fader);
        Fader = FadeTo(1);
        StartCoroutine(Fader);
        if (fadeOverGrey) {
            FadeGreyIn();
        }
    }

    public void FadeOutB() {
        if (Fader != null) StopCoroutine(Fader);
        Fader = FadeTo(0);
        StartCoroutine(Fader);
        if (fadeOverGrey) {
            FadeGreyOut();
        }
    }

    IEnumerator GreyFader = null;
    public void FadeGreyIn() {
        if (GreyFader != null) StopCoroutine(GreyFader);
        GreyFader = FadeToGrey(1);
        StartCoroutine(GreyFader);
    }

    public void FadeGreyOut() {
        if (GreyFader != null) StopCoroutine(GreyFader);
        GreyFader = FadeToGrey(0);
        StartCoroutine(GreyFader);
    }

    public float visibility = 0.0f;
    float greyscale = 0;

    public void SetGrey(float value) {

        // The grey value lives only on the cube materials, so without a cube this call does
        // nothing and greyscale keeps its old value.
        if (cubeSphere == null) {
            return;
        }

        string mat_var = "_Effect";
        greyscale = value;
        foreach (Material m in allCubeMaterials) {
            m.SetFloat(mat_var, value);
        }
    }

    public void FadeTex() {
        if (Fader != null) StopCoroutine(Fader);
        // This is a toggle: any value other than exactly 1, such as 0.4 in the middle of a fade,
        // counts as "not shown" and fades to 1.
        Fader = FadeTo(visibility == 1 ? 0 : 1);
        StartCoroutine(Fader);
    }

    /// <summary>
    /// Collects the material of every child of left and right. That is 12 materials for the cube,
    /// or the two eye materials when left and right point at the stereo sphere. Reading
    /// renderer.material gives each renderer its own material instance.
    /// </summary>
    List<Material> getAll() {
        List<Material> all_mats = new List<Material>();
        foreach (Transform child in left.transform) {
            all_mats.Add(child.GetComponent<MeshRenderer>().material);
        }
        foreach (Transform child in right.transform) {
            all_mats.Add(child.GetComponent<MeshRenderer>().material);
        }

        return all_mats;
    }

    IEnumerator FadeTo(float target) {

        int dir = (target > visibility) ? 1 : -1;

        // The fade only works on the cube. With no cube, visibility is left unchanged.
        if (cubeSphere == null) {
            yield return null;
            yield break;
        }

        List<Material> fadeMaterials = getAll();

        // Dual input drives _Mix, while single input drives _Alpha.
        string mat_var = dualInput ? "_Mix" : "_Alpha";

        while (visibility != target) {

            // With duration 1 at 60 fps, each frame moves about 0.0167, so a full fade takes about
            // one second. A duration of 0 produces an infinite step that the clamp below turns
            // into an instant jump.
            visibility += (Time.deltaTime / duration) * dir;

            // The clamp makes visibility land exactly on target, which the loop's exact-equality
            // test needs in order to end.
            if (dir == 1 && visibility > target) visibility = target;
            if (dir == -1 && visibility < target) visibility = target;

            foreach (Material m in fadeMaterials) {
                m.SetFloat(mat_var, visibility);
            }

            yield return null;
        }
        yield return null;
    }

    IEnumerator FadeToGrey(float target) {

        int dir = (target > greyscale) ? 1 : -1;

        // The coroutine only bails out when a change is actually needed. Asking for the current
        // value with no cube simply finishes.
        if (cubeSphere == null && target != greyscale) {
            Debug.Log("no cubesSphere for grey!");
            GreyFader = null;
            yield return null;
            yield break;
        }

        string mat_var = "_Effect";

        float timeTriggerPerc = 0;

        while (greyscale != target) {

            greyscale += (Time.deltaTime / duration) * dir;
            timeTriggerPerc += (Time.deltaTime);

            if (dir == 1 && greyscale > target) greyscale = target;
            if (dir == -1 && greyscale < target) greyscale = target;

            if (timeTriggerPerc > 0) {
                timeTriggerPerc = 0;
            }

            foreach (Material m in allCubeMaterials) {
                m.SetFloat(mat_var, greyscale);
            }
            yield return null;
        }

        GreyFader = null;
        yield return null;
    }

    List<Material> allCubeMaterials = new List<Material>();

    /// <summary>
    /// Creates a root object with "left" and "right" children and places 12 instances of the
    /// master's cubePrefabLow under them.
    /// </summary>
    void ConstructCube() {
        cubeSphere = new GameObject();
        cubeSphere.name = isMaster ? "cubeSphere" : gameObject.name + "Sphere";

        left = new GameObject();
        left.name = "left";

        right = new GameObject();
        right.name = "right";

        left.transform.parent = cubeSphere.transform;
        right.transform.parent = cubeSphere.transform;

        // i runs from 1 to 12. Faces 1 to 6 go to right on layer "R", and faces 7 to 12 go to left
        // on layer "L". Both cubeChilds and cubeSide are indexed by i-1.
        for (int i = 1; i < (6 * 2) + 1; i++) {

            Transform listElement = Instantiate(sphereMaster.cubePrefabLow).transform;

            listElement.name = i.ToString();
            listElement.gameObject.layer = i < 7 ? LayerMask.NameToLayer("R") : LayerMask.NameToLayer("L");
            listElement.parent = i < 7 ? right.transform : left.transform;

            listElement.localPosition = Vector3.zero;
            listElement.localScale = Vector3.one;

            cubeChilds[i - 1] = listElement.gameObject.GetComponent<MeshRenderer>();

            // Maps both eyes onto faces 1 to 6. For example, i=9 gives 3, which gets
            // Euler(90,-180,0), the same rotation as right face 3.
            int index = (i < 7) ? i : i - 6;

            switch (index) {
                case 1:
                    listElement.transform.rotation = Quaternion.Euler(0, -90, 0);
                    break;
                case 2:
                    listElement.transform.rotation = Quaternion.Euler(0, 90, 0);
                    break;
                case 3:
                    listElement.transform.rotation = Quaternion.Euler(90, -180, 0);
                    break;
                case 4:
                    listElement.transform.rotation = Quaternion.Euler(-90, -180, 0);
                    break;
                case 5:
                    listElement.transform.rotation = Quaternion.Euler(0, 180, 0);
                    break;
                case 6:
                    listElement.transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
            }

            cubeSide[i - 1] = listElement.gameObject;
        }
        // The materials are captured once here, and later calls to SetGrey and FadeToGrey use this
        // list.
        allCubeMaterials = getAll();
    }

    IEnumerator BuildCubeIE(vrView view, SimpleJSON.JSONNode paths = null) {

        progress = 0;

        // Hides the sphere so that only the cube is shown.
        if (sphereSphere && sphereSphere.activeSelf) sphereSphere.SetActive(false);

        building = true;
        if (BuildingStarted != null) BuildingStarted.Invoke();

        // Waits here until a caching view reports cachingReady. viewToBuild is the same view as
        // the view parameter, since buildByVrView sets it just before starting this coroutine.
        while (viewToBuild.cacheTextures && !viewToBuild.cachingReady) {
            yield return null;
        }

        // Textures of an uncached previous view are freed before new ones are added, so
        // its cubeTextures never keeps stale faces and no old texture stays in memory.
        if (lastView != null && !lastView.cacheTextures) {
            Debug.Log("destroy old textures");
            foreach (Texture2D tex in lastView.cubeTextures) Destroy(tex);
            lastView.cubeTextures.Clear();
        }

        // An existing hierarchy is reused. left and right are looked up again because
        // BuildSphereIE may have pointed them at the sphere's children.
        if (!cubeSphere) {
            ConstructCube();
        } else {
            cubeSphere.SetActive(true);

            left = cubeSphere.transform.Find("left").gameObject;
            right = cubeSphere.transform.Find("right").gameObject;

            left.transform.localPosition = Vector3.zero;
            right.transform.localPosition = Vector3.zero;
        }

        // Convergence is clamped, so 0.2 becomes a scale of 0.5 and 80 becomes 50.
        cubeSphere.transform.localScale = Vector3.one * Mathf.Clamp(view.convergence, 0.5f, 50);
        cubeSphere.transform.localEulerAngles = Vector3.zero;
        cubeSphere.transform.Rotate(Vector3.up, view.yRotCorrection, Space.World);

        left.transform.localEulerAngles = new Vector3(0, 0, 0);
        right.transform.localEulerAngles = new Vector3(0, 0, 0);

        // Placement falls back to the anchor first, then is overridden by the view's sceneCenter
        // or, when that is missing, by the view's own transform.
        cubeSphere.transform.position = api.transform.position;

        if (viewToBuild != null) {
            cubeSphere.transform.position = viewToBuild.sceneCenter == null ? viewToBuild.transform.position : viewToBuild.sceneCenter.position;

            // A positive renderqueue from the view overwrites renderOrder and stays in effect for
            // later builds.
            if (viewToBuild.renderqueue > 0) {
                renderOrder = viewToBuild.renderqueue;
            }
        }

        if (paths == null) {
            paths = StaticTools.createBlenderCubeArray(view.path, view.frame, useLowerCase);
        }

        for (int i = 1; i < 13; i++) {

            Texture2D _tmpTex = null;

            // In dual input, the build stops when the slot it would fill already shows this view.
            // The code after the loop still records the slot, calls FadeTex and raises
            // BuildingEnded.
            if (dualInput && visibility == 0 && slot2 == viewToBuild) {
                Debug.Log("stop building, because tex already loaded");
                break;
            }
            if (dualInput && visibility == 1 && slot1 == viewToBuild) {
                Debug.Log("stop building(" + viewToBuild.name + "), because tex already loaded");
                break;
            }

            // A caching view supplies face i from cubeTextures[i-1] instead of downloading it.
            if (viewToBuild != null && viewToBuild.cacheTextures) {
                Debug.Log("textures seem to be cached");
                while (!viewToBuild.cachingReady) {
                    yield return null;
                }
                _tmpTex = viewToBuild.cubeTextures[i - 1];
            } else {
                WWW www;

                if (view.pathIsLocalNumberArray) {
                    // A local number array loads path + "0.jpg" through path + "11.jpg".
                    www = new WWW(view.path + (i - 1).ToString() + ".jpg");
                }
                else if (paths != null) {
                    www = new WWW(paths[i - 1]);
                }
                else {
                    Debug.LogError("could not find paths");
                    break;
                }

				// withAlpha lists eye-local face numbers from 1 to 6, so an entry of 2 marks both
				// face 2 and face 8 as transparent.
				if (withAlpha.Length > 0) {
					int localIndex = (i < 7) ? i : i - 6;
					foreach (int item in withAlpha) {
						if (localIndex == item) localTransparentOverride = true;
					}
				}

				while (!www.isDone) {
						// Each of the 12 faces owns an equal 1/12 share of overall progress, so face
						// i=4 at half loaded gives 3/12 + 0.5/12 ≈ 0.29.
						progress = (1f / 12 * (i - 1)) + (www.progress / 12);
						yield return null;
				}

                // On an error the texture stays null, so the check below skips the face and it
                // keeps whatever texture it had before.
                if (www.error != null) {
                    Debug.Log(www.error);
                } else {
                    _tmpTex = www.texture;
                    // Downloaded textures are appended to the view's list, so they are freed at
                    // the next build if the view does not cache.
                    viewToBuild.cubeTextures.Add(_tmpTex);
                }
                www.Dispose();
            }

            if (_tmpTex == null) {
                Debug.Log("Texture is null!");
                // The override is reset before skipping, so it cannot carry over to the next face.
                localTransparentOverride = false;
                continue;
            }

            _tmpTex.wrapMode = TextureWrapMode.Clamp;
            MeshRenderer tmpRend = cubeChilds[i - 1];

            if (dualInput) {
				// A build made at visibility 0 fills _SecondTex and one made at visibility 1 fills
				// _MainTex. The FadeTex call after the loop then flips visibility toward the new
				// slot.
				if (visibility == 0) {
						tmpRend.material.SetTexture("_SecondTex", _tmpTex);
				} else {
						tmpRend.material.SetTexture("_MainTex", _tmpTex);
				}
            } else {
                tmpRend.material.mainTexture = _tmpTex;
            }

            // The alpha image path is the color path with ".jpg" replaced by "a.jpg", so
            // "face1.jpg" becomes "face1a.jpg". The path comes from paths[i-1], which is always
            // filled by the time the loop runs.
            if (view.transparent || localTransparentOverride) {

                tmpRend.material.shader = UnlitTransMG_JPG == null ? sphereMaster.UnlitTransMG_JPG : UnlitTransMG_JPG;
                // This queue of 2000 is overwritten below whenever renderOrder is positive.
                tmpRend.material.renderQueue = 2000;
                string alphaPath = paths[i - 1];

                alphaPath = alphaPath.Replace(".jpg", "a.jpg");

                WWW wwwAlpha = new WWW(alphaPath);
                while (!wwwAlpha.isDone) yield return null;
                if (wwwAlpha.error != null) Debug.Log(wwwAlpha.error);
                else {
                    Texture2D alphaTex = wwwAlpha.texture;
                    alphaTex.wrapMode = TextureWrapMode.Clamp;

                    tmpRend.material.SetTexture("_AlphaTex", alphaTex);

                    viewToBuild.cubeTextures.Add(alphaTex);
                }
                wwwAlpha.Dispose();
            }
            else {
                // Opaque faces use this builder's UnlitBG, or the master's when it is unset.
                // blackBuild starts these faces at _Alpha 0.
                tmpRend.material.shader =  (UnlitBG == null) ? sphereMaster.UnlitBG :  UnlitBG;
                if (blackBuild) tmpRend.material.SetFloat("_Alpha", 0);
            }
            localTransparentOverride = false;

            if (renderOrder > 0) {
                tmpRend.material.renderQueue = renderOrder;
            }
        }

        // Cleared so that the next build does not inherit this view's transparent faces.
        withAlpha = new int[0];

		if (visibility == 0) {
			slot2 = viewToBuild;
		} else {
			slot1 = viewToBuild;
		}

        // The next cube build uses lastView to decide whether this view's textures should be
        // destroyed.
        lastView = viewToBuild;

        if (dualInput) FadeTex();

        if (BuildingEnded != null) {
            BuildingEnded.Invoke();
        } else {
            Debug.Log("NO BUILD END ACTION");
        }

        // The coroutine clears the target and the building flag only after BuildingEnded has run.
        viewToBuild = null;
        building = false;
    }

    public int[] withAlpha = new int[0];
    private bool localTransparentOverride = false;
    public bool blackBuild = false;

    void OnDestroy() {
        spherebuilder.Remove(this);
    }

    public void SetActive(bool state) {
        if (sphereSphere != null) sphereSphere.SetActive(state);
        if (cubeSphere != null) cubeSphere.SetActive(state);
    }

    /// <summary>
    /// Loads one image onto the sphere prefab. The stereo prefab has "left" and "right" children
    /// that both get the image, while the mono prefab has a single renderer.
    /// </summary>
    IEnumerator BuildSphereIE(vrView view) {

        progress = 0;

        if (BuildingStarted != null) BuildingStarted.Invoke();

        if (cubeSphere && cubeSphere.activeSelf) cubeSphere.SetActive(false);

        // The child count tells the two prefabs apart: stereo has children and mono has none. A
        // sphere of the wrong kind for the request is destroyed, and a new one is instantiated
        // after the download.
        if (sphereSphere != null && view.stereo && sphereSphere.transform.childCount == 0) {
            Debug.Log("Destroy EQsphere because vr is requested");
            Destroy(sphereSphere);
        }
        if (sphereSphere != null && !view.stereo && sphereSphere.transform.childCount > 0) {
            Debug.Log("Destroy vrSphere because eq is requested");
            Destroy(sphereSphere);
        }

        building = true;

        if (sphereTex) Destroy(sphereTex);

        string path = view.path;
        if (path.Contains("http") || path.Contains("www") || path.Contains("file://")) {
                Debug.Log("path seem to be from www or prepared - don't change");
        }
        else {
            path = Application.streamingAssetsPath + "/" + path;
            if (Application.platform != RuntimePlatform.Android) {
                path = "file://" + path;
            }
        }

        Debug.Log("Build sphere, stereo: " + view.stereo + " search at: " + path);

        WWW www = new WWW(path);

        while (!www.isDone) {
            progress = www.progress;
            yield return null;
        }


        // On failure the error goes to BuildingEnded, and the current sphere and its texture are
        // left as they are.
        if (www.error != null) {
            Debug.Log("wwwError: " + www.error);
            if (BuildingEnded != null) BuildingEnded.Invoke(www.error);

            viewToBuild = null;
            building = false;
            yield break;
        }

        progress = 1;

        WWWCache = www.bytes;

        if (sphereSphere == null) {
            Debug.Log("instantiate sphere");
            sphereSphere = Instantiate(view.stereo ? sphereMaster.vrSpherePrefab : sphereMaster.spherePrefab);
            sphereSphere.name = "sphereSphere";
        }

        yield return new WaitForSeconds(0.05f);

        sphereSphere.SetActive(true);

        if (view.stereo) {
            Debug.Log("assign spheres");
            left = sphereSphere.transform.Find("left").gameObject;
            right = sphereSphere.transform.Find("right").gameObject;

            left.transform.localEulerAngles = new Vector3(-90, 0, 0);
            right.transform.localEulerAngles = new Vector3(-90, 0, 0);
        }

        sphereTex = www.texture;
        www.Dispose();
        sphereTex.wrapMode = TextureWrapMode.Clamp;

        sphereSphere.transform.localScale = Vector3.one * Mathf.Clamp(view.convergence, 0.5f, 50);

        sphereSphere.transform.eulerAngles = new Vector3(0, view.yRotCorrection, 0);

        sphereSphere.transform.position = api.transform.position;

        if (viewToBuild != null) {
            sphereSphere.transform.position = viewToBuild.sceneCenter == null ? viewToBuild.transform.position : viewToBuild.sceneCenter.position;
        }

        if (view.stereo) {

            // These are shared materials, so the texture, shader and queue changes reach every
            // renderer that uses the same material.
            Material leftMat = left.GetComponent<MeshRenderer>().sharedMaterial;
            Material rightMat = right.GetComponent<MeshRenderer>().sharedMaterial;

            if (renderOrder > 0) {
                Debug.Log("set rendeQ to " + renderOrder);
                leftMat.renderQueue = renderOrder;
                rightMat.renderQueue = renderOrder;
            }

            // Both eyes can hold the same texture. Once the left eye's texture has been destroyed,
            // the right eye's check finds it gone and skips it.
            if (leftMat.mainTexture) DestroyImmediate(leftMat.mainTexture);
            if (rightMat.mainTexture) DestroyImmediate(rightMat.mainTexture);

            leftMat.mainTexture = sphereTex;
            rightMat.mainTexture = sphereTex;

            // The view's ShaderToUse takes priority over the master's UnlitBG, but only for stereo
            // spheres.
            if (viewToBuild != null && viewToBuild.ShaderToUse != null) {
                leftMat.shader = viewToBuild.ShaderToUse;
                rightMat.shader = viewToBuild.ShaderToUse;
            } else {
                leftMat.shader = sphereMaster.UnlitBG;
                rightMat.shader = sphereMaster.UnlitBG;
            }

        } else {
            Material tmpMat = sphereSphere.GetComponent<MeshRenderer>().sharedMaterial;
            tmpMat.mainTexture = sphereTex;

            // A mono sphere always uses the master's UnlitBG, whatever shader the view names.
            tmpMat.shader = sphereMaster.UnlitBG;

            if (renderOrder > 0) {
                Debug.Log("set rendeQ to " + renderOrder);
                tmpMat.renderQueue = renderOrder;
            }

        }

        if (BuildingEnded != null) {
            BuildingEnded.Invoke();
        } else {
            Debug.Log("NO BUILD END ACTION");
        }


        viewToBuild = null;
        building = false;
    }
}
