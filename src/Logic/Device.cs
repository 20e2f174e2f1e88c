/*
 * Static connection controller that turns UI actions into prioritized requests on the shared
 * RequestQueue and reports outcomes through static events. FindDevices, Identify, Connect,
 * Disconnect and CancelConnection each build a request whose callback runs when its response
 * arrives. A verified connect response goes to DeviceConnected, which loads the device's parameter
 * INI file, builds the matching actuator and raises OnConnect. The private _isConnected flag is
 * set in DeviceConnected and cleared on a verified disconnect response; while it is set, discovery
 * is skipped and Identify or Connect throw.
 */
using System;
using BusLink2.Logic;
using BusLink2.Logic.Requests;

namespace BusLink2.Logic
{
    public static class Device
    {
        private const int TRY_CONNECT_TIMEOUT = 50;

        public static event Action<Actuator, String> OnConnect;
        public static event Action OnDisconnect;

        public static event Action<String[]> OnFoundDevices;

        public static event Action<Response.ErrorCode> OnConnectionFailed;

        private static Request connectRequest;

        private static bool _isConnected = false;

        /// <summary>
        /// Does nothing while connected; otherwise asks for the reachable device names and raises
        /// OnFoundDevices only if the response passes RequestManager.VerifyResponse.
        /// </summary>
        private static void FindDevices()
        {
            if (IsConnected()) return;

            Request request = new FindDevicesRequest(response =>
            {
                if (!RequestManager.VerifyResponse(response)) return;

                var deviceNames = (String[])response.getObject();

                OnFoundDevices?.Invoke(deviceNames);
            });

            RequestQueue.enqueuePrioritized(request);
        }

        /// <summary>
        /// Throws before queueing anything on a null argument or an existing connection; the
        /// callback later receives null for a canceled request, true for a response without error
        /// and false otherwise.
        /// </summary>
        public static void Identify(Action<bool?> callback, String address)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (address == null)
                throw new ArgumentNullException(nameof(address));

            if (IsConnected())
                throw new InvalidOperationException("Already connected to a device");

            Request request = new IdentifyDeviceRequest(response =>
            {
                if (response.wasCanceled())
                {
                    callback.Invoke(null); // will not receive an error message if it was canceled
                    return;
                }

                // A response that was not canceled reports whether it succeeded.
                callback.Invoke(!response.hasError());
            }, address);

            RequestQueue.enqueuePrioritized(request);
        }

        public static void Connect(String address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));

            if (IsConnected())
                throw new InvalidOperationException("Already connected to a device");

            // Kept in a field so CancelConnection can cancel this particular attempt.
            connectRequest = new ConnectDeviceRequest(response =>
            {
                if (!RequestManager.VerifyResponse(response))
                {
                    // Canceled attempts end silently; every other rejected response raises
                    // OnConnectionFailed with its error code.
                    if (response.getErrorCode() != Response.ErrorCode.CANCELED)
                    {
                        OnConnectionFailed?.Invoke(response.getErrorCode());
                    }

                    return;
                }

                DeviceConnected((ConnectedDeviceInfo)response.getObject(), address);
            }, address);
            RequestQueue.enqueuePrioritized(connectRequest);
        }

        /// <summary>
        /// Depends on an earlier Connect call, because it calls cancel on the stored
        /// connectRequest.
        /// </summary>
        public static void CancelConnection()
        {
            connectRequest.cancel();

            // Send one request to get to the top of the queue, so the response can be received
            Request request = new CancelConnectRequest(response =>
            { });
            RequestQueue.enqueuePrioritized(request);
        }

        public static void RefreshDevices()
        {
            if (IsConnected()) return;

            FindDevices();
        }

        /// <summary>
        /// async void, so callers cannot await it. Any running actuator is stopped before the
        /// disconnect request is queued. The callback gets null when the response fails
        /// verification, which leaves _isConnected unchanged, or true after the state is cleared
        /// and OnDisconnect is raised.
        /// </summary>
        public static async void Disconnect(Action<bool?> callback)
        {
            if (actuator != null)
            {
                await actuator.StopRun();
            }

            Request request = new DisconnectDeviceRequest(response =>
            {
                if (!RequestManager.VerifyResponse(response))
                {
                    callback.Invoke(null);
                    return;
                }

                _isConnected = false;

                // Timeout state is reset before listeners hear about the disconnect.
                RequestManager.ResetTimeouts();

                OnDisconnect?.Invoke();

                callback.Invoke(true);
            });

            RequestQueue.enqueuePrioritized(request);
        }

        /// <summary>
        /// Only starts device discovery. When connected, it disconnects first and calls FindDevices
        /// from the disconnect callback whatever the outcome. Results arrive through
        /// OnFoundDevices; callback is only checked for null.
        /// </summary>
        public static void TryConnect(Action<bool?> callback, Action<string, bool> progressCallback = null)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            if (IsConnected()) Disconnect(b => FindDevices());
            else FindDevices();
        }

        public static bool IsConnected()
        {
            return _isConnected;
        }

        private static Actuator actuator;
        /// <summary>
        /// Reached only with a verified connect response. A null deviceInfo raises UNKNOWN_DEVICE;
        /// otherwise the parameter INI file must load before an actuator is built.
        /// </summary>
        private static void DeviceConnected(ConnectedDeviceInfo deviceInfo, String address)
        {
            _isConnected = true;
            if (deviceInfo != null)
            {
                try
                {
                    deviceInfo.IniFile = new IniFile(deviceInfo.IniFileName, IniType.PARAMETER);
                }
                catch (Exception) // file not found
                {
                    // IsBasic decides which missing-file error the listeners receive.
                    if (deviceInfo.IsBasic)
                    {
                        OnConnectionFailed?.Invoke(Response.ErrorCode.BASIC_INI_FILE_MISSING);
                    }
                    else
                    {
                        OnConnectionFailed?.Invoke(Response.ErrorCode.INI_FILE_MISSING);
                    }

                    return;
                }

                // Reset before the type switch; only the IC, CAN and IO_LINK types assign an
                // actuator.
                actuator = null;
                switch (deviceInfo.type)
                {
                    case ActuatorType.IC:
                        actuator = new ICActuator(deviceInfo);
                        break;
                    case ActuatorType.CAN:
                        actuator = new CanActuator(deviceInfo);
                        break;
                    case ActuatorType.IO_LINK:
                        actuator = new IoLinkActuator(deviceInfo);
                        break;
                }

                // Runs before OnConnect, so handlers receive an actuator whose configuration read
                // has already been issued.
                actuator.ReadConfigurationParameters(); // call it here - this is here for a reason

                OnConnect?.Invoke(actuator, address);
                return;
            }

            OnConnectionFailed?.Invoke(Response.ErrorCode.UNKNOWN_DEVICE);
        }
    }
}
