/*
 * Runs work off Unity's main thread in two ways, both built on the Frankfort.Threading library.
 * ObnenixThreadManager is a lazily created singleton component. It collects Action callbacks
 * wrapped as ObnenixThreadWorker objects, and its per-frame coroutine hands the whole queue to a
 * ThreadPoolScheduler as one batch whenever the pool is idle. ObnenixThread instead starts one
 * thread per call; the worker thread raises a flag when its function ends, and Update on the main
 * thread passes the result to a callback and destroys the host GameObject. IntVector2 is a
 * serializable integer pair with value equality.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Threading;
using Frankfort.Threading;

namespace Obnenix.Utils 
{
    //*********************************************
    //多线程任务：一个任务，包含任务方法
    public class ObnenixThreadWorker : IThreadWorkerObject
    {
        protected Action workDo;
        bool isAborted = false;
        public ObnenixThreadWorker(){}
        public static ObnenixThreadWorker CreateWorker(Action _workDo)
        {
            ObnenixThreadWorker threadWorker = new ObnenixThreadWorker();
                threadWorker.workDo = _workDo;
            return threadWorker;
        }

        public void ExecuteThreadedWork()
        {
            // The abort flag is read only before the action starts, so aborting a worker that is
            // already running does not stop it; a null action makes the work a no-op.
            if (!isAborted && workDo != null){ workDo();}
        }

        public void AbortThreadedWork()
        {
            isAborted = true;
        }
    }
    
    //***************任务线程池********************
    //每隔0.0几秒work一下：
    //work：如果线程池有空闲，扔给线程池事件，更新工作完毕事件
    public class ObnenixThreadManager : MonoBehaviour
    {
        static ObnenixThreadManager s_manager = null;
        bool isDoing = false;
        Frankfort.Threading.ThreadPoolScheduler myThreadPool = null;
        public int MaxCount = 10;

        ImprovedList<ObnenixThreadWorker> threadWorkers = new ImprovedList<ObnenixThreadWorker>();

        public ObnenixThreadManager(){}

        public static ObnenixThreadManager sharedManager()
        {
            // The manager becomes a child of GlobalData's object, and init runs only on first
            // creation, so the pool and the coroutine are set up once.
            if (s_manager == null){ s_manager = ObnenixUtils.CreateBindingGameObject<ObnenixThreadManager>("_threadManager", 
                Obnenix.Global.GlobalData.GetOne().transform); s_manager.init();}

            return s_manager;
        }

        protected void init()
        {
            isDoing = true;
            myThreadPool = Loom.CreateThreadPoolScheduler();
            // Keeps the scheduler's GameObject across scene loads, so a scene change does not
            // destroy the pool the manager feeds.
            GameObject.DontDestroyOnLoad(myThreadPool.gameObject);
            StartCoroutine(UpdateWork());
        }

        private void Update(){}

        void OnDestroy()
        {
            isDoing = false;
        }

        System.Collections.IEnumerator UpdateWork()
        {
            while(isDoing)
            {
                // Each frame, if work is queued and the pool is idle, every queued worker goes out
                // as one batch and the queue is emptied. Work added while a batch runs waits for a
                // later frame in which isBusy is false.
                if (threadWorkers.Count > 0 && myThreadPool.isBusy == false)
                {
                    myThreadPool.StartASyncThreads(threadWorkers.ToArray(), OnWorkComplete, null, MaxCount, true);
                    threadWorkers.Clear();
                }
            
                // Waits one frame; the loop ends once OnDestroy clears isDoing.
                yield return 0;
            }
        }

        /// <summary>
        /// A finished batch triggers nothing here, so any result handling has to happen inside each
        /// queued action.
        /// </summary>
        void OnWorkComplete(IThreadWorkerObject[] finishedObjects)
        {}

        public void QueueThreadWork(Action _workerDo)
        {
            ObnenixThreadWorker worker = ObnenixThreadWorker.CreateWorker(_workerDo);
            threadWorkers.Add(worker);
        }
    }

    //*********************************************
    //多线程类：
    public class ObnenixThread : MonoBehaviour
    {
        static ThreadPoolScheduler mThreadScheduler = null;
        Func<object, object> startFunc;
        Func<object, int> callbackFunc;
        object startParam, returnValue;

        bool isInvokeOk = false, shouldStop = false;
        Thread m_thread = null;

        public ObnenixThread(){}
        public static ObnenixThread Create(Func<object, object> _start, object _param, Func<object, int> _callback)
        {
            // Each call makes its own GameObject, so this component's Update can poll for
            // completion and the object can destroy itself afterwards.
            GameObject g = new GameObject("_obnenixThread", typeof(ObnenixThread));
            ObnenixThread obj = g.GetComponent<ObnenixThread>();
            obj.Init(_start, _param, _callback);
            return obj;
        }
        protected void Init(Func<object, object> _start, object _param, Func<object, int> _callback)
        {
            startFunc = _start; startParam = _param; callbackFunc = _callback;
            isInvokeOk = false;

            m_thread = Loom.StartSingleThread(new ThreadStart(threadStartFunc), System.Threading.ThreadPriority.Normal, false);
        }

        void threadStartFunc()
        {
            try
            {
                if (!shouldStop)
                {
                    // If shouldStop is already set or startFunc throws, returnValue stays null.
                    // The callback still runs, with null, because isInvokeOk is set after the try
                    // block either way.
                    returnValue = startFunc(startParam);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message + e.StackTrace + "\n\n");
            }
            isInvokeOk = true;
        }

        private void Update() 
        {
            // Polled every frame on the main thread, so callbackFunc always runs there. The flag
            // is cleared first, so the callback fires once before the GameObject is destroyed.
            if (isInvokeOk)
            {
                isInvokeOk = false;
                callbackFunc(returnValue);

                GameObject.Destroy(gameObject);
            }
        }

        void OnApplicationQuit()
        {
            if (m_thread != null)
            {
                // shouldStop is checked only before startFunc begins, so a function that is
                // already running is not interrupted.
                shouldStop = true;
                GameObject.Destroy(gameObject);
            }
        }

        //------------------------------------------
        public static void DispatchToMainThread(Action dispatchCall)
        {
            MainThreadEventPoster.PostEvent(dispatchCall);
        }
        public static object DispatchToMainThreadReturn(Func<object> dispatchCall)
        {
            return MainThreadEventPoster.PostEventReturn(dispatchCall);
        }
    }
    
    //-----------------------------------------
    //整数坐标：
    [Serializable()]
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int _x, int _y)
        {
            x = _x;
            y = _y;
        }

        public static bool operator ==(IntVector2 v1, IntVector2 v2)
        {
            // Both coordinates must match. Equals and GetHashCode fall back to ValueType's
            // field-by-field versions.
            if (v1.x == v2.x && v1.y == v2.y){ return true;}
            return false;
        }

        public static bool operator !=(IntVector2 v1, IntVector2 v2)
        {
            if (v1.x != v2.x || v1.y != v2.y){ return true;}
            return false;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        //----------------------------------
        public override string ToString()
        {
            return string.Format("[ObnenixUtils]");
        }
    }
}
