// The player's scenes, built in code: each object with only what its components look up.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Player
{
    /// <summary>
    /// Builds every scene from code: each builder creates GameObjects and components and wires
    /// their fields directly.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These are the scene names accepted on the command line and listed in Program's usage
        /// text.
        /// </summary>
        public static readonly string[] Names = { "menu", "vr", "web", "host", "viewer" };

        /// <summary>Registers the scenes, sets up the device for the first one and builds it.</summary>
        internal static bool Start(string scene)
        {
            // Unknown names are rejected before any engine state is touched.
            if (Array.IndexOf(Names, scene) < 0) return false;
            // Names layers 8 and 9; the vr camera's EditorVRfix mask, 1 << 9, selects layer "R".
            Engine.layers["L"] = 8;
            Engine.layers["R"] = 9;
            // Only menu and vr get build indices, 0 and 1; web, host and viewer are known only by
            // name.
            Engine.sceneNames[0] = "menu";
            Engine.sceneNames[1] = "vr";
            // Each name maps to its builder, and the chosen name is then passed to
            // Engine.LoadScene.
            Engine.sceneBuilders["menu"] = Menu;
            Engine.sceneBuilders["vr"] = Vr;
            Engine.sceneBuilders["web"] = Web;
            Engine.sceneBuilders["host"] = Host;
            Engine.sceneBuilders["viewer"] = Viewer;
            // menu and web start without a VR device. vr, host and viewer start with the cardboard
            // device loaded and VR enabled.
            if (scene != "menu" && scene != "web")
            {
                // The viewer build starts with the phone in its cardboard headset.
                UnityEngine.VR.VRSettings.LoadDeviceByName("cardboard");
                UnityEngine.VR.VRSettings.enabled = true;
            }
            // This is set before the scene is built, so its components find the flag already in
            // place.
            API.isViewer = scene == "viewer";
            Engine.LoadScene(scene);
            return true;
        }

        // ---------- helpers ----------
        static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            // The parent is set before the position, so x, y and z are relative to the parent;
            // with no parent they are world coordinates.
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static T Add<T>(GameObject go, Action<T> init = null) where T : Component
        {
            T c = go.AddComponent<T>();
            // init runs on the new component once AddComponent returns, and the component is
            // returned for further wiring.
            if (init != null) init(c);
            return c;
        }

        static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>A prefab: an asset that is never awake and never found.</summary>
        static GameObject Prefab(string name, Action<GameObject> build)
        {
            // The flag is on only while build runs, so only what build creates is made as a
            // prefab, never woken or found. The finally block clears it even if build throws, so
            // later objects are built as scene objects.
            Engine.buildingAsset = true;
            try
            {
                GameObject go = new GameObject(name);
                build(go);
                return go;
            }
            finally
            {
                Engine.buildingAsset = false;
            }
        }

        static MeshRenderer Mesh(GameObject go, params Material[] materials)
        {
            MeshRenderer r = go.AddComponent<MeshRenderer>();
            // With no materials passed, each call gives its renderer a new Standard material of
            // its own.
            r.sharedMaterials = materials.Length > 0 ? materials : new[] { new Material(new Shader("Standard")) };
            return r;
        }

        static BoxCollider Box(GameObject go, float x = 1, float y = 1, float z = 1)
        {
            return Add<BoxCollider>(go, b => b.size = new Vector3(x, y, z));
        }

        /// <summary>
        /// Makes a UI button: a sprite, a 100 by 100 by 1 box collider and a UIButton whose onClick
        /// gets the given actions appended in the order passed.
        /// </summary>
        static UIButton Button(GameObject go, params Action[] onClick)
        {
            Add<UISprite>(go);
            Box(go, 100, 100, 1);
            return Add<UIButton>(go, b => b.onClick.AddRange(onClick));
        }

        /// <summary>
        /// These shader instances are shared. Vr gives them to SphereBuilder and builds materials
        /// from them, and Host and Viewer call Vr again and reuse the same instances.
        /// </summary>
        static readonly Shader unlitBG = new Shader("Unlit/BG");
        static readonly Shader unlitTrans = new Shader("Unlit/TransMG_JPG");
        static readonly Shader unlitTransPng = new Shader("Unlit/TransBG_PNG");

        static string StreamingUrl(string path)
        {
            // Path.Combine and then Uri turn the streaming-assets file path into an absolute URI
            // string, a file URI for a local path.
            return new Uri(Path.Combine(Application.streamingAssetsPath, path)).AbsoluteUri;
        }

        // ---------- menu (build index 0) ----------
        static void Menu()
        {
            // Creates the API object and its inactive loading child; LORDATO receives that same
            // child through its loading field.
            GameObject api = Obj("API");
            Add<API>(api);
            GameObject loading = Inactive(Obj("loading", api));
            Add<UISprite>(loading);
            Add<LORDATO>(api, l => l.loading = loading);

            // The camera sits 10 units behind the origin and is tagged MainCamera.
            GameObject camera = Obj("Main Camera", null, 0, 0, -10);
            camera.tag = "MainCamera";
            Add<Camera>(camera);

            GameObject ui = Obj("2D_UI");
            Add<UIRoot>(ui);
            Add<AudioListener>(ui);
            Add<UILabel>(Obj("statusDisplay", ui, 0, 900));
            // The header tweens from y 1000 to 860 in 0.3 seconds; 860 is also the position it is
            // created at.
            Add<TweenPosition>(Obj("headerContent", ui, 0, 860), t => { t.from = new Vector3(0, 1000, 0); t.to = new Vector3(0, 860, 0); t.duration = 0.3f; });
            Add<UIGrid>(Obj("bubbleRoot", ui, -60, -900), g => g.enabled = false);
            UIAtlas atlas = Add<UIAtlas>(Obj("mainAtlas", ui));

            GameObject panels = Obj("panels", ui);
            GameObject popUp = Obj("panel_PopUp", panels);
            // The popup panel starts hidden with sortOrder 10. The menu panel gets 11, gallery 0,
            // about 1, releases 2 and backstage 3.
            panelConfiguration pop = Add<panelConfiguration>(popUp, p => { p.isPopUp = true; p.hidden = true; p.sortOrder = 10; });
            GameObject subMenu = Obj("panel_Menu", panels);
            Add<UISprite>(Obj("bg", subMenu), s => s.height = 400);
            Add<TweenPosition>(Obj("arrowDown", subMenu, 0, -200), t => { t.from = new Vector3(0, -200, 0); t.to = new Vector3(0, -220, 0); t.enabled = false; });
            GameObject offline = Obj("offline", subMenu, 0, -100);
            Button(offline);
            Add<UIToggle>(offline);
            panelConfiguration menu = Add<panelConfiguration>(subMenu, p => { p.fromTop = true; p.sortOrder = 11; });

            GameObject gallery = Obj("panel_Gallery", panels);
            Add<UIGrid>(Obj("grid", Obj("scrollview", gallery)));
            GameObject entry = Obj("entry", gallery, 0, 200);
            Add<UISprite>(entry);
            Box(entry, 300, 300, 1);
            Add<lordatoGuiEvents>(entry);
            // The gallery holds references to the popup and menu panels, so those must be built
            // first.
            Add<panelConfiguration>(gallery, p => { p.isGallery = true; p.galleryName = "main"; p.sortOrder = 0; p.popMenu = pop; p.subMenu = menu; });
            Add<panelConfiguration>(Obj("panel_About", panels), p => p.sortOrder = 1);
            GameObject releases = Obj("panel_Releases", panels);
            Obj("commentStart", Obj("scrollview", releases));
            Add<panelConfiguration>(releases, p => p.sortOrder = 2);
            // backstage starts hidden and is handed to MenuSystem as hiddenPanel.
            panelConfiguration backstage = Add<panelConfiguration>(Obj("panel_Backstage", panels), p => { p.sortOrder = 3; p.hidden = true; });
            foreach (string check in new[] { "checkCardboard", "checkSinglecam" })
            {
                // Inside the popup, checkCardboard sits at x -200 and checkSinglecam at x 200,
                // each with a 300 by 300 box.
                GameObject item = Obj(check, popUp, check == "checkCardboard" ? -200 : 200, 0);
                Add<UISprite>(item);
                Box(item, 300, 300, 1);
                Add<lordatoGuiEvents>(item);
            }

            // One inactive rotate hint is shared by MenuSystem and MyCardboard; its child label
            // pulses between scale 1 and 1.2 in ping-pong.
            GameObject rotateHint = Inactive(Obj("rotateHint", ui));
            Add<UISprite>(rotateHint);
            Add<TweenAlpha>(rotateHint, t => { t.from = 0; t.to = 1; });
            GameObject turntipp = Obj("turntipp", rotateHint);
            Add<UILabel>(turntipp);
            Add<TweenScale>(turntipp, t => { t.from = Vector3.one; t.to = Vector3.one * 1.2f; t.style = UITweener.Style.PingPong; });

            GameObject notice = Obj("FullscreenMessage", ui);
            Add<UISprite>(notice);
            Add<UIToggle>(Obj("dontShowAgain", notice, 0, -100));
            GameObject noGyro = Obj("noGyro", ui);
            Add<UILabel>(noGyro, l => l.text = "no gyroscope");

            // MenuSystem is wired after everything it references exists: the atlas, the hidden
            // backstage panel and the rotate hint.
            MenuSystem menuSystem = Add<MenuSystem>(ui, m =>
            {
                m.autoUpdateOnStart = true;
                m.mainatlas = atlas;
                m.hiddenPanel = backstage;
                m.rotateHint = rotateHint;
                m.colors = new[] { Color.white, Color.red, Color.green };
            });
            AudioClip click = new AudioClip("click", 0.2f);
            MyCardboard cardboard = Add<MyCardboard>(ui, c =>
            {
                c.rotateHint = rotateHint;
                c.FullscreenMessage = notice;
                c.noGyro = noGyro;
                c.click = click;
                // The viewer prefab is built as an asset holding only an AudioListener.
                c.cardboardPrefab = Prefab("cardboardViewer", v => Add<AudioListener>(v));
            });
            MyDeviceSettings deviceSettings = Add<MyDeviceSettings>(ui);
            GameObject ok = Obj("ok", notice, 0, -200);
            // The ok button first calls okFullscreenMessage and then hides the notice, since
            // actions run in the order given to Button.
            Button(ok, () => cardboard.okFullscreenMessage(), () => NGUITools.SetActive(notice, false));
            GameObject devices = Obj("devices", ui, 0, -600);
            // toggle is declared inside the loop body, so each closure keeps its own toggle.
            // cardboard sits at x -150 and singlecam at x 150.
            foreach (string device in new[] { "cardboard", "singlecam" })
            {
                UIToggle toggle = Add<UIToggle>(Obj(device, devices, device == "cardboard" ? -150 : 150, 0));
                toggle.onChange.Add(() => deviceSettings.ChangeDevice(toggle));
            }

            GameObject start = Obj("startButton", ui, 0, -400);
            start.tag = "startanimation";
            Add<TweenScale>(start, t => { t.from = Vector3.zero; t.to = Vector3.one; });
            // The start button scales in from zero and opens the viewer through MyCardboard.
            Button(start, () => cardboard.openViewer());

            GameObject agree = Obj("AgreeMessage", ui);
            AgreeMessage agreeMessage = Add<AgreeMessage>(agree);
            UIToggle agreeToggle = Add<UIToggle>(Obj("agreeCheckbox", agree));
            // The checkbox hands its value to AgreeMessage on every change.
            agreeToggle.onChange.Add(() => agreeMessage.SetCheckbox(agreeToggle.value));

            GameObject log = Obj("updateLog", ui, 0, 300);
            // The label is added inside init, so the UpdateLog and its label share one object; the
            // link points at updatelog.json in streaming assets.
            Add<UpdateLog>(log, u => { u.link = StreamingUrl("updatelog.json"); u.label = Add<UILabel>(log); });
            Box(log);

            GameObject link = Obj("studioLink", ui, 0, -800);
            Add<UISprite>(link);
            Box(link, 200, 80, 1);
            Add<wwwClick>(link, w => w.URL = "http://www.studio.example");

            GameObject sound = Obj("SoundManager");
            Add<AudioSource>(sound);
            // Two AudioSources sit on one object; only the second one loops, with a 10-second
            // clip.
            Add<AudioSource>(sound, s => { s.loop = true; s.clip = new AudioClip("loop", 10); });
            Add<SoundManager>(sound);

            GameObject autoTween = Obj("autoTween", ui, 0, 600);
            Add<TweenScale>(autoTween, t => { t.from = Vector3.zero; t.to = Vector3.one; });
            // Scales in from zero, with reverseOnClick on; the box added below makes the object
            // clickable.
            Add<AutoTweenNgui>(autoTween, a => a.reverseOnClick = true);
            Box(autoTween);

            // One head prefab is built per scene and given to the server prefab's NetworkManager
            // as its player prefab.
            GameObject headPrefab = HeadPrefab();
            GameObject serverPrefab = Prefab("SimNetworkManager", p =>
            {
                // Uses the same broadcast data as MyDiscovery in Host.
                Add<SimNetworkManager>(p, s => s.broadcastData = "VRVIEWER");
                Add<NetworkManager>(p, n => n.playerPrefab = headPrefab);
            });
            GameObject serverToggle = Obj("serverToggle", ui, 300, -800);
            // The toggle holds the pref key and the server prefab, and clicking it calls
            // PrefStringToggle.
            StartStopServerButton startStop = Add<StartStopServerButton>(serverToggle, s => { s.pref = "server"; s.prefab = serverPrefab; });
            Button(serverToggle, () => startStop.PrefStringToggle());

            // CheckDeepLink gets the same fullscreen notice that MyCardboard uses.
            Add<CheckDeepLink>(Obj("CheckDeepLink"), c => c.FSMessage = notice);
        }

        static GameObject HeadPrefab()
        {
            // Each call makes a new prefab, so menu and host, and viewer through host, each get
            // their own head asset.
            return Prefab("head", h =>
            {
                Mesh(h);
                Add<myNet>(h);
            });
        }

        // ---------- vr (build index 1) ----------
        static void Vr()
        {
            Add<API>(Obj("API"));

            GameObject local = Obj("localAPI");
            Add<localAPI>(local);
            Material sphereMaterial = new Material(unlitBG);
            // SphereBuilder gets the three shared shaders and three prefabs built as assets. The
            // sphere and vrSphere's left and right halves share one material instance, so a change
            // to it shows on all three; cubeFace has a material of its own.
            Add<SphereBuilder>(local, s =>
            {
                s.isMaster = true;
                s.UnlitBG = unlitBG;
                s.UnlitTransMG_JPG = unlitTrans;
                s.UnlitTransBG_PNG = unlitTransPng;
                s.cubePrefabLow = Prefab("cubeFace", f => Mesh(f, new Material(unlitBG)));
                s.spherePrefab = Prefab("sphere", p => Mesh(p, sphereMaterial));
                s.vrSpherePrefab = Prefab("vrSphere", p =>
                {
                    Mesh(Obj("left", p), sphereMaterial);
                    Mesh(Obj("right", p), sphereMaterial);
                    // bird is a plain child object. The perch's RandomObjectActivator is handed it
                    // to activate.
                    GameObject bird = Obj("bird", p, 2, 1, 4);
                    GameObject perch = Obj("perch", p, 2, 0, 4);
                    Mesh(perch);
                    Add<RandomObjectActivator>(perch, r => r.ObjectToActivate = bird);
                });
            });

            // Four views get ids 1 to 4, and only the sphere view is master. Both cube views load
            // from the same streaming "cube" folder, whose path ends in "/".
            GameObject sphere = Obj("view_sphere");
            GameObject stereo = Obj("view_stereo");
            GameObject cube = Obj("view_cube");
            GameObject openCube = Obj("view_openCube");
            vrView sphereView = Add<vrView>(sphere, v => { v.id = 1; v.isMaster = true; v.path = "sphere.jpg"; v.stereo = false; v.convergence = 1; });
            vrView stereoView = Add<vrView>(stereo, v => { v.id = 2; v.path = "stereo.jpg"; v.stereo = true; v.convergence = 1; });
            vrView cubeView = Add<vrView>(cube, v => { v.id = 3; v.cube = true; v.path = StreamingUrl("cube") + "/"; v.convergence = 1; v.useLighting = true; v.key = "view_cube"; });
            vrView openCubeView = Add<vrView>(openCube, v => { v.id = 4; v.cube = true; v.path = StreamingUrl("cube") + "/"; v.convergence = 1; });
            // Gaze buttons on the sphere lead to the other three views, and each of those has a
            // goSphere button leading back. Three objects share the name goSphere, so
            // Commands.Find returns the first match, and a path through the parent view tells them
            // apart.
            GameObject goStereo = GazeButton("goStereo", sphere, stereoView, -3.5f, 0, 3.5f);
            goStereo.GetComponent<vrGoTo>().addPingPongScale = true;
            goStereo.GetComponent<vrGoTo>().duration = 1;
            GameObject goCube = GazeButton("goCube", sphere, cubeView, 3.5f, 0, 3.5f);
            // The hint sits one unit above the cube button and is handed to its vrGoTo as
            // lockedHint.
            GameObject hint = Obj("lockedHint", goCube, 0, 1, 0);
            Add<UISprite>(hint);
            goCube.GetComponent<vrGoTo>().lockedHint = hint;
            GazeButton("goOpenCube", sphere, openCubeView, 3.5f, 0, -3.5f);
            Add<FadeOutMember>(Obj("fadeOut", sphere));
            GazeButton("goSphere", stereo, sphereView, 0, 0, -5);
            GazeButton("goSphere", cube, sphereView, 0, 0, -5);
            GazeButton("goSphere", openCube, sphereView, 0, 0, 5);

            GameObject controller = Obj("VRButtonController");
            Add<VRButtonController>(controller);
            Add<VRButtonNguiBehavior>(controller);

            GameObject uiRoot = Obj("UI Root (3D)");
            Add<MyViewer>(uiRoot);
            GameObject vrui = Obj("vrUI", uiRoot);
            GameObject center = Obj("vrUIcenter", vrui, 0, 0, 3);
            Add<TweenPosition>(center, t => t.enabled = false);
            Add<TweenScale>(center, t => t.enabled = false);
            GameObject content = Obj("content", center);
            // content scales in over 0.3 s. The UIPlayTween on center drives it and disables
            // content after the reverse play.
            Add<TweenScale>(content, t => { t.from = Vector3.zero; t.to = Vector3.one; t.duration = 0.3f; });
            GameObject pin = Obj("pin", content, 1.5f, 0, 0);
            Add<UISprite>(pin);
            // A 0.5 by 0.5 by 0.1 box gives the pin something for gaze to hit.
            Box(pin, 0.5f, 0.5f, 0.1f);
            Add<VRButton>(pin);
            Add<UIPlayTween>(center, p => { p.tweenTarget = content; p.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse; });
            Add<vrUI>(vrui, v => { v.vrUIcontent = new[] { content }; v.localFreeze = false; });

            GameObject crossHair = Obj("CrossHair");
            GameObject circle = Obj("circle", crossHair);
            Add<UnityEngine.UI.Image>(circle);
            Add<TweenScale>(circle, t => { t.from = Vector3.one * 0.5f; t.to = Vector3.one; t.duration = 0.2f; });
            UnityEngine.UI.Image timer = Add<UnityEngine.UI.Image>(Obj("timer", crossHair));
            GameObject lookAt = Obj("lookAt", crossHair);
            Obj("dot", lookAt);
            GameObject approx = Obj("approx", crossHair);
            // The look-at component is added to lookAt and assigned in the same step.
            Add<CrossHair>(crossHair, c => { c.timer = timer; c.lookAt = Add<MyLookAtTarget>(lookAt); c.approx = approx; c.circleColors = new[] { Color.white }; });

            GameObject fadeCube = Obj("fadeCube");
            // Builds an opaque black material on the TransMG_JPG shader for the cube that
            // BlackFade receives.
            Mesh(fadeCube, new Material(unlitTrans) { color = new Color(0, 0, 0, 1) });
            Add<BlackFade>(Obj("BlackFade"), b => b.cube = fadeCube);

            // The progress canvas sits 4 units in front of the origin.
            GameObject progress = Obj("vrProgress", null, 0, 0, 4);
            Add<Canvas>(progress);
            Add<UnityEngine.UI.Text>(Obj("text", progress));
            Add<TweenScale>(Obj("bar", progress), t => { t.from = Vector3.zero; t.to = Vector3.one; });
            Add<vrProgress>(progress);
            GameObject single = Obj("SingleProgress");
            Add<UISprite>(single);
            Add<TweenAlpha>(single, t => { t.from = 0; t.to = 1; });
            Add<UILabel>(Obj("label", single));
            Add<SingleProgress>(single);

            // Outside VR the Controller shows this 2D menu, away from the panorama; its button goes back into the headset.
            GameObject menu = Inactive(Obj("menu", null, 0, -1000, 0));
            Controller vrController = Add<Controller>(Obj("Controller"), c => { c.menu = menu; c.vr = true; });
            Button(Obj("cardboard", menu), () => vrController.LoadCardboard());
            Add<Light>(Obj("light"));
            Add<LensFlare>(Obj("flare", null, 0, 50, 50));
            Add<ReflectionProbe>(Obj("probe"));

            // Two random sound players: randomFac 2 for the 1.5 s bird clip and 3 for the 0.3 s
            // cricket clip.
            GameObject ambience = Obj("ambience");
            Add<AudioSource>(ambience, a => a.clip = new AudioClip("birds", 1.5f));
            Add<RandomSoundPlayer>(ambience, r => r.randomFac = 2);
            GameObject cricket = Obj("cricket");
            Add<AudioSource>(cricket, a => a.clip = new AudioClip("cricket", 0.3f));
            Add<RandomSoundPlayer>(cricket, r => r.randomFac = 3);

            GameObject decor = Obj("decor");
            GameObject leaves = Obj("leaves", decor, 0, 0, 8);
            Mesh(leaves);
            Add<DisableWhenNotVisible>(leaves);
            Add<testAll>(leaves);
            GameObject dome = Obj("dome", decor, 0, 20, 0);
            Mesh(dome, new Material(unlitBG), new Material(unlitBG));
            // The dome has two materials, so an element exists at index 1. It gets queue 3100,
            // while renderQueue is set to 3000.
            Add<SetRenderQ>(dome, q => { q.renderQueue = 3000; q.index_1_override = 3100; });
            Add<ResetToZero>(Obj("resetMe", decor, 3, 3, 3), r => r.resetRotationToZero = true);
            GameObject vrOnly = Obj("vrOnly", decor, 0, 5, 0);
            Mesh(vrOnly);
            Box(vrOnly);
            Add<VRButton>(vrOnly);
            // vrOnly is set for VR mode and is clickable; monoOnly is set for mono mode with
            // DeactivateGameobject on.
            Add<vrModeSwitch>(vrOnly, v => v.vrActive = true);
            GameObject monoOnly = Obj("monoOnly", decor, 0, -5, 0);
            Mesh(monoOnly);
            Add<vrModeSwitch>(monoOnly, v => { v.vrActive = false; v.DeactivateGameobject = true; });

            // Builds cameraRoot, then Head, then Main Camera. MouseLook sits on the head, and the
            // touch, pinch and suppression components sit on the camera.
            GameObject root = Obj("cameraRoot");
            GameObject head = Obj("Head", root);
            Add<MouseLook>(head);
            GameObject camera = Obj("Main Camera", head);
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            Add<AudioListener>(camera);
            Add<TouchLook>(camera);
            Add<PinchZoom>(camera);
            Add<SupressHeadMovement>(camera);
            // 1 << 9 is 512, the bit of layer 9, which Start registers as "R".
            Add<EditorVRfix>(camera, e => e.mask = new LayerMask { value = 1 << 9 });
            // ScreenCapture captures at 640 by 360 with an empty list of objects to hide.
            Add<ScreenCapture>(camera, s => { s.width = 640; s.height = 360; s.ObjectsToHide = new GameObject[0]; });
            Add<LRCamToggle>(camera);
            GameObject debugLabel = Obj("debugLabel", uiRoot);
            // The label is added in init, and trans follows the main camera.
            Add<DebugLabelTool>(debugLabel, d => { d.label = Add<UILabel>(debugLabel); d.trans = camera.transform; });
        }

        static GameObject GazeButton(string name, GameObject view, vrView target, float x, float y, float z)
        {
            // The button is placed relative to its view, so it moves and activates with that
            // view's object.
            GameObject go = Obj(name, view, x, y, z);
            Add<UISprite>(go);
            Box(go, 1, 1, 0.1f);
            GameObject hover = Obj("hover", go);
            // The hover child scales to 1.2 in 0.2 s. Its tween starts disabled, and VRButton gets
            // the child as hoverObject.
            Add<TweenScale>(hover, t => { t.from = Vector3.one; t.to = Vector3.one * 1.2f; t.duration = 0.2f; t.enabled = false; });
            Add<VRButton>(go, b => b.hoverObject = hover);
            Add<vrGoTo>(go, g => g.connectedVRview = target);
            return go;
        }

        // ---------- web ----------
        static void Web()
        {
            // Builds a camera, a mesh 5 units ahead, a fading loading sprite with a progress
            // label, and getTexture.
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            Mesh(Obj("left", null, 0, 0, 5));
            GameObject loading = Obj("loading");
            Add<UISprite>(loading);
            Add<TweenAlpha>(loading, t => { t.from = 0; t.to = 1; });
            Add<UILabel>(Obj("progress", loading));
            Add<getTexture>(Obj("getTexture"));
        }

        // ---------- host and viewer: the vr scene on the LAN ----------
        static void Host()
        {
            // The host is the full vr scene plus networking; a fresh head prefab becomes the
            // NetworkManager's player prefab.
            Vr();
            GameObject headPrefab = HeadPrefab();
            Add<NetworkManager>(Obj("NetworkManager"), n => n.playerPrefab = headPrefab);
            GameObject network = Obj("network");
            // MyDiscovery and MyNetControl share the network object, which Viewer looks up by
            // name.
            Add<MyDiscovery>(network, d => d.broadcastData = "VRVIEWER");
            Add<MyNetControl>(network);
        }

        static void Viewer()
        {
            Host();
            // The network object was created and left active by Host just above, so it exists when
            // looked up here.
            MyNetControl control = GameObject.Find("network").GetComponent<MyNetControl>();
            // The server list is 2D UI, drawn by its own camera away from the panorama.
            GameObject menu = Obj("networkMenue", Obj("UI Root (2D)", null, 0, -1000, 0));
            Add<TweenScale>(menu, t => { t.from = Vector3.zero; t.to = Vector3.one; t.enabled = false; });
            GameObject master = Obj("master", menu, 0, 1, 0);
            // The master button passes the object of the last hit. Commands.Send records that hit
            // before sending, so clickServer receives the touched master object.
            Button(master, () => control.clickServer(UICamera.lastHit.collider.gameObject));
            Add<UILabel>(Obj("label", master));
            // Refresh restarts the broadcast through MyNetControl.
            Button(Obj("refresh", menu, 0, -1, 0), () => control.StartUpBroadcast());
            // Creates an empty grid root for the server list.
            Add<UIGrid>(Obj("vrServerListRoot", menu));
        }
    }
}
