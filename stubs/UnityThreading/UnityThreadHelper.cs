// Stand-in for the UnityThreading package (UnityThreadHelper, Dispatcher, Task): only the members the
// project calls. Threads are real; dispatched work runs on the frame loop's thread, in the dispatcher's
// Update, which first lets the threads run until they wait for it.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityThreading;

public static class UnityThreadHelper {
    private static Dispatcher dispatcher;

    /// <summary>
    /// The dispatcher of the frame loop's thread; the first call, made on that thread, creates it.
    /// </summary>
    public static Dispatcher Dispatcher {
        get {
            if (dispatcher == null) {
                dispatcher = new GameObject("[UnityThreadHelper]").AddComponent<Dispatcher>();
            }
            return dispatcher;
        }
    }

    /// <summary>
    /// Called on the frame loop's thread, so its dispatcher exists before the thread needs it. As in
    /// Unity, an exception ends the thread and is logged, and the program goes on.
    /// </summary>
    public static Thread CreateThread(Action action) {
        Dispatcher dispatcherOfThisThread = Dispatcher;
        ChangeBusyThreads(1);
        Thread thread = new Thread(() => {
            isWorker = true;
            try {
                action();
            } catch (Exception e) {
                Debug.LogError(e.ToString());
            } finally {
                ChangeBusyThreads(-1);
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return thread;
    }

    // Stand-in only: the threads that run and do not wait for the frame loop. Between two frames of
    // Unity the threads get their turn; the stand-in's frames take no time, so the dispatcher waits
    // for them (a second at most) before it runs what they dispatched.
    internal static readonly object gate = new object();
    internal static int busyThreads;
    [ThreadStatic]
    internal static bool isWorker;

    internal static void ChangeBusyThreads(int change) {
        lock (gate) {
            busyThreads += change;
            Monitor.PulseAll(gate);
        }
    }

    internal static void WaitForBusyThreads() {
        DateTime end = DateTime.UtcNow.AddSeconds(1);
        lock (gate) {
            while (busyThreads > 0 && DateTime.UtcNow < end) {
                Monitor.Wait(gate, end - DateTime.UtcNow);
            }
        }
    }
}

namespace UnityThreading {
    /// <summary>
    /// Runs dispatched work in its Update, on the frame loop's thread.
    /// </summary>
    public class Dispatcher : MonoBehaviour {
        private readonly Queue<Task> queue = new Queue<Task>();
        private readonly int threadID = Thread.CurrentThread.ManagedThreadId;

        public Task Dispatch(Action action) {
            return Enqueue(new Task(() => { action(); return null; }));
        }

        public Task<T> Dispatch<T>(Func<T> function) {
            return (Task<T>)Enqueue(new Task<T>(function));
        }

        private Task Enqueue(Task task) {
            if (Thread.CurrentThread.ManagedThreadId == threadID) {
                task.Run();
            } else {
                lock (queue) {
                    queue.Enqueue(task);
                }
            }
            return task;
        }

        /// <summary>
        /// Runs what the threads dispatch until they have ended or wait for something not yet
        /// dispatched.
        /// </summary>
        void Update() {
            while (true) {
                UnityThreadHelper.WaitForBusyThreads();
                Task task;
                lock (queue) {
                    if (queue.Count == 0) {
                        return;
                    }
                    task = queue.Dequeue();
                }
                task.Run();
            }
        }
    }

    public class Task {
        private readonly Func<object> work;
        private readonly ManualResetEventSlim done = new ManualResetEventSlim(false);
        private object result;
        private bool awaitedByWorker;

        internal Task(Func<object> work) {
            this.work = work;
        }

        /// <summary>
        /// A thread waiting for the work runs again from here on.
        /// </summary>
        internal void Run() {
            try {
                result = work();
            } finally {
                lock (UnityThreadHelper.gate) {
                    if (awaitedByWorker) {
                        UnityThreadHelper.busyThreads++;
                    }
                    done.Set();
                }
            }
        }

        /// <summary>
        /// Blocks until the work has run.
        /// </summary>
        public void Wait() {
            if (UnityThreadHelper.isWorker) {
                lock (UnityThreadHelper.gate) {
                    if (!done.IsSet) {
                        awaitedByWorker = true;
                        UnityThreadHelper.busyThreads--;
                        Monitor.PulseAll(UnityThreadHelper.gate);
                    }
                }
            }
            done.Wait();
        }

        public T Wait<T>() {
            Wait();
            return (T)result;
        }
    }

    public class Task<T> : Task {
        internal Task(Func<T> function) : base(() => function()) {
        }

        public new T Wait() {
            return Wait<T>();
        }
    }
}
