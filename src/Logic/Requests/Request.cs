/*
 * Base class for one device operation that a dispatcher runs through execute. The caller gets the
 * result either from a callback run on the WPF UI thread or by polling isResponseAvailable and
 * getResponse. A manual-reset wait handle gates both execute and setResponse, so cancel can hold
 * them while it changes state. Subclasses implement onExecute and end it by calling setResponse.
 * Reading a response clears it, and reset then lets the same instance run again.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace BusLink2.Logic.Requests
{
    public abstract class Request
    {
        private volatile bool m_isExecuting = false;
        private volatile bool m_isCanceled = false;
        private bool m_isFast;
        private Action<Response> m_callback;

        private volatile bool m_isResponseAvailable = false;
        private Response m_response = null;
        private volatile bool m_isResponseIgnored = false;
        private volatile bool m_isResponseRead = false;
        private volatile bool m_isLocked = false;

        /// <summary>
        /// The handle starts signaled, so execute and setResponse pass straight through unless
        /// cancel has reset it.
        /// </summary>
        private EventWaitHandle m_waitHandle = new EventWaitHandle(true, EventResetMode.ManualReset);

        protected const uint NUM_TRIES = 2;
        protected const int READ_CFG_NAME_TRIES = 10;
        protected const int TIME_AFTER_SET = 30;    // Time to advise bootscript in set range to leave play mode after set,

        protected abstract void onExecute();
        
        protected Request(Action<Response> callback, bool isFast)
        {
            m_callback = callback;
            m_isFast = isFast;
        }
        
        public bool isResponseAvailable()
        {
            return m_isResponseAvailable;
        }

        public bool isResponseRead()
        {
            return m_isResponseRead;
        }

        public Response getResponse()
        {
            // The response is copied out first because flagAsRead sets the field to null.
            Response ret = m_response;
            flagAsRead();
            return ret;
        }

        public void cancel()
        {
            // There is nothing to cancel once a response exists or has been read, and repeated
            // calls do nothing.
            if (m_isCanceled || m_isResponseAvailable || m_isResponseRead)
                return;

            m_isCanceled = true;
            // The lock stops reset from clearing state partway through unless it is forced. The
            // reset handle makes a concurrent setResponse wait until cancel is done.
            setLock(true);
            m_waitHandle.Reset();

            if (m_isExecuting)
            {
                if (RequestDispatcher.getCurrentRequest() == this)
                    RequestDispatcher.cancel(false);

                m_waitHandle.Set();
                // Previous line will cause the execute function to unlock, 
                // so the next dispatched request can be cleared without
                // having executed for real
            }
            else
            {
                m_waitHandle.Set();
                // A request that is not yet running gets its CANCELED response right away; a later
                // execute sees m_isCanceled and skips onExecute.
                setCancelResponse();
            }

            setLock(false);
        }

        public void ignore()
        {
            m_isResponseIgnored = true;
        }
        
        public override string ToString()
        {
            return "Request {" + GetHashCode() + "}";
        }

        public bool reset(bool force = false)
        {
            // The request can be reused only after its response has been read; otherwise, or while
            // it is locked without force, this returns false.
            if (!m_isResponseRead || (m_isLocked && !force))
                return false;

            m_isResponseRead = false;
            m_isResponseAvailable = false;
            m_response = null;
            m_isResponseIgnored = false;
            m_isExecuting = false;
            m_isCanceled = false;
            return true;
        }

        public void setLock(bool locked)
        {
            m_isLocked = locked;
        }
        
        public void execute()
        {
            if (m_isCanceled)
                return;
            m_isExecuting = true;
            onExecute();
            // This waits while a cancel is in progress, so execute does not return before cancel
            // finishes.
            m_waitHandle.WaitOne();
            m_isExecuting = false;
        }

        public bool isFast()
        {
            return m_isFast;
        }
        
        public void setCancelResponse()
        {
            // default "canceled by user, no value returned".
            setResponse(null, isOk: false, returnValue: (int)Response.ErrorCode.CANCELED);
        }
        
        protected void setResponse(object obj, bool isOk = true, int returnValue = 0)
        {
            m_waitHandle.WaitOne();
            
            // An ignored request discards its result by going straight to the read state.
            if (m_isResponseIgnored)
            {
                flagAsRead();
                return;
            }

            m_response = new Response(obj, isOk, returnValue, this);

            try
            {
                m_isResponseAvailable = true;
                if (m_response != null && m_callback != null)
                {
                    // Invoke runs the callback synchronously on the UI dispatcher. After that the
                    // response is flagged as read and cleared, so it can no longer be polled.
                    if (Application.Current != null)
                        Application.Current.Dispatcher.Invoke(m_callback, m_response);
                    flagAsRead();
                }
            }
            catch (ThreadAbortException)
            {
                if (m_response != null && m_callback != null && m_isResponseAvailable)
                    flagAsRead();
            }
        }

        public bool isCanceled()
        {
            return m_isCanceled;
        }

        protected bool dispatchIntermediate(uint count)
        {
            // Dispatches up to count intermediate requests. A return of 0 stops early with
            // success, while -1 or a cancel records the CANCELED response and returns false.
            for (uint i = 0; i < count; ++i)
            {
                int dispatchRet = RequestDispatcher.dispatchIntermediateRequest(this);
                if (dispatchRet == -1 || isCanceled())
                {
                    setCancelResponse();
                    return false;
                }

                if (dispatchRet == 0)
                    break;
            }
            return true;
        }

        protected bool dispatchIntermediateMs(int maxMs)
        {
            Stopwatch sw = new Stopwatch();
            Stopwatch rqSw = new Stopwatch();

            sw.Start();

            long requestMs = 0;
            int numRequests = 0;
            long totalMs = 0;
            while (totalMs < maxMs)
            {
                rqSw.Restart();
                int dispatchRet = RequestDispatcher.dispatchIntermediateRequest(this);
                requestMs = rqSw.ElapsedMilliseconds;
                // With maxMs 100 and requests of 30 ms each, totalMs becomes 60, 90 and then 120,
                // because the last request's time is added to the overall elapsed time. The loop
                // therefore stops after three dispatches.
                totalMs = sw.ElapsedMilliseconds + requestMs;
                numRequests++;

                if (dispatchRet == 0)
                    break;

                if (dispatchRet == -1)
                {
                    // Use case:
                    // RequestAll<StorageGetName> => Dispatches error popup since buslinx is not ready
                    // User clicks "retry" in the modal that appears as a result
                    // But the RequestAll is still waiting for the result of the previous dispatch, we must cancel it or it lags until the next buslinx update 
                    setCancelResponse();
                    return false;
                }
            }

            sw.Stop();
            rqSw.Stop();

            // A cancel that arrives while dispatching is acted on only after the loop ends.
            if (isCanceled())
            {
                setCancelResponse();
                return false;
            }

            return true;
        }
        
        private void flagAsRead()
        {
            // Clearing the availability flag and the stored response means each response can be
            // handed over only once.
            m_isResponseRead = true;
            m_isResponseAvailable = false;
            m_response = null;
        }
    }
}
