#region Using Directives

using System;
using System.Threading;

using DataExchange.Interfaces;

#endregion

namespace DataExchange.Types
{
    /// <summary>
    ///		Class provides ability to execute any asynchronous operations to be 
    ///		transported.
    /// </summary>
    public abstract class TransportingJob
    {
        /// <summary>
        ///		Task of the transporting job.
        /// </summary>
        protected abstract bool TransportingProccess();

        /// <summary>
        ///		Contains the operation exception.
        /// </summary>
        protected Exception m_exception;

        /// <summary>
        ///		Contains true if the job has reported its progress at least once.
        /// </summary>
        protected bool m_processed;

        /// <summary>
        ///		Method to be invoked when the operation completed (or completed synchronously).
        /// </summary>
        protected AsyncCallback callback;

        /// <summary>
        ///		Any user's state object to be transmitted as the asynchronous state.
        /// </summary>
        protected object state;

        /// <summary>
        ///		Operation timeout (milliseconds).
        /// </summary>
        protected int timeout;

        /// <summary>
        ///		Thread abort timeout (in milliseconds).
        /// </summary>
        protected int abortTimeout;

        /// <summary>
        ///		Interval between progress activity checking (in milliseconds).
        /// </summary>
        protected int pollingInterval;

        /// <summary>
        ///		Holds the job state.
        /// </summary>
        protected AsyncResult asyncResult;

        /// <summary>
        ///		Holds the background thread that performing the operation.
        /// </summary>
        protected Thread backgroundThread;

        /// <summary>
        ///		Operation state timeout timer.
        /// </summary>
        protected System.Threading.Timer m_timer;

        protected string curAdmissionType;

        /// <summary>
        ///		Synchronization object.
        /// </summary>
        protected readonly object syncObj = new object();

        /// <summary>
        ///		Constructor.
        /// </summary>
        /// <param name="callback">Method to be invoked when the operation completed (or completed synchronously).</param>
        /// <param name="state">Any user's state object to be transmitted as the asynchronous state.</param>
        public TransportingJob(AsyncCallback callback, object state)
        {
            this.callback = callback;
            this.state = state;
            this.curAdmissionType = DefaultAdmissionType;

            // Settings are in seconds and converted to milliseconds. For example, the defaults
            // give 60000 ms, 3600000 ms and 10000 ms.
            abortTimeout = SettingsParser.GetAppSetting<int>("DEAbortTimeout", 60) * 1000;
            timeout = SettingsParser.GetAppSetting<int>("DEOperationTimeout", 3600) * 1000;
            pollingInterval = SettingsParser.GetAppSetting<int>("DEWaitingTimeout", 10) * 1000;

            this.asyncResult = new AsyncResult();
        }

        /// <summary>
        ///		Initiates the transporting job.
        /// </summary>
        public IAsyncResult Execute()
        {
            // Only the first call starts the thread. Later calls return the same result object.
            if (backgroundThread == null)
            {
                asyncResult.m_asyncState = state;

                ThreadStart backgroundProccessDelegate = new ThreadStart(BackgroundProccess);

                backgroundThread = new Thread(backgroundProccessDelegate);
                backgroundThread.Start();
            }

            return asyncResult;
        }

        /// <summary>
        ///		Gets an exception (if any) arisen from the transporting job.
        /// </summary>
        public Exception Exception
        {
            get
            {
                Exception cp_exception;

                lock (syncObj)
                    cp_exception = m_exception;

                return cp_exception;
            }
        }

        /// <summary>
        ///		Gets whether the transporting job is processed.
        /// </summary>
        public bool Processed
        {
            get
            {
                bool cp_processed;

                lock (syncObj)
                    cp_processed = m_processed;

                return cp_processed;
            }
        }

        /// <summary>
        ///		Aborts the transporting job.
        /// </summary>
        public void Abort(Exception ex)
        {
            // Completion is reported first, so waiters and the callback are released at once. The
            // background thread is given abortTimeout to finish on its own before Thread.Abort is
            // used.
            ReportAboutCompletion(ex);

            ThreadPool.QueueUserWorkItem(new WaitCallback(AbortThread));
        }
        
        private void AbortThread(object state)
        {
            try
            {
                // Join blocks a pool thread for up to abortTimeout (60000 ms by default). The
                // thread is aborted only if it is still running after that.
                if (backgroundThread != null && !backgroundThread.Join(abortTimeout))
                    backgroundThread.Abort();
            }
            catch
            {
            }
        }

        /// <summary>
        ///		Templated method that provides an actual transporting job.
        /// </summary>
        protected void BackgroundProccess()
        {
            Exception ex_occured = null;

            try
            {
                // The timeout starts with the thread, so TransportingProccess must report progress
                // or finish within one timeout.
                SetTimer();

                // A true result still passes through a final progress report. If admission is
                // refused there, the job ends with an exception.
                if (TransportingProccess())
                    ReportAboutProgress();
                else
                    throw new Exception("Transporting process could not be established.");
            }
            catch (ThreadAbortException)
            {
                // ResetAbort keeps the thread running long enough to report completion. If Abort
                // started this, completion was already reported and the second report is ignored.
                Thread.ResetAbort();
            }

            catch (Exception ex)
            {
                ex_occured = ex;
            }

            ReportAboutCompletion(ex_occured);
        }

        /// <summary>
        ///		Set timeout of the transporting job processing.
        /// </summary>
        protected void SetTimer()
        {
            lock (syncObj)
                m_timer = new System.Threading.Timer(
                    new System.Threading.TimerCallback(OnTimeout), 
                    null, 
                    timeout, 
                    Timeout.Infinite);
        }

        /// <summary>
        ///		Resets the timeout of the transporting job processing and
        ///     defer the admission period for the default admission type.
        /// </summary>
        protected void ReportAboutProgress()
        {
            ReportAboutProgress(null);
        }

        /// <summary>
        ///		Resets the timeout of the transporting job processing and
        ///     defer the admission period for the specified admission type.
        /// </summary>
        protected void ReportAboutProgress(string admissionType)
        {
            bool isTimerAvailable = true;

            lock (syncObj)
            {
                // The timer is stopped while admission is requested, so time spent waiting for
                // admission does not count against the operation timeout. A null timer means
                // completion was already reported and the timer disposed, so the job must not
                // continue.
                if (m_timer != null)
                    m_timer.Change(Timeout.Infinite, Timeout.Infinite);
                else
                    isTimerAvailable = false;
                
                m_processed = true;
            }

            if (isTimerAvailable)
            {
                admissionType = (admissionType ?? DefaultAdmissionType);

                // Switching admission types releases the admission held under the old type before
                // the type changes.
                if (CurrentAdmissionType != admissionType)
                {
                    StopAdmission();
                    CurrentAdmissionType = admissionType;
                }

                isTimerAvailable = RequestAdmission();

                // A one-millisecond wait only checks the handle. If completion was reported while
                // admission was being requested (timeout or external Abort), the admission just
                // granted is released and the job is stopped.
                if (asyncResult != null && asyncResult.m_asyncWaitHandle.WaitOne(1))
                {
                    StopAdmission();

                    isTimerAvailable = false;
                }
            }

            if (isTimerAvailable)
            {
                // Each successful progress report restarts the full timeout. With the default of
                // 3600 seconds, a job may run indefinitely as long as it reports at least once an
                // hour.
                lock (syncObj)
                    if (m_timer != null)
                        m_timer.Change(timeout, System.Threading.Timeout.Infinite);

            }
            else
            {
                // This is caught in BackgroundProccess and becomes the job exception, unless
                // completion was already reported.
                throw new Exception("The transporting job cannot be continued " +
                    "(admission time elapsed or external abort performed).");
            }
        }

        /// <summary>
        ///		Gets and sets the current admission type.
        /// </summary>
        protected virtual string CurrentAdmissionType
        {
            set
            {
                lock (syncObj)
                    curAdmissionType = value;
            }

            get
            {
                string cp_curAdmissionType;

                lock (syncObj)
                    cp_curAdmissionType = curAdmissionType;

                return cp_curAdmissionType;
            }
        }

        /// <summary>
        ///		Gets the default admission type.
        /// </summary>
        protected virtual string DefaultAdmissionType
        {
            get { return "TransportingJob"; }
        }

        /// <summary>
        ///		Gets the admission object.
        /// </summary>
        protected virtual object AdmissionObject
        {
            // The admission is held under the pair of admission type and this object.
            get { return this; }
        }

        /// <summary>
        ///		Requests an admission for the current admission type.
        /// </summary>
        protected virtual bool RequestAdmission()
        {
            return DataExchangeServiceProvider.GlobalDataExchangeService.AdmissionManager.RequestAdmission(
                                                                                CurrentAdmissionType, AdmissionObject,
                                                                                new GetAdmissionPeriodDelegate(GetAdmissionPeriod));
        }


        /// <summary>
        ///		Stop admission of the operation (for the current admission type).
        /// </summary>
        protected virtual void StopAdmission()
        {
            DataExchangeServiceProvider.GlobalDataExchangeService.AdmissionManager.StopAdmission(CurrentAdmissionType, AdmissionObject);
        }

        /// <summary>
        ///		Delegate method that returns an admission interval.
        /// </summary>
        protected virtual TimeSpan GetAdmissionPeriod(string admissionType, object admissionObject)
        {
            TimeSpan tsAdmissionInterval = TimeSpan.Zero;

            // While the job is running, the admission period equals the operation timeout. Once
            // completion is signalled it is zero.
            if (asyncResult != null && !asyncResult.m_asyncWaitHandle.WaitOne(1))
                tsAdmissionInterval = TimeSpan.FromMilliseconds(timeout);

            return tsAdmissionInterval;
        }



        /// <summary>
        ///		Invoked when the job state reported as completed.
        /// </summary>
        protected void ReportAboutCompletion(Exception ex)
        {
            AsyncCallback callback = null;

            lock (syncObj)
            {
                // Only the first report counts. Later calls, including the thread's own final
                // report after an abort, do not replace the exception or invoke the callback
                // again.
                if (asyncResult.m_isCompleted)
                    return;

                m_exception = ex;

                asyncResult.m_isCompleted = true;
                asyncResult.m_asyncWaitHandle.Set();

                callback = this.callback;

                // DisposeTimer takes syncObj again. This works because Monitor locks are
                // re-entrant.
                DisposeTimer();
            }

            // The admission is released and the callback invoked outside the lock, so callback
            // code never runs while syncObj is held.
            StopAdmission();

            if (callback != null)
                callback(asyncResult);
        }

        /// <summary>
        ///		Invoked when the job state reported.
        /// </summary>
        protected void ReportProgressState()
        {
            ReportProgressState(asyncResult);
        }

        /// <summary>
        ///		Invoked when the job state reported.
        /// </summary>
        protected void ReportProgressState(AsyncResult asyncResult)
        {
            // This can run before completion, so the callback must check IsCompleted.
            if (callback != null)
                callback(asyncResult);
        }

        /// <summary>
        ///		Invoked when job timeout elapsed.
        /// </summary>
        protected void OnTimeout(Object state)
        {
            Abort(new TimeoutException("Timeout is elapsed."));
        }

        /// <summary>
        ///		Temination of the timer.
        /// </summary>
        protected void DisposeTimer()
        {
            lock (syncObj)
                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
        }

    }


    /// <summary>
    ///		Provides asynchronous call result.
    /// </summary>
    public class AsyncResult : IAsyncResult
    {
        #region IAsyncResult Members

        internal volatile object m_asyncState;
        internal System.Threading.EventWaitHandle m_asyncWaitHandle;
        internal volatile bool m_completedSynchronously;
        internal volatile bool m_isCompleted;

        /// <summary>
        ///		Constructor.
        /// </summary>
        public AsyncResult(object state)
        {
            m_asyncState = state;
            // Manual reset keeps the handle signalled after completion, so every waiter and every
            // later check sees it.
            m_asyncWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
            m_completedSynchronously = false;
            m_isCompleted = false;
        }

        /// <summary>
        ///		Constructor.
        /// </summary>
        public AsyncResult() : this(null)
        {
        }

        object IAsyncResult.AsyncState
        {
            get { return m_asyncState; }
        }

        System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get	{ return m_asyncWaitHandle; }
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get { return m_completedSynchronously; }
        }

        bool IAsyncResult.IsCompleted
        {
            get { return m_isCompleted; }
        }

        #endregion

    }
}
