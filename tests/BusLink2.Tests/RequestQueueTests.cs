/*
 * Tests the static RequestQueue and RequestDispatcher. The queue has a plain lane and a priority
 * lane; requests in the priority lane are ordered by number and then by arrival, and blocks queued
 * together are served whole once begun. The tests also cover clearing, stopping the dispatcher,
 * and intermediate dispatch. Each test clears the queue first because its state is static. drain
 * takes everything out in serving order.
 */
using BusLink2.Logic;
using BusLink2.Logic.Requests;
using System.Threading;
using Xunit;

namespace BusLink2.Tests
{
    [Collection("RequestQueue")]
    public class RequestQueueTests
    {
        /// <summary>
        /// These requests are never run here; they serve only as identities for checking the order.
        /// </summary>
        private static Request request() => new BlockingRequest(response => { }, 1);

        private static Request[] drain() => RequestQueue.takeAll();

        /// <summary>Holds the worker until its gate opens, and tells whether it ran.</summary>
        private class Probe : Request
        {
            /// <summary>
            /// The gate starts open, so a Probe runs straight through unless a test resets the gate
            /// first.
            /// </summary>
            public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
            public volatile bool Ran;

            public Probe() : base(null, false) { }

            protected override void onExecute()
            {
                Gate.Wait();
                Ran = true;
            }
        }

        [Fact]
        public void PriorityLaneGoesFirstLowerNumberFirstInOrderOfArrival()
        {
            RequestQueue.clear();
            Request get = request(), set = request(), monitor = request(), position = request(),
                run = request(), stop = request(), secondMonitor = request();

            // stop, queued with no number, comes before run at 1. The two requests at 3 keep their
            // arrival order, and the plain-lane get and set follow all prioritized requests in the
            // order they came.
            RequestQueue.enqueue(get);
            RequestQueue.enqueuePrioritized(monitor, 3);
            RequestQueue.enqueuePrioritized(position, 2);
            RequestQueue.enqueue(set);
            RequestQueue.enqueuePrioritized(run, 1);
            RequestQueue.enqueuePrioritized(secondMonitor, 3);
            RequestQueue.enqueuePrioritized(stop);

            Assert.Equal(7, RequestQueue.getRequestCount());
            Assert.Equal(new[] { stop, run, position, monitor, secondMonitor, get, set }, drain());
            Assert.Equal(0, RequestQueue.getRequestCount());
        }

        [Fact]
        public void ABlockIsServedWholeAndInOrder()
        {
            RequestQueue.clear();
            Request stop = request(), wait = request(), run = request(), urgent = request(), later = request();

            // Once the first request of the block is taken, the rest of the block goes next:
            // urgent at 0 waits behind wait and run, and later at 1 follows urgent.
            RequestQueue.enqueueManyPrioritized(new[] { stop, wait, run }, 1);
            Assert.Same(stop, RequestQueue.dequeue());
            // The block has begun: a lower number waits until it is done.
            RequestQueue.enqueuePrioritized(urgent, 0);
            RequestQueue.enqueuePrioritized(later, 1);

            Assert.Equal(new[] { wait, run, urgent, later }, drain());
        }

        [Fact]
        public void AWaitingBlockLetsALowerNumberPass()
        {
            RequestQueue.clear();
            Request stop = request(), run = request(), urgent = request();

            // The block has not started yet, so urgent at 0 is served before all of it.
            RequestQueue.enqueueManyPrioritized(new[] { stop, run }, 1);
            RequestQueue.enqueuePrioritized(urgent, 0);

            Assert.Equal(new[] { urgent, stop, run }, drain());
        }

        [Fact]
        public void AStoppedDispatcherRunsWhatWasQueuedAndNothingLater()
        {
            RequestQueue.clear();
            Probe running = new Probe(), disconnect = new Probe(), late = new Probe();
            // With its gate closed, running holds the dispatcher busy. disconnect is queued before
            // stop(false) and late after it; the asserts expect only disconnect to run once the
            // gate opens.
            running.Gate.Reset();
            RequestDispatcher.start();
            RequestQueue.enqueue(running);
            SpinWait.SpinUntil(() => RequestDispatcher.getCurrentRequest() == running, 5000);

            RequestQueue.enqueuePrioritized(disconnect);
            RequestDispatcher.stop(false);
            RequestQueue.enqueuePrioritized(late);
            running.Gate.Set();
            RequestDispatcher.stop(true);

            Assert.True(disconnect.Ran);
            Assert.False(late.Ran);
            // The queue is cleared so that late, which never ran, is not left for other tests.
            RequestQueue.clear();
        }

        [Fact]
        public void ClearDropsBothLanes()
        {
            RequestQueue.clear();
            // Both lanes are filled, and after clear the count is 0 and dequeue gives null.
            RequestQueue.enqueueMany(new[] { request(), request() });
            RequestQueue.enqueuePrioritized(request(), 2);

            RequestQueue.clear();

            Assert.Equal(0, RequestQueue.getRequestCount());
            Assert.Null(RequestQueue.dequeue());
        }

        [Fact]
        public void ALongRequestYieldsToASlowRequestAndWaitsOnAnEmptyQueue()
        {
            RequestQueue.clear();
            Request running = request(), stop = request();

            // With the queue empty, intermediate dispatch returns 0. With a prioritized request
            // waiting it returns -1 and leaves that request queued, so the next dequeue gives
            // stop.
            Assert.Equal(0, RequestDispatcher.dispatchIntermediateRequest(running));

            RequestQueue.enqueuePrioritized(stop);
            Assert.Equal(-1, RequestDispatcher.dispatchIntermediateRequest(running));
            Assert.Same(stop, RequestQueue.dequeue());
        }
    }
}
