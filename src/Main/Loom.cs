using System;
using System.Collections.Generic;

/// <summary>Runs work handed in from other threads on the main thread, in the next frame.</summary>
public class Loom : SingletonAutoMono<Loom>
{
    static readonly Queue<Action> queued = new Queue<Action>();

    /// <summary>Made on the main thread before other threads queue work.</summary>
    public static void Initialize()
    {
        getInstance();
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (queued)
        {
            queued.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (queued)
            {
                if (queued.Count == 0) return;
                action = queued.Dequeue();
            }
            action();
        }
    }
}
