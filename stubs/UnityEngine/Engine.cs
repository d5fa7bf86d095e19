// Stand-in for the Unity engine: the frame loop. One thread; Update on active behaviours,
// coroutines, scene loads finishing on a later frame, work queued for the main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Queue<Action> posted = new Queue<Action>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        /// <summary>The folder for saved data (PlayerPrefs, Application.persistentDataPath).</summary>
        public static string DataFolder = Environment.CurrentDirectory;

        /// <summary>
        /// Called with each object that stands for one a scene or prefab holds, as it is made on
        /// being looked up: the host hands it to the game to add the behaviours it would carry.
        /// </summary>
        public static Action<GameObject> ObjectMade = _ => { };

        /// <summary>Runs on the frame loop, from any thread.</summary>
        public static void Post(Action action)
        {
            lock (posted) posted.Enqueue(action);
        }

        /// <summary>Drops every object, scene, coroutine and queued work.</summary>
        public static void Reset()
        {
            lock (posted) posted.Clear();
            foreach (var go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            SceneManagement.SceneManager.Reset();
            Purchasing.StoreStandIn.Reset();
            PlayerPrefs.Reload();
            Time.time = 0;
            Time.frameCount = 0;
            lastFrame = clock.Elapsed.TotalSeconds;
        }

        /// <summary>One frame, its length the real time since the last one.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = (float)Math.Min(now - lastFrame, 0.25);
            lastFrame = now;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.realtimeSinceStartup = (float)now;
            Time.frameCount++;

            while (true)
            {
                Action a;
                lock (posted)
                {
                    if (posted.Count == 0) break;
                    a = posted.Dequeue();
                }
                Guard(a);
            }
            Guard(SceneManagement.SceneManager.Tick);
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed || !b.isActiveAndEnabled) continue;
                if (!b.started)
                {
                    b.started = true;
                    Guard(() => b.Call("Start"));
                }
                Guard(() => b.Call("Update"));
            }
            foreach (var c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                if (c.owner != null && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
                {
                    coroutines.Remove(c);
                    continue;
                }
                bool more = false;
                Guard(() => more = c.Step());
                if (!more) coroutines.Remove(c);
            }
        }

        /// <summary>As in the engine, an exception in one callback is logged and the frame goes on.</summary>
        static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Debug.LogException(e);
            }
        }

        /// <summary>Runs frames in real time, about sixty a second, for that long.</summary>
        public static void RunFor(float seconds)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Frame();
                Thread.Sleep(15);
            } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Runs frames until the condition holds or the time is out; tells which.</summary>
        public static bool RunUntil(Func<bool> done, float seconds = 10)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                Frame();
                if (done()) return true;
                Thread.Sleep(10);
            }
            return done();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            // A coroutine runs up to its first yield at once, as in the engine.
            if (c.Step()) coroutines.Add(c);
            return c;
        }
    }

    public partial class YieldInstruction
    {
    }

    public partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Advances while nothing blocks it; false once it has ended.</summary>
        internal bool Step()
        {
            while (stack.Count > 0)
            {
                if (!Ready(waiting)) return true;
                waiting = null;
                var top = stack.Peek();
                bool more;
                more = top.MoveNext();
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) r.until = Time.realtimeSinceStartup + r.seconds;
                waiting = y is YieldInstruction || y is CustomYieldInstruction ? y : FrameWait;
                yieldFrame = Time.frameCount;
                return true;
            }
            done = true;
            return false;
        }

        static readonly object FrameWait = new object();
        int yieldFrame;

        bool Ready(object y)
        {
            switch (y)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= w.until;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup >= r.until;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done || !Engine.coroutines.Contains(c);
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default:
                    // null or any other value waits one frame.
                    return Time.frameCount > yieldFrame;
            }
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public partial class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            progress = 1;
            completed?.Invoke(this);
        }
    }
}
