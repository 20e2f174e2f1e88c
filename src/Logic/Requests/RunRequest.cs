/*
 * Drives an actuator in one direction by writing a run command to its RunAddress over and over.
 * The command is the offset for the chosen direction, plus the RunWithoutVirEosOffset bit for the
 * init directions or when init is set, plus a counter from 0 to 255 that wraps around. Each write
 * is retried up to NUM_TRIES times, padded to 30 ms and followed by intermediate dispatching. The
 * loop ends only by returning: with no response when dispatching returns false, or with a failure
 * response when every try of one write fails.
 */
using System;
using System.Threading;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
    public class RunRequest : Request
    {
        private IcLeftCommon _actuator;
        private PositionCommands m_direction;

        private bool m_init;

        /// <summary>
        /// Passed to dispatchIntermediateMs after each successful write.
        /// </summary>
        private const int INTERMEDIATE_DISPATCH_TIME = 350;

        public RunRequest(Action<Response> callback, IcLeftCommon actuator, PositionCommands direction, bool init = false)
          : base(callback, false)
        {
            this._actuator = actuator;
            this.m_direction = direction;
            this.m_init = init;
        }

        protected override void onExecute()
        {
            uint runValue;

            switch (this.m_direction)
            {
                case PositionCommands.Out:
                    runValue = this._actuator.RunOutOffset;
                    break;
                case PositionCommands.In:
                    runValue = this._actuator.RunInOffset;
                    break;
                case PositionCommands.RunToPos:
                    runValue = this._actuator.RunToPosOffset;
                    break;
                case PositionCommands.InitIn:
                    runValue = this._actuator.RunInOffset | this._actuator.RunWithoutVirEosOffset;
                    break;
                case PositionCommands.InitOut:
                    runValue = this._actuator.RunOutOffset | this._actuator.RunWithoutVirEosOffset;
                    break;
                default:
                    throw new ArgumentException("Invalid direction: " + this.m_direction.ToString());
            }

            // For InitIn and InitOut the bit is already set, so ORing it again changes nothing.
            if (this.m_init)
            {
                runValue = this._actuator.RunWithoutVirEosOffset | runValue;
            }

            bool isRunning = true;
            while (isRunning)
            {
                // The counter i is added to the command so that consecutive writes differ; i runs
                // from 0 to 255 and starts over on the next pass of the while loop.
                for (uint i = 0; i < 256; i++)
                {
                    int linConfigResult = 0;
                    bool isSuccess = false;

                    for (uint j = 0; j < NUM_TRIES; j++)
                    {
                        // A false result here ends the request without a response, even before the
                        // first write of a value.
                        if (!this.dispatchIntermediate(j))
                        {
                            return;
                        }
                        DateTime now = DateTime.Now;
                        linConfigResult = DummyDevice.lin_SetLinConfig(this._actuator.RunAddress, runValue + i);
                        if (linConfigResult == 0)
                        {
                            // Each write is topped up to 30 ms: a write taking 12 ms sleeps 18 ms,
                            // and one taking 40 ms is capped at 30, so the sleep is 0.
                            int intervalMilliseconds = (int)(DateTime.Now - now).TotalMilliseconds;
                            if (intervalMilliseconds > 30)
                            {
                                intervalMilliseconds = 30;
                            }
                            Thread.Sleep(30 - intervalMilliseconds);
                            if (!this.dispatchIntermediateMs(INTERMEDIATE_DISPATCH_TIME))
                            {
                                return;
                            }
                            isSuccess = true;
                            break;
                        }
                    }
                    if (!isSuccess)
                    {
                        // Reports the last driver result after NUM_TRIES failed writes of the same
                        // counter value.
                        this.setResponse(null, false, linConfigResult);
                        return;
                    }
                }
            }

            this.setResponse(null, true, 0);
        }

        public override string ToString()
        {
            string actionDirectionString = "";
            switch (m_direction)
            {
                case PositionCommands.Out:
                    actionDirectionString = "out";
                    break;
                case PositionCommands.In:
                    actionDirectionString = "in";
                    break;
                case PositionCommands.RunToPos:
                    actionDirectionString = "to position";
                    break;
                default:
                    actionDirectionString = "unknown (" + this.m_direction.ToString() + ")";
                    break;
            }
          return "RunRequest - " + this._actuator.getType().ToString() + " " + (this.m_init ? "Initialize " : "Run ") + actionDirectionString + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
