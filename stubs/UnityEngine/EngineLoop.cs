// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, its life cycle and coroutines, and
// EngineLoop, the stand-in-only class that runs the frames as the player loop would. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine once scaled time has advanced by the given seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine, as StartCoroutine returns it; yielding it waits for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Running, NextFrame, Seconds, EndOfFrame, Coroutine }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        internal double m_Until;
        internal int m_YieldFrame;
        internal int m_EndOfFramePass;
        internal Coroutine m_WaitOn;
        internal List<Coroutine> m_Waiters;

        internal Coroutine()
        {
        }
    }

    /// <summary>
    /// Base of the game's scripts. The engine calls their messages (Awake, OnEnable, Start, Update,
    /// LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) by name, private ones included.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, co => co.m_MethodName == methodName);
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, co => ReferenceEquals(co.m_Routine, routine));
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, co => ReferenceEquals(co, routine));
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this, null);

        /// <summary>Starts the named IEnumerator method; StopCoroutine(methodName) can stop it.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineLoop.FindMessage(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator routine = EngineLoop.Call(this, m, args) as IEnumerator;
            return routine == null ? null : EngineLoop.StartCoroutine(this, routine, methodName);
        }

        internal override void OnGameObjectActivated()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                EngineLoop.s_PendingStart.Add(this);
                EngineLoop.Send(this, "Awake");
            }
            if (enabled && !m_EnableCalled && !m_Destroyed && m_GameObject.activeInHierarchy)
            {
                m_EnableCalled = true;
                EngineLoop.Send(this, "OnEnable");
            }
        }

        internal override void OnGameObjectDeactivated()
        {
            if (m_EnableCalled)
            {
                m_EnableCalled = false;
                EngineLoop.Send(this, "OnDisable");
            }
            StopAllCoroutines();
        }

        internal override void OnEnabledChanged()
        {
            if (!m_Awoken || m_Destroyed || !m_GameObject.activeInHierarchy || enabled == m_EnableCalled)
                return;
            m_EnableCalled = enabled;
            EngineLoop.Send(this, enabled ? "OnEnable" : "OnDisable");
        }

        internal override void OnDestroying()
        {
            if (m_Awoken)
                EngineLoop.Send(this, "OnDestroy");
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// Stand-in only: does the engine's part. Tick runs one frame; Reset destroys every object (a
    /// new scene). Exceptions holds every exception a script threw in a message or coroutine.
    /// </summary>
    public static class EngineLoop
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Exceptions thrown by scripts (also printed); the host may inspect and clear it.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_EndOfFramePass;

        /// <summary>
        /// One frame: time advances; pending Starts; Update; coroutines waiting on null, seconds or a
        /// finished coroutine; LateUpdate; end-of-frame coroutines; due destroys; input edges cleared.
        /// </summary>
        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunStarts();
            RunMessage("Update");
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                bool due = co.m_Wait == Coroutine.Wait.NextFrame || (co.m_Wait == Coroutine.Wait.Seconds && Time.s_Time + 1e-6 >= co.m_Until);
                if (due && co.m_YieldFrame < Time.frameCount)
                    Step(co);
            }
            RunMessage("LateUpdate");
            s_EndOfFramePass++;
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Wait == Coroutine.Wait.EndOfFrame && co.m_EndOfFramePass < s_EndOfFramePass)
                    Step(co);
            RunDestroys();
            Input.EndFrame();
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        /// <summary>A new scene: every object is destroyed (OnDisable, OnDestroy), pending work dropped, timeScale 1.</summary>
        public static void Reset()
        {
            s_PendingDestroy.Clear();
            for (int round = 0; round < 5 && s_Objects.Exists(go => !go.m_Destroyed); round++)
                foreach (GameObject go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent is null)
                        go.DestroyNow();
            s_Objects.ForEach(go => go.m_Destroyed = true);
            s_Coroutines.ForEach(co => co.m_Done = true);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            Camera.s_All.Clear();
            Time.timeScale = 1f;
        }

        /// <summary>Start for each script alive since the last frame that is enabled on an active object.</summary>
        static void RunStarts()
        {
            MonoBehaviour[] pending = s_PendingStart.ToArray();
            s_PendingStart.Clear();
            List<MonoBehaviour> waiting = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in pending)
            {
                if (b.m_Destroyed || b.m_Started)
                    continue;
                if (!b.isActiveAndEnabled)
                {
                    waiting.Add(b);
                    continue;
                }
                b.m_Started = true;
                if (Send(b, "Start") is IEnumerator routine)
                    StartCoroutine(b, routine, null);
            }
            s_PendingStart.InsertRange(0, waiting);
        }

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled)
                    Send(b, message);
        }

        static void RunDestroys()
        {
            for (int round = 0; round < 10; round++)
            {
                List<Object> due = new List<Object>();
                s_PendingDestroy.RemoveAll(p =>
                {
                    if (Time.s_Time + 1e-6 < p.Value)
                        return false;
                    due.Add(p.Key);
                    return true;
                });
                if (due.Count == 0)
                    return;
                foreach (Object o in due)
                    if (Object.IsAlive(o))
                        o.DestroyNow();
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
            => s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));

        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            Exceptions.Add(e);
        }

        /// <summary>
        /// The method a message names, with at most one parameter: the runtime type's own first, then
        /// its base types' (so a subclass's private method hides the base's).
        /// </summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = Array.Find(t.GetMethods(Declared), m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
            return s_Methods[(type, name)] = found;
        }

        /// <summary>Calls a script's method; an exception is printed and recorded, not thrown on.</summary>
        internal static object Call(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Report(e);
                return null;
            }
        }

        /// <summary>Sends a life-cycle message (no arguments) if the script has it.</summary>
        internal static object Send(MonoBehaviour target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            return m == null || m.GetParameters().Length != 0 ? null : Call(target, m, null);
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour && !c.m_Destroyed ? FindMessage(c.GetType(), name) : null;
                ParameterInfo[] ps = m?.GetParameters();
                if (m == null || (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)))
                    continue;
                received = true;
                Call((MonoBehaviour)c, m, ps.Length == 1 ? new[] { value } : null);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>
        /// root's activity in the hierarchy changed: its scripts and its active descendants' hear of
        /// it, parents before children (Awake then OnEnable; or OnDisable, and their coroutines stop).
        /// </summary>
        internal static void ActivationChanged(GameObject root, bool nowActive)
        {
            List<GameObject> affected = new List<GameObject>();
            CollectActiveSelf(root, affected);
            foreach (GameObject go in affected)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed || go.activeInHierarchy != nowActive)
                        continue;
                    if (nowActive)
                        c.OnGameObjectActivated();
                    else
                        c.OnGameObjectDeactivated();
                }
            }
        }

        static void CollectActiveSelf(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.m_Children)
                if (child.m_GameObject.m_ActiveSelf)
                    CollectActiveSelf(child.m_GameObject, list);
        }

        internal static void ApplicationQuit()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Awoken)
                    Send(b, "OnApplicationQuit");
        }

        /// <summary>Runs the routine at once up to its first yield; it belongs to owner.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null || !Object.IsAlive(owner) || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started: " + (routine == null ? "the routine is null" : "the game object '" + owner?.name + "' is inactive!"));
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines)
                if (ReferenceEquals(co.m_Owner, owner) && (match == null || match(co)))
                    co.m_Done = true;
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Step(Coroutine co)
        {
            if (co.m_Done)
                return;
            co.m_Wait = Coroutine.Wait.Running;
            co.m_WaitOn = null;
            object current;
            try
            {
                if (!co.m_Routine.MoveNext())
                {
                    Finish(co);
                    return;
                }
                current = co.m_Routine.Current;
            }
            catch (Exception e)
            {
                co.m_Done = true;
                Report(e);
                return;
            }
            if (co.m_Done)
                return;
            co.m_YieldFrame = Time.frameCount;
            co.m_EndOfFramePass = s_EndOfFramePass;
            if (current is WaitForSeconds wait)
            {
                co.m_Wait = Coroutine.Wait.Seconds;
                co.m_Until = Time.s_Time + wait.m_Seconds;
            }
            else if (current is WaitForEndOfFrame)
                co.m_Wait = Coroutine.Wait.EndOfFrame;
            else if (current is Coroutine || current is IEnumerator)
                WaitFor(co, current as Coroutine ?? StartCoroutine(co.m_Owner, (IEnumerator)current, null));
            else
                co.m_Wait = Coroutine.Wait.NextFrame;
        }

        static void WaitFor(Coroutine co, Coroutine other)
        {
            if (other == null || other.m_Done)
            {
                co.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
            co.m_Wait = Coroutine.Wait.Coroutine;
            co.m_WaitOn = other;
            (other.m_Waiters ??= new List<Coroutine>()).Add(co);
        }

        /// <summary>The coroutine ran to its end: those waiting on it resume in the same frame.</summary>
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            foreach (Coroutine waiter in co.m_Waiters?.ToArray() ?? new Coroutine[0])
                if (!waiter.m_Done && ReferenceEquals(waiter.m_WaitOn, co))
                    Step(waiter);
        }
    }
}
