using BusLink2.Logic.Requests;
using System;
using System.Collections.Generic;
using BusLink2.Logic;

namespace BusLink2.Logic
{
	public static class RequestManager
	{
		// Number of potentially legitimate timeouts.
		// To be potentially legitimate, any non-timeout response
		// is needed to reset the count
		private static int _numConsecutiveTimeouts = 0;

		// After 3 consecutive timeouts, the connection is considered unstable.
		static readonly int UNSTABLE_THRESHOLD = 3;

		// The initialization function to setup the RequestManager and all associated components
		public static void initialize()
		{
			CommunicationMonitor.start();

			RequestDispatcher.setVerbose(true);
			RequestDispatcher.start();
		}

		// The deinitialization function to shut down the RequestManager and all associated components
		public static void deinitialize()
		{
			// Dispatching stops before the communication monitor, reversing the start order.
			RequestDispatcher.stop(false);

			CommunicationMonitor.stop();
		}

		private static ConnectionState connectionState;

		public static event Action<ConnectionState> ConnectionStateUpdated;

		public static void ConnectionEstablished()
		{
			connectionState = ConnectionState.OK;

			ConnectionStateUpdated?.Invoke(connectionState);
		}

		public static void ActivateCfg()
		{
			connectionState = ConnectionState.ACTIVATING_CFG;

			ConnectionStateUpdated?.Invoke(connectionState);
		}


		public static void Disconnected()
		{
			connectionState = ConnectionState.DISCONNECTED;

			ConnectionStateUpdated?.Invoke(connectionState);
		}

		/// <summary>
		/// Verify the response.  Back off when apropriate if a timeout occures.
		/// This is typically called when the request has been marked as done.
		/// This will print error messages when appropriate in case of a poor or missing response.
		/// </summary>
		/// <param name="response"></param>
		/// <returns>Returns True if a request may continue or False if it should be backed off</returns>
		public static bool VerifyResponse(Response response)
		{
			Response.ErrorCode errorCode = response.getErrorCode();
			bool shouldContinue = true;

			if (errorCode == Response.ErrorCode.NO_ERROR)
			{
				// Any success ends a run of timeouts. It returns the state to OK only from
				// activating or unstable; other states are left as they are.
				_numConsecutiveTimeouts = 0;
				if (connectionState == ConnectionState.ACTIVATING_CFG || connectionState == ConnectionState.UNSTABLE)
				{
					connectionState = ConnectionState.OK;

					ConnectionStateUpdated?.Invoke(connectionState);
				}
			}
			else
			{
				// Errors during configuration activation are not reported and do not stop the
				// sequence.
				if (connectionState != ConnectionState.ACTIVATING_CFG)
				{
					// Only negative error codes are reported and counted.
					if (errorCode < Response.ErrorCode.NO_ERROR)
					{
						ReportError(response);
					}

					// Something went wrong, don't continue with next
					shouldContinue = false;
				}
			}

			return shouldContinue;
		}

		public static void ReportError(Response response)
		{
			DebugPrinter.PrintEventMessage($"Request Error: {response.getRequest().ToString()} - errorCode={response.getErrorCode()}", ConsoleColor.Black);

				if (response.getErrorCode() == Response.ErrorCode.ERROR_READ_TIMEOUT)
				{
					_numConsecutiveTimeouts++;
				}

				// We have missed too many replies in a row, let's back off completely.
				if (_numConsecutiveTimeouts >= Properties.Settings.Default.FailedRequests)
				{
					_numConsecutiveTimeouts = 0;
					
					ConnectionFailingHandler?.Invoke();

					try
					{
						Device.Disconnect((b) =>
						{
							Disconnected();
						});
					}
					catch (InvalidOperationException)
					{
						// If this exception is thrown, the interface wasn't present, and thus,
						// have already "disconnected". We can safely ignore this exception.
					}
				}
				else if (_numConsecutiveTimeouts >= UNSTABLE_THRESHOLD && connectionState == ConnectionState.OK)
				{
					connectionState = ConnectionState.UNSTABLE;
					ConnectionStateUpdated?.Invoke(connectionState);
				}
		}

		public static void ResetFailedRequestsCounter()
		{
			_numConsecutiveTimeouts = 0;
		}
		public static void ResetTimeouts()
		{
			_numConsecutiveTimeouts = 0;
		}

		public static event Action ConnectionFailingHandler;

		public static void ClearAllRequests()
		{
			RequestQueue.clear();
			// The queue is cleared first so the cancelled dispatcher does not pick up queued
			// requests.
			RequestDispatcher.cancel(true);
		}

		public static void EnqueueFunction(Action<bool> function)
		{
			RequestQueue.enqueue(new FunctionRequest(function));
		}

		public static void PrintRequestEvent(string message, Request request)
		{
			DebugPrinter.PrintEventMessage($"{message}: {request} ({request.GetType().Name})", ConsoleColor.Red);
		}

		public static void PrintRequestQueue(LinkedList<Request> queue)
		{
		}
	}
}
