using BusLink2.Logic.Requests;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BusLink2.Logic
{
    /// <summary>
    /// The requests waiting for the dispatcher's worker. The priority lane is always served before
    /// the normal lane; in it a lower number goes first, requests of one priority go first in,
    /// first out, and a block queued together is served whole and in order.
    /// </summary>
    public static class RequestQueue
    {
        private class Block
        {
            public uint Priority;
            public Queue<Request> Requests;
            public bool Started;
        }

        private static readonly object _lock = new object();
        private static readonly LinkedList<Block> _priorityLane = new LinkedList<Block>();
        private static readonly LinkedList<Request> _normalLane = new LinkedList<Request>();

        /// <summary>Signalled whenever something is queued, to wake the worker.</summary>
        internal static readonly AutoResetEvent RequestAvailable = new AutoResetEvent(false);

        public static void enqueue(Request request)
        {
            enqueueMany(new[] { request });
        }

        public static void enqueueMany(Request[] requests)
        {
            lock (_lock)
            {
                foreach (Request request in requests)
                    _normalLane.AddLast(request);
            }
            RequestAvailable.Set();
        }

        public static void enqueuePrioritized(Request request, uint priority = 0)
        {
            enqueueManyPrioritized(new[] { request }, priority);
        }

        public static void enqueueManyPrioritized(Request[] requests, uint priority)
        {
            lock (_lock)
            {
                var block = new Block { Priority = priority, Requests = new Queue<Request>(requests) };
                // After every block of the same or a lower number, and never before a block that
                // has begun.
                LinkedListNode<Block> node = _priorityLane.Last;
                while (node != null && node.Value.Priority > priority && !node.Value.Started)
                    node = node.Previous;
                if (node == null)
                    _priorityLane.AddFirst(block);
                else
                    _priorityLane.AddAfter(node, block);
            }
            RequestAvailable.Set();
        }

        public static int getRequestCount()
        {
            lock (_lock)
            {
                return _normalLane.Count + _priorityLane.Sum(block => block.Requests.Count);
            }
        }

        /// <summary>Drops every queued request; their responses are ignored.</summary>
        public static void clear()
        {
            lock (_lock)
            {
                foreach (Request request in _normalLane.Concat(_priorityLane.SelectMany(block => block.Requests)))
                    request.ignore();
                _normalLane.Clear();
                _priorityLane.Clear();
            }
        }

        /// <summary>Takes every queued request, in the order they would be taken.</summary>
        internal static Request[] takeAll()
        {
            lock (_lock)
            {
                var taken = new List<Request>();
                for (Request request = dequeue(); request != null; request = dequeue())
                    taken.Add(request);
                return taken.ToArray();
            }
        }

        /// <summary>The request that would be taken next, or null.</summary>
        internal static Request peek()
        {
            lock (_lock)
            {
                return _priorityLane.Count > 0 ? _priorityLane.First.Value.Requests.Peek() : _normalLane.First?.Value;
            }
        }

        /// <summary>Takes the next request, or null when nothing is queued.</summary>
        internal static Request dequeue()
        {
            lock (_lock)
            {
                if (_priorityLane.Count > 0)
                {
                    Block block = _priorityLane.First.Value;
                    block.Started = true;
                    Request request = block.Requests.Dequeue();
                    if (block.Requests.Count == 0)
                        _priorityLane.RemoveFirst();
                    return request;
                }
                if (_normalLane.Count > 0)
                {
                    Request request = _normalLane.First.Value;
                    _normalLane.RemoveFirst();
                    return request;
                }
                return null;
            }
        }
    }
}
