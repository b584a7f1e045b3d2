// Engine stand-in: the runtime behind the objects — messages by name, frames, coroutines, destruction, copies, scenes.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class CoroutineRun
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Coroutine handle;
        internal object wait;
        internal int readyFrame;
        internal float resumeAt;
    }

    /// <summary>The engine's side of the host: the player drives it through these members.</summary>
    internal static class Engine
    {
        internal const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<CoroutineRun> coroutines = new List<CoroutineRun>();
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 } };
        internal static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        internal static readonly List<Action> frameHooks = new List<Action>();
        internal static readonly Dictionary<Renderer, bool> visibility = new Dictionary<Renderer, bool>();
        internal static bool buildingAsset;
        internal static int deferAwake;
        internal static int frame;
        internal static bool quitRequested;
        internal static int realtimeUsers;

        internal static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static string activeScene = "";
        internal static int? pendingScene;

        // ---------- messages ----------
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            MethodInfo[] found;
            if (methodCache.TryGetValue((type, name), out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) list.Add(m);
                if (list.Count > 0) break;
            }
            found = list.ToArray();
            methodCache[(type, name)] = found;
            return found;
        }

        static MethodInfo Pick(MethodInfo[] methods, object arg, bool hasArg)
        {
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && hasArg && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) return m;
                if (ps.Length == 1 && !hasArg && ps[0].HasDefaultValue) return m;
            }
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        /// <summary>Calls a message on one behaviour; true when it has one. Exceptions are logged.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = Pick(Methods(mb.GetType(), name), arg, hasArg);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { hasArg ? arg : ps[0].DefaultValue };
            object result = Invoke(mb, m, args);
            if (result is IEnumerator routine && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, routine);
            return true;
        }

        internal static object Invoke(object target, MethodBase m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine("[error] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool hasArg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= Call(mb, name, arg, hasArg);
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Broadcast(string name, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, name, arg, hasArg);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        // ---------- lifecycle ----------
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (deferAwake == 0 && go.activeInHierarchy) Wake(c);
            return c;
        }

        static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                Call(mb, "Awake");
                if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
            }
        }

        static void Subtree(GameObject go, List<GameObject> list, bool onlyActive)
        {
            if (onlyActive && !go.activeSelf) return;
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) Subtree(child.gameObject, list, onlyActive);
        }

        /// <summary>Awake (or OnEnable) for everything under go that is now active.</summary>
        internal static void Activated(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            Subtree(go, list, true);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                {
                    if (g.destroyed || !g.activeInHierarchy) break;
                    if (!c.awoken) Wake(c);
                    else if (c is MonoBehaviour mb && mb.enabled) Call(mb, "OnEnable");
                }
        }

        /// <summary>OnDisable for everything under go that is about to go inactive; their coroutines end.</summary>
        internal static void Deactivating(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            Subtree(go, list, true);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && mb.enabled) Call(mb, "OnDisable");
            coroutines.RemoveAll(r => list.Contains(r.owner.gameObject));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> list = new List<GameObject>();
                Subtree(go, list, false);
                if (go.activeInHierarchy) Deactivating(go);
                foreach (GameObject g in list)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                go.transform.DetachSilently();
                coroutines.RemoveAll(r => list.Contains(r.owner.owner));
                objects.RemoveAll(g => list.Contains(g));
                foreach (GameObject g in list)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is skipped silently; Unity logs an error and keeps it.
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.owner.components.Remove(c);
                coroutines.RemoveAll(r => ReferenceEquals(r.owner, c));
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            CoroutineRun run = new CoroutineRun { owner = owner, routine = routine, handle = new Coroutine() };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                run.handle.done = true;
                return run.handle;
            }
            coroutines.Add(run);
            Advance(run);
            return run.handle;
        }

        static void Advance(CoroutineRun run)
        {
            bool more;
            try
            {
                more = run.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                run.handle.done = true;
                coroutines.Remove(run);
                return;
            }
            run.wait = run.routine.Current;
            run.readyFrame = frame + 1;
            if (run.wait is WaitForSeconds w) run.resumeAt = Time.time + w.seconds;
        }

        static bool Ready(CoroutineRun run, bool endOfFrame)
        {
            if (run.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (run.wait is WaitForSeconds) return frame >= run.readyFrame && Time.time >= run.resumeAt - 1e-4f;
            if (run.wait is Coroutine c) return c.done;
            return frame >= run.readyFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (CoroutineRun run in coroutines.ToArray())
                if (coroutines.Contains(run) && !run.owner.destroyed && Ready(run, endOfFrame)) Advance(run);
        }

        // ---------- frames ----------
        internal static void Step()
        {
            frame++;
            // Game time moves a fixed FrameTime per frame, not the measured time between frames as
            // in Unity.
            Time.now += FrameTime;
            Action work;
            while (mainThread.TryDequeue(out work))
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            foreach (Action hook in frameHooks.ToArray()) hook();
            VR.VRSettings.Track();
            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour mb in all)
                if (Live(mb) && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            // Step itself sends only Start and Update; Unity also sends FixedUpdate and LateUpdate
            // each frame.
            foreach (MonoBehaviour mb in all)
                if (Live(mb) && mb.started) Call(mb, "Update");
            VR.VRSettings.Track();
            RunCoroutines(false);
            UpdateVisibility();
            RunCoroutines(true);
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            if (pendingScene.HasValue)
            {
                int index = pendingScene.Value;
                pendingScene = null;
                LoadScene(sceneNames[index]);
            }
            Input.EndFrame();
            // While a network link is open the frames keep pace with the clock, so that two players can talk.
            if (realtimeUsers > 0)
            {
                long wait = (long)(FrameTime * 1000) - clock.ElapsedMilliseconds;
                if (wait > 0) System.Threading.Thread.Sleep((int)wait);
            }
            clock.Restart();
        }

        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void UpdateVisibility()
        {
            Camera cam = Camera.main;
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Renderer r) || r.destroyed) continue;
                    bool active = go.activeInHierarchy;
                    // Visible here means that Camera.main sees the object's pivot point; Unity
                    // raises OnBecameVisible when any camera, the scene view included, sees the
                    // renderer's bounds.
                    bool now = active && r.enabled && cam != null && cam.Sees(go.transform.position);
                    bool before;
                    visibility.TryGetValue(r, out before);
                    visibility[r] = now;
                    if (now != before && active) SendQuiet(go, now ? "OnBecameVisible" : "OnBecameInvisible");
                }
        }

        static void SendQuiet(GameObject go, string name)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, name);
        }

        // ---------- scenes ----------
        internal static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            activeScene = name;
            Build(sceneBuilders[name]);
            SceneManagement.SceneManager.RaiseLoaded(new SceneManagement.Scene(name));
        }

        /// <summary>Runs a builder with Awake held back, then wakes what it made, as a loaded scene wakes.</summary>
        internal static void Build(Action builder)
        {
            HashSet<GameObject> existing = new HashSet<GameObject>(objects);
            deferAwake++;
            try
            {
                builder();
            }
            finally
            {
                deferAwake--;
            }
            if (deferAwake > 0) return;
            foreach (GameObject go in objects.ToArray())
            {
                if (existing.Contains(go) || go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (go.destroyed || !go.activeInHierarchy) break;
                    Wake(c);
                }
            }
        }

        internal static bool MatchesPath(GameObject go, string path)
        {
            string[] parts = path.TrimStart('/').Split('/');
            Transform t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i]) return false;
                t = t.parent;
            }
            return !path.StartsWith("/") || t == null;
        }

        // ---------- copies ----------
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            bool wasAsset = buildingAsset;
            buildingAsset = false;
            Build(() =>
            {
                copy = CopyTree(original, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                copy.name = original.name + "(Clone)";
            });
            buildingAsset = wasAsset;
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name);
            map[original] = go;
            go.layer = original.layer;
            go.tag = original.tag;
            go.activeFlag = original.activeFlag;
            if (parent != null) go.transform.AttachLocal(parent);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            map[original.transform] = go.transform;
            foreach (Component c in original.components)
                if (!(c is Transform)) map[c] = AddComponent(go, c.GetType());
            foreach (Transform child in original.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied, private or not, except delegates and
                    // readonly ones; Unity's Instantiate copies only serialized fields, so
                    // unserialized fields of a clone keep their initial values there.
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as a dictionary or a plain class instance, is shared by
            // original and copy, where Unity's Instantiate gives the clone its own copy of a
            // serialized class value.
            return value;
        }
    }
}
