// Stand-in for Frankfort Threading (the "Loom" multithreading framework for Unity; not on NuGet), written from
// its callers in src/Obnenix: Loom.StartSingleThread, Loom.CreateThreadPoolScheduler, Loom.DispatchToMainThread,
// ThreadPoolScheduler (runs IThreadWorkerObjects on threads), IThreadWorkerObject and the two scheduler delegates.
// Calls meant for the main thread go through the engine stand-in's EngineHost.Post (run at the next frame).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Frankfort.Threading
{
    /// <summary>A piece of work a ThreadPoolScheduler runs on one of its threads.</summary>
    public interface IThreadWorkerObject
    {
        void ExecuteThreadedWork();
        void AbortThreadedWork();
    }

    /// <summary>Called on the main thread when every worker of a batch has finished.</summary>
    public delegate void ThreadPoolSchedulerEvent(IThreadWorkerObject[] finishedObjects);
    /// <summary>Called on the main thread when one worker of a batch has finished.</summary>
    public delegate void ThreadedWorkCompleteEvent(IThreadWorkerObject finishedObj);
    /// <summary>A call to be run on the main thread.</summary>
    public delegate void ThreadDispatchDelegate();

    public static class Loom
    {
        /// <summary>Starts a background thread running the method. In safe mode an exception is logged instead of ending the process.</summary>
        public static Thread StartSingleThread(ThreadStart targetMethod, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal, bool safeMode = true)
        {
            ThreadStart body = targetMethod;
            if (safeMode)
            {
                body = delegate
                {
                    try { targetMethod(); }
                    catch (ThreadAbortException) { }
                    catch (Exception e) { Debug.LogError("[Loom] exception in thread: " + e); }
                };
            }
            Thread thread = new Thread(body);
            thread.IsBackground = true;
            thread.Priority = priority;
            thread.Start();
            return thread;
        }

        /// <summary>A new GameObject holding a ThreadPoolScheduler.</summary>
        public static ThreadPoolScheduler CreateThreadPoolScheduler()
        {
            GameObject go = new GameObject("ThreadPoolScheduler");
            return go.AddComponent<ThreadPoolScheduler>();
        }

        /// <summary>
        /// Runs the call on the main thread: at once when already there, otherwise at the next frame. With
        /// waitForExecution a worker thread blocks until the call has run. In safe mode an exception is logged.
        /// </summary>
        public static void DispatchToMainThread(ThreadDispatchDelegate dispatchCall, bool waitForExecution = false, bool safeMode = true)
        {
            if (dispatchCall == null)
                return;
            Action run = delegate
            {
                if (!safeMode)
                {
                    dispatchCall();
                    return;
                }
                try { dispatchCall(); }
                catch (Exception e) { Debug.LogError("[Loom] exception in dispatched call: " + e); }
            };
            if (EngineHost.IsMainThread)
            {
                run();
                return;
            }
            if (!waitForExecution)
            {
                EngineHost.Post(run);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                Exception error = null;
                EngineHost.Post(delegate
                {
                    try { run(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
                if (error != null)
                    throw new Exception("Dispatched call failed on the main thread", error);
            }
        }
    }

    /// <summary>Runs a batch of IThreadWorkerObjects on up to maxThreads threads; callbacks come on the main thread (Update).</summary>
    public class ThreadPoolScheduler : MonoBehaviour
    {
        IThreadWorkerObject[] m_Workers;
        ConcurrentQueue<IThreadWorkerObject> m_Todo;
        readonly ConcurrentQueue<IThreadWorkerObject> m_Finished = new ConcurrentQueue<IThreadWorkerObject>();
        ThreadPoolSchedulerEvent m_OnComplete;
        ThreadedWorkCompleteEvent m_OnWorkerDone;
        int m_FinishedCount;
        volatile bool m_Aborted;
        bool m_SafeMode;

        /// <summary>True from StartASyncThreads until the batch's completion callback has run.</summary>
        public bool isBusy { get; private set; }

        public void StartASyncThreads(IThreadWorkerObject[] workerObjects, ThreadPoolSchedulerEvent onCompleteCallBack, ThreadedWorkCompleteEvent onWorkerObjectDoneCallBack = null, int maxThreads = -1, bool safeMode = true)
        {
            if (isBusy)
            {
                Debug.LogError("[ThreadPoolScheduler] is busy: a batch is still running");
                return;
            }
            if (workerObjects == null)
                workerObjects = new IThreadWorkerObject[0];
            m_Workers = workerObjects;
            m_OnComplete = onCompleteCallBack;
            m_OnWorkerDone = onWorkerObjectDoneCallBack;
            m_SafeMode = safeMode;
            m_FinishedCount = 0;
            m_Aborted = false;
            m_Todo = new ConcurrentQueue<IThreadWorkerObject>(workerObjects);
            isBusy = true;
            if (workerObjects.Length == 0)
            {
                Complete();
                return;
            }
            int threads = maxThreads > 0 ? maxThreads : Environment.ProcessorCount;
            threads = Math.Max(1, Math.Min(threads, workerObjects.Length));
            for (int i = 0; i < threads; i++)
                Loom.StartSingleThread(WorkLoop, System.Threading.ThreadPriority.Normal, false);
        }

        /// <summary>Tells every worker of the running batch to abort; work not yet started is skipped.</summary>
        public void AbortASyncThreads()
        {
            if (m_Workers == null)
                return;
            m_Aborted = true;
            foreach (IThreadWorkerObject w in m_Workers)
                if (w != null)
                    w.AbortThreadedWork();
        }

        void WorkLoop()
        {
            IThreadWorkerObject w;
            ConcurrentQueue<IThreadWorkerObject> todo = m_Todo;
            while (todo.TryDequeue(out w))
            {
                if (!m_Aborted && w != null)
                {
                    if (m_SafeMode)
                    {
                        try { w.ExecuteThreadedWork(); }
                        catch (Exception e) { Debug.LogError("[ThreadPoolScheduler] worker failed: " + e); }
                    }
                    else
                        w.ExecuteThreadedWork();
                }
                m_Finished.Enqueue(w);
            }
        }

        void Update()
        {
            if (!isBusy)
                return;
            IThreadWorkerObject w;
            while (m_Finished.TryDequeue(out w))
            {
                m_FinishedCount++;
                if (m_OnWorkerDone != null)
                    m_OnWorkerDone(w);
            }
            if (m_FinishedCount >= m_Workers.Length)
                Complete();
        }

        void Complete()
        {
            isBusy = false;
            IThreadWorkerObject[] done = m_Workers;
            ThreadPoolSchedulerEvent cb = m_OnComplete;
            m_OnComplete = null;
            m_OnWorkerDone = null;
            if (cb != null)
                cb(done);
        }

        void OnDestroy()
        {
            AbortASyncThreads();
        }
    }
}
