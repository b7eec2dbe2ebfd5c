// Stand-in for the UnityThreading package (UnityThreadHelper, Dispatcher, Task): only the members the
// project calls. Threads are real; dispatched work runs on the frame loop's thread.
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
    /// Called on the frame loop's thread, so its dispatcher exists before the thread needs it.
    /// </summary>
    public static Thread CreateThread(Action action) {
        Dispatcher dispatcherOfThisThread = Dispatcher;
        Thread thread = new Thread(() => action());
        thread.IsBackground = true;
        thread.Start();
        return thread;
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

        void Update() {
            while (true) {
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

        internal Task(Func<object> work_) {
            work = work_;
        }

        internal void Run() {
            try {
                result = work();
            } finally {
                done.Set();
            }
        }

        /// <summary>
        /// Blocks until the work has run.
        /// </summary>
        public void Wait() {
            done.Wait();
        }

        public T Wait<T>() {
            done.Wait();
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
