/*
 * Holds the request queue for a given number of milliseconds, either by sleeping in slices or by
 * calling dispatchIntermediate again and again, and then reports success.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace BusLink2.Logic.Requests
{
    public class BlockingRequest : Request
    {
        private bool m_allowIntermediate;
        private uint m_ms;

        public BlockingRequest(System.Action<Response> callback, uint ms, bool allowIntermediate = false)
          : base(callback, false)
        {
            this.m_allowIntermediate = allowIntermediate;
            this.m_ms = ms;
        }

        protected override void onExecute()
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            // The wait is measured by the stopwatch, so the total time does not depend on how long
            // each pass takes.
            while (timer.ElapsedMilliseconds < this.m_ms)
            {
                // Without intermediate dispatch each pass sleeps a tenth of m_ms, at least 1 ms.
                // For example, 500 ms gives 50 ms slices, while 5 ms gives 0.5, which truncates to
                // 0 and is raised to 1.
                if (this.m_allowIntermediate)
                {
                    // When dispatchIntermediate returns false, the request ends early without a
                    // response.
                    if (!this.dispatchIntermediate(1U))
                    {
                        timer.Stop();
                        return;
                    }
                }
                else
                    Thread.Sleep(Math.Max(1, (int)(this.m_ms * 0.1)));
            }
            timer.Stop();
            this.setResponse(null, true, 0);
        }

        public override string ToString()
        {
          return "BlockingRequest - " + this.m_ms.ToString() + " ms {" + this.GetHashCode().ToString() + "}";
        }
    }
}
