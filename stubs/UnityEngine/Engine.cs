// Stand-in for Unity's engine (UnityEngine): the frame loop and host (Engine), MonoBehaviour lifecycle, coroutines, Invoke, messages, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // stand-in only: the host's side of Unity (frame loop, scenes, prefabs).
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static int building;
        static bool inFrame;
        static string pendingLoad;

        public static string LoadedScene { get; private set; } // stand-in only
        public static int FrameCount { get; private set; } // stand-in only

        // stand-in only: destroys everything and forgets scenes, time, input, GUI record; reloads PlayerPrefs.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) if (g.transform.parentT == null) DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            deferred.Clear();
            routines.Clear();
            invocations.Clear();
            doomed.Clear();
            nextFrame.Clear();
            scenes.Clear();
            building = 0;
            inFrame = false;
            pendingLoad = null;
            LoadedScene = null;
            FrameCount = 0;
            Time.ResetClock();
            Input.Clear();
            GUI.ResetAll();
            Application.ResetState();
            Debug.Messages.Clear();
            SystemInfo.SetDeviceUniqueIdentifier(null);
            Screen.lockCursor = false;
            AudioListener.volume = 1f;
            PlayerPrefs.Reload();
            Physics.Reset();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; } // stand-in only
        public static void LoadScene(string name) { Load(name); } // stand-in only
        internal static bool HasScene(string name) { return name != null && scenes.ContainsKey(name); }

        // stand-in only: a prefab root; it and its children are assets (no lifecycle, not found).
        public static GameObject NewAsset(string name)
        {
            var g = new GameObject(name);
            g.assetFlag = true;
            return g;
        }

        public static void NextFrame(Action action) { nextFrame.Add(action); } // stand-in only
        public static void Run(int frames, float deltaTime = 0.02f) { for (int i = 0; i < frames; i++) Step(deltaTime); } // stand-in only

        // stand-in only: one frame.
        public static void Step(float deltaTime = 0.02f)
        {
            if (inFrame) throw new InvalidOperationException("Engine.Step called inside a frame");
            inFrame = true;
            try
            {
                FrameCount++;
                Time.Advance(deltaTime);
                GUI.ResetRecord();
                Input.BeginFrame();
                Action[] actions = nextFrame.ToArray();
                nextFrame.Clear();
                foreach (Action a in actions) Guard(a);
                foreach (MonoBehaviour b in Running()) EnsureStarted(b);
                // FixedUpdate runs exactly once per Step whatever deltaTime is, while Unity calls
                // it zero or more times per frame so that it keeps pace with the fixed timestep.
                foreach (MonoBehaviour b in Running()) if (b.started) Call(b, "FixedUpdate");
                Physics.Step();
                foreach (MonoBehaviour b in Running()) { EnsureStarted(b); if (b.enableCalled) Call(b, "Update"); }
                RunInvokes();
                ResumeRoutines(Coroutine.Wait.Frame);
                foreach (MonoBehaviour b in Running()) if (b.started) Call(b, "LateUpdate");
                // OnGUI is called once per Step here, while Unity calls it once for each GUI
                // event, so usually several times per frame (at least a layout and a repaint
                // pass).
                foreach (MonoBehaviour b in Running()) if (b.started) Call(b, "OnGUI");
                ResumeRoutines(Coroutine.Wait.EndOfFrame);
                foreach (var d in doomed.ToList())
                    if (d.Value <= Time.timeD + 1e-6) { doomed.Remove(d); DestroyNow(d.Key); }
                if (pendingLoad != null)
                {
                    string name = pendingLoad;
                    pendingLoad = null;
                    Load(name);
                }
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
            }
        }

        // ---- object registry and lifecycle ----
        internal static void Register(GameObject g) { objects.Add(g); }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => !g.destroyed && g.activeInHierarchy && !g.IsAsset).ToList();
        }
        static IEnumerable<MonoBehaviour> Running()
        {
            return behaviours.Where(b => b.enableCalled).ToList().Where(b => b.enableCalled && !b.destroyed);
        }

        internal static Component CreateComponent(GameObject g, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = g;
            g.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (building > 0) deferred.Add(mb);
            else if (c.owner.activeInHierarchy && !c.owner.IsAsset) AwakeAndEnable(mb);
        }

        // A tree made by Instantiate: Awake/OnEnable now, or after the scene builder.
        internal static void TreeCreated(GameObject root)
        {
            if (building > 0) deferred.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
            else if (root.activeInHierarchy && !root.IsAsset) Activate(root);
        }

        internal static void ActiveChanged(GameObject g)
        {
            if (g.activeInHierarchy) Activate(g); else Deactivate(g);
        }

        static void Activate(GameObject g)
        {
            if (building > 0 || g.IsAsset) return;
            foreach (Component c in g.components.ToList())
                if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) AwakeAndEnable(mb);
            foreach (Transform t in g.transform.children.ToList())
                if (t.owner.activeInHierarchy) Activate(t.owner);
        }

        static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToList())
                if (c is MonoBehaviour mb) Disable(mb, true);
            foreach (Transform t in g.transform.children.ToList())
                if (t.owner.activeSelf) Deactivate(t.owner);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.owner.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb, bool stopRoutines)
        {
            if (stopRoutines) StopRoutines(mb, null);
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.destroyed) return;
            if (mb.enabled) AwakeAndEnable(mb); else Disable(mb, false);
        }

        static void EnsureStarted(MonoBehaviour b)
        {
            if (b.started || !b.enableCalled || b.destroyed) return;
            b.started = true;
            Call(b, "Start");
        }

        static void FlushDeferred()
        {
            MonoBehaviour[] list = deferred.ToArray();
            deferred.Clear();
            foreach (MonoBehaviour mb in list)
                if (!mb.destroyed && mb.owner.activeInHierarchy && !mb.owner.IsAsset) AwakeAndEnable(mb);
            foreach (GameObject g in objects.ToList())
                if (g.transform.parentT == null && !g.destroyed && g.activeInHierarchy && !g.IsAsset) Activate(g);
        }

        // ---- destroy ----
        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            // Called outside Step with no delay, this destroys the object at once, while Unity
            // always postpones the actual destruction until after the current Update loop.
            if (!inFrame && t <= 0f) DestroyNow(obj);
            else doomed.Add(new KeyValuePair<Object, double>(obj, Time.timeD + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                List<GameObject> tree = g.transform.SelfAndDescendants().ToList();
                g.transform.AttachTo(null);
                foreach (GameObject x in tree)
                    foreach (MonoBehaviour mb in x.components.OfType<MonoBehaviour>().ToList()) Disable(mb, true);
                foreach (GameObject x in tree)
                    foreach (MonoBehaviour mb in x.components.OfType<MonoBehaviour>().ToList())
                        if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components) Forget(c);
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb, true);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.owner.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                StopRoutines(mb, null);
            }
        }

        // ---- scenes ----
        internal static void LoadLevel(string name)
        {
            if (!HasScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (inFrame) pendingLoad = name; else Load(name);
        }

        static void Load(string name)
        {
            Action build;
            if (name == null || !scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' is not registered.");
                return;
            }
            foreach (GameObject g in objects.ToList())
                if (g.transform.parentT == null && !g.destroyed && !g.assetFlag && !g.dontDestroy
                    && (g.hideFlags & HideFlags.DontSave) != HideFlags.DontSave) DestroyNow(g); // DontSave objects outlive scene loads
            LoadedScene = name;
            building++;
            try { build(); }
            finally
            {
                building--;
                if (building == 0) FlushDeferred();
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            MethodInfo[] found;
            if (methodCache.TryGetValue((type, name), out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
            return methodCache[(type, name)] = list.ToArray();
        }

        static MethodInfo Pick(Type type, string name, object value, bool hasArg)
        {
            MethodInfo[] ms = Methods(type, name);
            if (hasArg)
            {
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return m;
                }
            }
            return ms.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        internal static bool Call(MonoBehaviour target, string name) { return Call(target, name, null, false); }

        static bool Call(Component target, string name, object value, bool hasArg)
        {
            MethodInfo m = Pick(target.GetType(), name, value, hasArg);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (result is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }

        internal static void Send(IEnumerable<GameObject> targets, string name, object value, bool hasArg, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in targets.ToList())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToList())
                    if (c is MonoBehaviour && !c.destroyed && Call(c, name, value, hasArg)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        // ---- Invoke ----
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invocations.Add(new Invocation { owner = owner, method = method, due = Time.timeD + time });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invocations.ToList())
            {
                if (!invocations.Contains(i)) continue;
                if (i.owner.destroyed) { invocations.Remove(i); continue; }
                if (i.due > Time.timeD + 1e-6) continue;
                invocations.Remove(i);
                if (!Call(i.owner, i.method))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.owner.activeInHierarchy || owner.owner.IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            if (parent != null) parent.child = c;
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                c.frame = FrameCount;
                c.child = null;
                // Any yielded value other than WaitForSeconds, WaitForEndOfFrame, a Coroutine or
                // an IEnumerator, including an AsyncOperation, makes the routine resume after one
                // frame here, while Unity keeps a routine that yields an AsyncOperation waiting
                // until that operation has finished.
                if (y is WaitForSeconds ws) { c.wait = Coroutine.Wait.Time; c.resumeAt = Time.timeD + ws.seconds; }
                else if (y is WaitForEndOfFrame) c.wait = Coroutine.Wait.EndOfFrame;
                else if (y is Coroutine other)
                {
                    if (other.done) continue;
                    c.wait = Coroutine.Wait.Child;
                    other.waiters.Add(c);
                }
                else if (y is IEnumerator nested)
                {
                    Coroutine child = StartRoutine(c.owner, nested, c);
                    if (child == null || child.done) continue;
                    c.wait = Coroutine.Wait.Child;
                    child.nested = true;
                    child.waiters.Add(c);
                }
                else c.wait = Coroutine.Wait.Frame;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            foreach (Coroutine w in c.waiters.ToList())
                if (!w.done && w.wait == Coroutine.Wait.Child) Advance(w);
        }

        static void ResumeRoutines(Coroutine.Wait phase)
        {
            foreach (Coroutine c in routines.Where(r => r.wait == phase).ToList())
            {
                if (c.done || c.wait != phase) continue;
                if (phase != Coroutine.Wait.EndOfFrame && c.frame >= FrameCount) continue;
                if (phase == Coroutine.Wait.Time && c.resumeAt > Time.timeD + 1e-6) continue;
                Advance(c);
            }
            if (phase == Coroutine.Wait.Frame) ResumeRoutines(Coroutine.Wait.Time);
        }

        internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in routines.ToList())
                if (c.owner == (object)owner && (match == null || match(c))) Stop(c);
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            routines.Remove(c);
            if (c.child != null && c.child.nested) Stop(c.child);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        internal void EnabledChanged() { Engine.EnabledChanged(this); }

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
        public void StopAllCoroutines() { Engine.StopRoutines(this, null); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Time, EndOfFrame, Child }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, nested;
        internal Wait wait;
        internal int frame;
        internal double resumeAt;
        internal Coroutine child;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitUntil;
        public WaitForSecondsRealtime(float time) { waitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < waitUntil - 1e-5f; } }
    }
}
