using BusLink2.Logic.Requests;
using System;
using System.Threading;

namespace BusLink2.Logic
{
    /// <summary>
    /// Runs the queued requests one at a time on one worker thread. A long request hands the
    /// worker to short ones between its steps (dispatchIntermediateRequest). Cancelling is
    /// cooperative: the request is told through Request.cancel() and checks isCanceled().
    /// </summary>
    public static class RequestDispatcher
    {
        private static Thread _thread;
        private static volatile bool _isRunning;
        private static volatile bool _isWaiting = true;
        private static volatile bool _verbose;
        private static volatile Request _currentRequest;
        private static Request[] _queuedAtStop = new Request[0];
        private static long _lastTimestampTicks = DateTime.Now.Ticks;

        public static void start()
        {
            if (_thread != null && _thread.IsAlive)
                return;
            _isRunning = true;
            // A foreground thread, so the process lets it finish the requests queued at stop.
            _thread = new Thread(threadFunction) { IsBackground = false, Name = "RequestDispatcher" };
            _thread.Start();
        }

        /// <summary>
        /// Stops the worker after its current request and the requests queued by now (such as a
        /// stop and a disconnect); later ones are not run. wait blocks until it has ended.
        /// </summary>
        public static void stop(bool wait)
        {
            if (_isRunning)
                _queuedAtStop = RequestQueue.takeAll();
            _isRunning = false;
            RequestQueue.RequestAvailable.Set();
            if (wait && _thread != null && _thread != Thread.CurrentThread)
                _thread.Join();
        }

        /// <summary>
        /// Cancels the request being executed; wait blocks until the worker is idle again.
        /// </summary>
        public static void cancel(bool wait)
        {
            Request request = _currentRequest;
            if (request == null)
                return;
            if (!_isWaiting)
                request.cancel();
            while (wait && !_isWaiting && _currentRequest == request && _thread != Thread.CurrentThread)
                Thread.Sleep(1);
        }

        public static Request getCurrentRequest() => _currentRequest;

        public static bool isWaiting() => _isWaiting;

        public static DateTime getLastTimestamp() => new DateTime(Interlocked.Read(ref _lastTimestampTicks));

        public static void setVerbose(bool verbose)
        {
            _verbose = verbose;
        }

        /// <summary>
        /// Called on the worker by a long request between its steps. Returns -1 when the caller
        /// was cancelled or the next request is not fast (the caller should yield to it), 0 when
        /// nothing is queued, and 1 when one fast request was executed.
        /// </summary>
        public static int dispatchIntermediateRequest(Request caller)
        {
            if (caller.isCanceled())
                return -1;
            Request next = RequestQueue.peek();
            if (next == null)
                return 0;
            if (!next.isFast())
                return -1;
            Request request = RequestQueue.dequeue();
            if (request == null)
                return 0;
            execute(request);
            _currentRequest = caller;
            return 1;
        }

        private static void threadFunction()
        {
            while (_isRunning)
            {
                Request request = RequestQueue.dequeue();
                if (request == null)
                {
                    RequestQueue.RequestAvailable.WaitOne(100);
                    continue;
                }
                _isWaiting = false;
                execute(request);
                _currentRequest = null;
                _isWaiting = true;
            }
            foreach (Request request in _queuedAtStop)
                execute(request);
            _currentRequest = null;
        }

        private static void execute(Request request)
        {
            _currentRequest = request;
            Interlocked.Exchange(ref _lastTimestampTicks, DateTime.Now.Ticks);
            if (_verbose)
                RequestManager.PrintRequestEvent("Dispatching", request);
            try
            {
                request.execute();
            }
            catch (Exception exception)
            {
                DebugPrinter.PrintEventMessage($"Request failed: {request} - {exception.Message}", ConsoleColor.Red);
            }
            // A cancelled request that gave no answer still gets one, so its waiter and a
            // repeater can go on.
            if (request.isCanceled() && !request.isResponseAvailable() && !request.isResponseRead())
                request.setCancelResponse();
        }
    }
}
