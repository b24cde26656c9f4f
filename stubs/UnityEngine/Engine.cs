// Stand-in for the Unity engine's player loop: the host (example/ or a test) registers scenes,
// loads one and calls Engine.Frame() once a frame. Each frame is one fixed step of 1/60 s, so runs
// repeat exactly. Not a Unity API: the host's side of the engine, named plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<ScheduledCall> invokes = new List<ScheduledCall>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly List<Component> pendingAwake = new List<Component>();
        private static int loading;
        private static float fixedAccumulator;

        /// <summary>True while the host builds prefabs or other assets: such objects live outside the scene.</summary>
        public static bool BuildingAsset;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        /// <summary>Drawn by the host after each frame: the IMGUI labels and buttons of the last OnGUI pass.</summary>
        public static readonly List<string> GuiLines = new List<string>();

        internal class ScheduledCall { public MonoBehaviour target; public string method; public float time; }

        /// <summary>Builds an asset (a prefab) that no frame reaches until it is instantiated.</summary>
        public static T Asset<T>(Func<T> build)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try { return build(); }
            finally { BuildingAsset = was; }
        }

        /// <summary>Ends the run as quitting the player does: every object gets OnDisable and OnDestroy.</summary>
        public static void Shutdown()
        {
            // Quitting here sends only OnDisable and OnDestroy. Unity sends OnApplicationQuit to
            // behaviours before these, which this stub never does.
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
        }

        /// <summary>Ends the run and forgets every object, scene and static engine state, as a fresh start of the player.</summary>
        public static void Reset()
        {
            Shutdown();
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pendingAwake.Clear();
            loading = 0; fixedAccumulator = 0; QuitRequested = false; GuiLines.Clear();
            Time.Reset();
            Input.Reset();
            AudioListener.volume = 1f;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            SceneManagement.SceneManager.Reset();
        }

        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static void Register(GameObject go)
        {
            if (!go.asset) objects.Add(go);
        }

        // ---- lifecycle ----

        internal static void BeginLoading() { loading++; }

        internal static void EndLoading()
        {
            if (--loading > 0) return;
            List<Component> woken = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (Component c in woken) Wake(c);
        }

        internal static void Added(Component c)
        {
            if (c.owner.asset || !c.owner.activeInHierarchy) return;
            if (loading > 0) pendingAwake.Add(c);
            else Wake(c);
        }

        private static void Wake(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.destroyed || !c.owner.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null, false);
            }
            if (b.enabledFlag && !b.enableSent && c.owner.activeInHierarchy)
            {
                b.enableSent = true;
                Call(b, "OnEnable", null, false);
            }
        }

        private static void Sleep(Behaviour b)
        {
            if (!b.enableSent) return;
            b.enableSent = false;
            Call(b, "OnDisable", null, false);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.asset) return;
            List<Component> all = go.GetComponentsInChildren(typeof(Component), true).ToList();
            foreach (Component c in all)
            {
                if (active && c.owner.activeInHierarchy)
                {
                    if (loading > 0) pendingAwake.Add(c);
                    else Wake(c);
                }
                else if (!active && c is Behaviour b) Sleep(b);
            }
            if (!active) coroutines.RemoveAll(r => r.owner.owner == go || r.owner.transform.IsChildOf(go.transform));
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner.asset || !b.owner.activeInHierarchy) return;
            if (b.enabledFlag) { if (loading > 0) pendingAwake.Add(b); else Wake(b); }
            else Sleep(b);
        }

        // ---- messages ----

        internal static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a message method (private too) with 0 or 1 argument; true when one was found.</summary>
        internal static bool Call(Component target, string name, object arg, bool either)
        {
            MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1);
            if (m == null && either) m = Find(target.GetType(), name, arg == null ? 1 : 0);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                object result = m.Invoke(target, args);
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Awake and Update included. Unity does so only for Start and some event messages.
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        /// <summary>Sends a message to every live, enabled and started behaviour of the scene, as the player loop does.</summary>
        public static void Broadcast(string name)
        {
            foreach (Behaviour b in Behaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, name, null, false);
        }

        private static List<Behaviour> Unstarted()
        {
            return Behaviours().Where(b => !b.started && b.awoken).ToList();
        }

        private static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour b && b.enabledFlag && !b.destroyed) list.Add(b);
            return list;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (!owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        private static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
            else if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested);
            c.waitFor = y;
        }

        private static bool Ready(Coroutine c)
        {
            object y = c.waitFor;
            if (y is WaitForSeconds) return Time.time >= c.until;
            if (y is AsyncOperation op) return op.isDone;
            if (y is Coroutine other) return other.done;
            // Any other yielded value, null included, resumes at the next coroutine pass after
            // Update. Unity resumes WaitForFixedUpdate after the fixed step and WaitForEndOfFrame
            // after the frame is drawn, and this stub does not tell them apart.
            return true;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !Object.Alive(c.owner) || !c.owner.owner.activeInHierarchy) continue;
                if (Ready(c)) Step(c);
            }
        }

        internal static void Schedule(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new ScheduledCall { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target)
        {
            invokes.RemoveAll(i => i.target == (object)target);
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(i => i.target == (object)target && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (ScheduledCall call in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
            {
                if (!invokes.Remove(call) || !Object.Alive(call.target)) continue;
                if (Find(call.target.GetType(), call.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
                else
                    Call(call.target, call.method, null, false);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float time)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) DestroyNow(comp.owner);
                else { DestroyComponent(comp); comp.owner.components.Remove(comp); }
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.awoken && !c.owner.asset)
            {
                Sleep(b);
                Call(b, "OnDestroy", null, false);
            }
            c.destroyed = true;
            coroutines.RemoveAll(r => r.owner == (object)c);
            invokes.RemoveAll(i => i.target == (object)c);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.owner;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            BeginLoading();
            foreach (Component c in root.GetComponentsInChildren(typeof(Component), true)) Added(c);
            EndLoading();
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(true) { name = source.name, tag = source.tag, activeFlag = source.activeFlag };
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy = CopyComponent(c);
                copy.owner = go;
                if (copy is Behaviour b) { b.awoken = b.started = b.enableSent = false; }
                go.components.Add(copy);
                map[c] = copy;
            }
            typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.transform, new List<Transform>());
            go.transform.parentTransform = null;
            Register(go);
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        // Engine components copy whole; a script gets a fresh instance (its field initializers run)
        // with its serialized fields copied, as the engine's Instantiate does.
        private static Component CopyComponent(Component c)
        {
            Assembly engine = typeof(Engine).Assembly;
            if (c.GetType().Assembly == engine) return (Component)c.ShallowCopy();
            // Serialized fields are copied by reference. A plain serializable class, or the
            // elements of an array or List that Remap later copies, stay shared with the original,
            // where Unity's Instantiate copies them through serialization. A public field of a
            // type Unity does not serialize, such as a Dictionary, is also copied here, while
            // Unity leaves it at its initializer value.
            Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == engine || (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
                        f.SetValue(copy, f.GetValue(c));
            return copy;
        }

        private static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.DeclaringType.Assembly == typeof(Engine).Assembly) continue;
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array arr)
                    {
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
                        f.SetValue(c, copy);
                    }
                }
        }

        // ---- scenes ----

        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(go);
            destroyQueue.RemoveAll(d => !Object.Alive(d.Key));
        }

        internal static void BuildScene(Action build)
        {
            BeginLoading();
            try { build(); }
            finally { EndLoading(); }
        }

        // ---- the frame ----

        /// <summary>Runs one frame: Start, one fixed step with physics, Update, Invoke, coroutines,
        /// LateUpdate, OnGUI, destruction and a pending scene load.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            // Objects made during a Start pass get theirs before any update, as in the engine.
            for (List<Behaviour> starting = Unstarted(); starting.Count > 0; starting = Unstarted())
                foreach (Behaviour b in starting)
                    if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                    {
                        b.started = true;
                        Call(b, "Start", null, false);
                    }

            fixedAccumulator += Time.deltaTime;
            // The catch-up loop has no cap. Unity limits the fixed steps of one frame through
            // Time.maximumDeltaTime, which this stub never reads.
            while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.fixedDeltaTime);
            }

            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");

            GUI.RunPasses();

            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            SceneManagement.SceneManager.EndOfFrame();
            Input.EndFrame();
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

}
