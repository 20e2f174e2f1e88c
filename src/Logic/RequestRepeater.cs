using BusLink2.Logic.Requests;
using System.Threading;

namespace BusLink2.Logic
{
    /// <summary>
    /// Queues the same request again at a fixed interval, once its last response was read. A
    /// priority of -1 uses the normal lane, any other the priority lane.
    /// </summary>
    public class RequestRepeater
    {
        private readonly object _lock = new object();
        private Timer _timer;
        private Request _request;
        private int _priority;

        public void start(Request request, uint intervalMs, int priority = -1)
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _request = request;
                _priority = priority;
                enqueue(request);
                _timer = new Timer(tick, request, intervalMs, intervalMs);
            }
        }

        public void stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
                _request?.ignore();
                _request = null;
            }
        }

        public bool isRunning()
        {
            lock (_lock)
            {
                return _timer != null;
            }
        }

        private void tick(object state)
        {
            lock (_lock)
            {
                // The tick is skipped while the last response is still unread.
                if (_timer == null || state != _request || !_request.reset())
                    return;
                enqueue(_request);
            }
        }

        private void enqueue(Request request)
        {
            if (_priority == -1)
                RequestQueue.enqueue(request);
            else
                RequestQueue.enqueuePrioritized(request, (uint)_priority);
        }
    }
}
