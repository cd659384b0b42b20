namespace Meldaren.Common.Service
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Creates threads and keeps track of them, so they can be counted and aborted together.
    /// </summary>
    public static class ThreadHelper
    {
        /// <summary>
        /// The list is a plain List with no locking, so threads must be created and aborted from
        /// one thread at a time.
        /// </summary>
        public static List<Thread> Threads = new List<Thread>();

        /// <summary>
        /// gets the number of tracked threads.
        /// </summary>
        /// <returns></returns>
        public static int GetThreadCount()
        {
            return Threads.Count;
        }

        /// <summary>
        /// spawns and binds a new thread to the system.
        /// </summary>
        /// <param name="start">threadStart</param>
        /// <returns>a new thread instance</returns>
        public static Thread CreateThread(ThreadStart start)
        {
            // The thread is tracked but not started; the caller must call Start.
            Thread t = new Thread(start);
            Threads.Add(t);
            return t;
        }

        /// <summary>
        /// spawns and binds a new thread to the system.
        /// </summary>
        /// <param name="start">parameterizedThreadStart</param>
        /// <returns>a new thread instance</returns>
        public static Thread CreateThread(ParameterizedThreadStart start)
        {
            Thread t = new Thread(start);
            Threads.Add(t);
            return t;
        }

        /// <summary>
        /// spawns and binds a new thread to the system
        /// </summary>
        /// <param name="start">threadStart</param>
        /// <param name="maxStackSize">maximum stack size for the thread to use</param>
        /// <returns>a new thread instance</returns>
        public static Thread CreateThread(ThreadStart start, int maxStackSize)
        {
            // A maxStackSize of 0 uses the default stack size of the executable.
            Thread t = new Thread(start, maxStackSize);
            Threads.Add(t);
            return t;
        }

        /// <summary>
        /// spawns and binds a new thread to the system
        /// </summary>
        /// <param name="start">parameterizedThreadStart</param>
        /// <param name="maxStackSize">maximum stack size for the thread to use</param>
        /// <returns>a new thread instance</returns>
        public static Thread CreateThread(ParameterizedThreadStart start, int maxStackSize)
        {
            Thread t = new Thread(start, maxStackSize);
            Threads.Add(t);
            return t;
        }

        /// <summary>
        /// Removes the thread from the tracked threads and aborts it.
        /// </summary>
        /// <param name="oThread">thread to be aborted</param>
        public static void AbortThread(Thread oThread)
        {
            // The thread is removed from tracking before the abort, so it drops out of the count
            // even if Abort throws.
            Threads.Remove(oThread);
            oThread.Abort();
        }

        /// <summary>
        /// Removes the thread from the tracked threads and aborts it with the given state information.
        /// </summary>
        /// <param name="oThread"></param>
        /// <param name="stateInfo"></param>
        public static void AbortThread(Thread oThread, Object stateInfo)
        {
            Threads.Remove(oThread);
            oThread.Abort(stateInfo);
        }

        /// <summary>
        /// This method aborts all tracked threads, waits for each to end and removes them from the list.
        /// </summary>
        public static void AbortAll()
        {
            // collect the aborted threads, removed afterwards
            List<Thread> Remove = new List<Thread>();
            // Threads are collected and removed after the loop because removing from a List during
            // foreach throws InvalidOperationException.
            foreach (Thread t in Threads)
            {
                try
                {
                    t.Abort();
                    // An unbounded Join blocks until the thread ends; a thread that catches the
                    // abort and keeps running stalls this call.
                    t.Join();
                    // A thread whose Abort or Join throws is skipped and stays tracked.
                    Remove.Add(t);
                }
                catch { }
            }

            foreach (Thread t in Remove)
            {
                Threads.Remove(t);
            }
        }

        /// <summary>
        /// This method aborts all tracked threads, waits for each up to the given timeout and removes them from the list.
        /// </summary>
        public static void AbortAll(int millisecondsTimeout)
        {
            // collect the aborted threads, removed afterwards
            List<Thread> remove = new List<Thread>();
            foreach (Thread t in Threads)
            {
                try
                {
                    t.Abort();
                    // After the timeout the thread is removed from tracking even if it has not
                    // ended yet.
                    t.Join(millisecondsTimeout);
                    remove.Add(t);
                }
                catch { }
            }

            foreach (Thread t in remove)
            {
                Threads.Remove(t);
            }
        }

        /// <summary>
        /// This method aborts all tracked threads, waits for each up to the given timeout and removes them from the list.
        /// </summary>
        public static void AbortAll(TimeSpan timeout)
        {
            // collect the aborted threads, removed afterwards
            List<Thread> remove = new List<Thread>();
            foreach (Thread t in Threads)
            {
                try
                {
                    t.Abort();
                    // A timeout above Int32.MaxValue milliseconds makes Join throw, and that
                    // thread then stays tracked.
                    t.Join(timeout);
                    remove.Add(t);
                }
                catch { }
            }

            foreach (Thread t in remove)
            {
                Threads.Remove(t);
            }
        }
    }
}
