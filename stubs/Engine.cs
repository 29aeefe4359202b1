// Stand-in for Unity's player loop: the host runs frames; messages, fixed steps, coroutines and destruction happen here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), (MethodInfo, int)> messages = new Dictionary<(Type, string), (MethodInfo, int)>();
        static bool inFrame;
        static int tick;
        static double fixedTime;
        internal static double clock;

        public static void RunFrame()
        {
            Input.NextFrame();
            Time.frameCount++;
            // Each frame advances exactly 1/30 s of unscaled time here, not the measured frame
            // time Unity uses, so runs repeat the same timing.
            Time.unscaledDeltaTime = 1f / 30f;
            Time.unscaledTime = Time.realtimeSinceStartup = (float)(clock = Time.frameCount / 30.0);
            float dt = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += dt;
            inFrame = true;
            try
            {
                fixedTime += dt;
                // Fixed steps run until the accumulated time is used up, with no limit like
                // Unity's Time.maximumDeltaTime; e.g. with fixedDeltaTime 0.02, frames of 1/30 s
                // alternate between one and two steps.
                while (fixedTime >= Time.fixedDeltaTime - 1e-6)
                {
                    fixedTime -= Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Starts();
                    Broadcast("FixedUpdate");
                    try { Physics.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Print(e); }
                }
                Flush();
                Time.deltaTime = dt;
                Starts();
                Broadcast("Update");
                Resume(false);
                Broadcast("LateUpdate");
                Flush();
                tick++;
                Resume(true);
                Flush();
            }
            finally { inFrame = false; }
        }

        public static void RunSeconds(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds * 30f - 1e-3f); n > 0; n--) RunFrame();
        }

        public static void Reset()
        {
            doomed.Clear();
            foreach (Component c in components.ToArray()) if (c is Transform t && t.par is null) Kill(t.go);
            components.Clear();
            routines.Clear();
            fixedTime = clock = 0;
            tick = 0;
            Time.timeScale = 1f;
            Time.deltaTime = Time.unscaledDeltaTime = Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Input.Reset();
            Random.Reset();
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Application.HasQuit = false;
        }

        static void Starts()
        {
            foreach (Component c in components.ToArray())
                if (c.live && !c.started) { c.started = true; Send(c, "Start"); }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in components.ToArray()) if (c.live && c.started) Send(c, message);
        }

        // Awake when first active in hierarchy, OnEnable/OnDisable as the component comes and goes
        internal static void Sync(Component c)
        {
            if (c.dead) return;
            if (!c.awake && c.go.activeInHierarchy) { c.awake = true; Send(c, "Awake"); }
            bool active = !c.dead && c.go.activeInHierarchy, want = active && (!(c is Behaviour b) || b.on);
            if (want && !c.live) { c.live = true; Send(c, "OnEnable"); }
            else if (!want && c.live) { c.live = false; Send(c, "OnDisable"); }
            if (!active) Stop(c);
        }

        internal static void Refresh(GameObject g)
        {
            var list = new List<Component>();
            Collect(g.transform, list);
            foreach (Component c in list) Sync(c);
        }

        static void Collect(Transform t, List<Component> list)
        {
            list.AddRange(t.go.components);
            foreach (Transform child in t.children) Collect(child, list);
        }

        internal static void Send(Component c, string name, object arg = null)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, name), out var m))
            {
                for (Type t = type; t != null && m.Item1 == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1) { m = (mi, mi.GetParameters().Length); break; }
                messages[(type, name)] = m;
            }
            if (m.Item1 == null) return;
            try
            {
                if (m.Item1.Invoke(c, m.Item2 == 0 ? null : new[] { arg }) is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception e) { Print(e is TargetInvocationException t ? t.InnerException : e); }
        }

        static void Print(Exception e) => Console.WriteLine(e.ToString());

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Console.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (co.routine.MoveNext()) { co.wait = co.routine.Current; co.frame = Time.frameCount; co.tick = tick; return; }
            }
            catch (Exception e) { Print(e); }
            co.done = true;
            routines.Remove(co);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done) continue;
                bool ready = co.wait is WaitForEndOfFrame
                    ? endOfFrame && co.tick < tick
                    : !endOfFrame && co.frame < Time.frameCount && (co.wait is Coroutine w ? w.done : !(co.wait is CustomYieldInstruction y) || !y.keepWaiting);
                if (ready) Step(co);
            }
        }

        static void Stop(Component c)
        {
            for (int i = routines.Count - 1; i >= 0; i--)
                if (ReferenceEquals(routines[i].owner, c)) { routines[i].done = true; routines.RemoveAt(i); }
        }

        // as in Unity, objects destroyed during a frame go at the end of the update (at once when the host destroys them)
        internal static void Destroy(Object o)
        {
            if (!inFrame) Kill(o);
            else if (!doomed.Contains(o)) doomed.Add(o);
        }

        static void Flush()
        {
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                Kill(o);
            }
        }

        static void Kill(Object o)
        {
            // A Transform is ignored silently here, while Unity logs an error instead of
            // destroying it.
            if (o.dead || o is Transform) return;
            var list = new List<Component>();
            if (o is GameObject g) Collect(g.transform, list);
            else list.Add((Component)o);
            foreach (Component c in list) if (c.live) { c.live = false; Send(c, "OnDisable"); }
            foreach (Component c in list) { Stop(c); if (c.awake) Send(c, "OnDestroy"); }
            foreach (Component c in list)
            {
                c.dead = true;
                components.Remove(c);
                if (c is Transform t) t.go.dead = true;
                else if (!(o is GameObject)) c.go.components.Remove(c);
            }
            if (o is GameObject root) root.transform.Link(null);
        }
    }
}
