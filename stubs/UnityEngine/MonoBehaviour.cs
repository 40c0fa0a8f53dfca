// Stand-in for the Unity engine (Unity is not on this machine): scripts, their life cycle,
// coroutines and invokes, and the frame loop that the host (the example, the tests) runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal bool IsRunning => enabled && !IsGone && gameObject.activeInHierarchy;

        public static void print(object message) => Debug.Log(message);

        // Runs at once up to the first yield, then after Update each frame.
        public void StartCoroutine(IEnumerator routine) => Host.Step(new Host.Routine { owner = this, body = routine });

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Host.timers.Add(new Host.Timer { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });

        public void CancelInvoke(string methodName) => Host.timers.RemoveAll(t => t.owner == this && t.method == methodName);
    }

    /// <summary>
    /// Unity's WaitForSeconds derives from YieldInstruction. This one is a plain class that only
    /// Host.Step recognises.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    /// <summary>
    /// The host's frame loop: Start once before the first Update, Update, coroutines, invokes,
    /// then the objects destroyed in the frame.
    /// </summary>
    public static class Host
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; public int frame; }
        internal class Timer { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static int frameCount;

        public const float FrameTime = 1f / 30;

        public static void Frame(float deltaTime = FrameTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            // Only Start and Update are sent by this loop. Unity also sends FixedUpdate and
            // LateUpdate, which scripts here never receive.
            List<MonoBehaviour> running = GameObject.all.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in running)
                if (!behaviour.started && behaviour.IsRunning)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in running) if (behaviour.IsRunning) Send(behaviour, "Update");
            foreach (Routine routine in routines.ToList())
                if (!Waiting(routine) && routines.Remove(routine)) Step(routine);
            foreach (Timer timer in timers.Where(t => t.at <= Time.time).ToList())
            {
                if (!timers.Contains(timer)) continue;
                if (timer.repeat > 0) timer.at += timer.repeat;
                else timers.Remove(timer);
                Send(timer.owner, timer.method);
            }
            foreach (GameObject gameObject in doomed.ToList()) Kill(gameObject);
            doomed.Clear();
        }

        /// <summary>
        /// Runs frames for this many seconds of game time; paced, they keep to the clock.
        /// </summary>
        public static void Run(float seconds, bool paced = true)
        {
            var clock = Stopwatch.StartNew();
            for (int frame = 1; frame <= Math.Ceiling(seconds / FrameTime); frame++)
            {
                Frame();
                TimeSpan ahead = TimeSpan.FromSeconds(frame * FrameTime) - clock.Elapsed;
                if (paced && ahead > TimeSpan.Zero) Thread.Sleep(ahead);
            }
        }

        static bool Waiting(Routine routine)
        {
            if (routine.frame == frameCount) return true;
            if (routine.body.Current is WWW www) return !www.isDone;
            return Time.time < routine.until;
        }

        internal static void Step(Routine routine)
        {
            routine.frame = frameCount;
            try
            {
                if (!routine.body.MoveNext()) return;
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return;
            }
            if (routine.body.Current is WaitForSeconds wait) routine.until = Time.time + wait.seconds;
            routines.Add(routine);
        }

        internal static void Send(MonoBehaviour behaviour, string method)
        {
            try
            {
                // A Start or other message declared to return IEnumerator is called here, but its
                // enumerator is dropped, so its body never runs. Unity would start it as a
                // coroutine.
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled) Send(behaviour, "OnEnable");
        }

        // Brings the scripts under an object alive, or puts them to sleep, stopping their coroutines.
        internal static void Toggle(GameObject gameObject, bool on)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                if (on) Wake(behaviour);
                else
                {
                    if (behaviour.enabled && behaviour.awoken) Send(behaviour, "OnDisable");
                    routines.RemoveAll(r => r.owner == behaviour);
                }
            foreach (Transform child in gameObject.transform.children.ToList())
                if (child.gameObject.activeSelf) Toggle(child.gameObject, on);
        }

        /// <summary>
        /// No OnDestroy is sent to the scripts of a destroyed object, unlike Unity, which calls it
        /// on scripts that have been awoken.
        /// </summary>
        static void Kill(GameObject gameObject)
        {
            if (gameObject.destroyed) return;
            if (gameObject.activeInHierarchy) Toggle(gameObject, false);
            gameObject.transform.SetParent(null);
            foreach (GameObject dead in GameObject.all.Where(g => g == gameObject || IsUnder(g.transform, gameObject.transform)).ToList())
            {
                dead.destroyed = true;
                GameObject.all.Remove(dead);
                timers.RemoveAll(t => ReferenceEquals(t.owner.gameObject, dead));
            }
        }

        static bool IsUnder(Transform child, Transform root) => child.parent != null && (child.parent == root || IsUnder(child.parent, root));
    }
}
