/*
 * Runs one static background thread. Every MONITOR_INTERVAL ms it logs when the request queue
 * holds more than NUM_REQUEST_TRIGGER requests. When the dispatcher is not waiting and its current
 * request started more than MAX_REQUEST_TIME ms ago, it logs that request, resets it and cancels
 * it. start and stop only toggle a volatile flag that the loop reads, and the private constructor
 * prevents instances.
 */
using BusLink2.Logic.Requests;
using BusLink2.View;
using System;
using System.Threading;

namespace BusLink2.Logic
{
    public class CommunicationMonitor
    {
        public const int MONITOR_INTERVAL = 100; //Monitor checks every 100 ms if MAX_REQUEST_TIME is reached
        public const int POSITION_INTERVAL = 50; //Default position monitor interval is 50 ms
        private const int NUM_REQUEST_TRIGGER = 200; //Monitor raises an event when there are more than NUM_REQUESTS_TRIGGER Requests in the RequestQueue
        private const int MAX_REQUEST_TIME = Int32.MaxValue; //max time a request may run in milliseconds

        private static volatile bool g_isRunning;
        private static Thread g_thread;

        private CommunicationMonitor()
        {
        }

        /// <summary>
        /// Creates a new thread on every call. The flag is set before Start, so the loop's first
        /// check already sees true. Always returns true.
        /// </summary>
        public static bool start()
        {
            //Start monitoring Thread
            g_thread = new Thread(new ThreadStart( threadFunction ));
            g_isRunning = true;
            g_thread.Start();

            return true;
        }

        /// <summary>
        /// Clears the flag without joining the thread, so the loop ends within one sleep of up to
        /// MONITOR_INTERVAL ms. Returns false if the flag was already clear.
        /// </summary>
        public static bool stop()
        {
            //Stop monitoring Thread
            if (!g_isRunning)
            {
                return false;
            }
            g_isRunning = false;

            return true;
        }

        private static void threadFunction()
        {
            try
            {
                while (g_isRunning)
                {
                    //Check if too many Requests are in RequestQueue
                    if (RequestQueue.getRequestCount() > NUM_REQUEST_TRIGGER)
                    {
                        handleCongestion();
                    }

                    //Check if current Request is running too long
                    bool waiting = RequestDispatcher.isWaiting();
                    DateTime requestStartTimestamp = RequestDispatcher.getLastTimestamp();
                    DateTime now = DateTime.Now;
                    if (!waiting && now.Subtract(requestStartTimestamp).TotalMilliseconds > MAX_REQUEST_TIME)
                    {
                        Request faultyRequest = RequestDispatcher.getCurrentRequest();
                        if (faultyRequest != null)
                        {
                            // The request stays locked while it is logged, reset and cancelled,
                            // and is unlocked afterwards.
                            faultyRequest.setLock(true);
                            handleBlocking(faultyRequest);
                            faultyRequest.setLock(false);
                        }
                    }
                    Thread.Sleep(MONITOR_INTERVAL);
                }
            }
            catch (ThreadInterruptedException)
            {

            }
        }

        private static void handleCongestion()
        {
            DebugPrinter.PrintEventMessage("Request Queue is congested: " + RequestQueue.getRequestCount().ToString() + " requests", ConsoleColor.Black);
        }

        private static void handleBlocking(Request faultyRequest)
        {
            DebugPrinter.PrintEventMessage("############ BLOCKING REQUEST ############", ConsoleColor.Black);
            DebugPrinter.PrintEventMessage("-- Request ------------------------------", ConsoleColor.Black);
            DebugPrinter.PrintEventMessage(faultyRequest.ToString(), ConsoleColor.Black);
            DebugPrinter.PrintEventMessage("-- RequestQueue -------------------------", ConsoleColor.Black);
            DebugPrinter.PrintEventMessage("####################################", ConsoleColor.Black);

            faultyRequest.getResponse();

            // Abort device comunication
            faultyRequest.reset(true);
            faultyRequest.cancel();
        }
    }
}
