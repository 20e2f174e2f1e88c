/*
 * Opens a USB2LIN device by address and keeps trying until an actuator reports its hardware id,
 * then turns that id into a ConnectedDeviceInfo. onExecute runs the steps in order: open the
 * device, take the actuator out of boot mode if needed, enable sync, then loop. Each loop pass
 * sends a buslink enable frame, tries lin_ConnectAnyLinConfig and toggles the control link before
 * the next attempt. A helper that fails sets its own failure response and returns false, which
 * stops onExecute; success is set only in tryIcCan, and a cancelled connect returns with no
 * response.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BusLink2.Data;
using BusLink2.Properties;
using static System.DateTime;
using static System.Text.Encoding;
using static System.Threading.Thread;

namespace BusLink2.Logic.Requests
{
    public class ConnectedDeviceInfo
    {
        public ActuatorType type { get; set; }

        public bool IsBasic { get; set; }

        public string Name { get; set; }

        public string ConfigName { get; set; }

        public string IniFileName { get; set; }

        public IniFile IniFile { get; set; }
    }

    public class ConnectDeviceRequest : Request
    {
        private string m_address;

        /// <summary>
        /// Built from the process's current directory at the time the request is created, so ini
        /// paths depend on that directory.
        /// </summary>
        private readonly string INI_PATH = Path.Combine(Directory.GetCurrentDirectory(), "Resources", "INI files");

        public ConnectDeviceRequest(Action<Response> callback, string address)
          : base(callback, true)
        {
            this.m_address = address;
        }

        protected override void onExecute()
        {
            if (!tryUsb2LinConnect())
            {
                return;
            }

            if (isInBootMode())
            {
                if (!setInRunMode())
                {
                    return;
                }
            }

            U2lDriver.lin_UseSync(1);
            // This loop ends when tryIcCan succeeds or the connect is cancelled.
            while (true)
            {
                if (isCanceled())
                {
                    return;
                }
                sendBuslinkEnable();

                if (tryIcCan())
                {
                    return;
                }

                // Runs only after a failed tryIcCan, before the next round starts.
                setHB_04();
            }
        }

        private bool isInBootMode()
        {
            byte[] linData = new byte[128];
            U2lDriver.u2l_SetUsageOfControlLink(5);
            // Try 3 times - it seems that the first attempt can fail without the actuator actually being in boot mode
            for (int i = 0; i < 3; i++)
            {
                // The first byte is set again on each try because u2l_GetData writes its answer
                // into the same buffer.
                linData[0] = 127;
                short dataLength = U2lDriver.u2l_SetData(linData, 1);
                Sleep(10);
                if (dataLength == 0)
                {
                    continue;
                }
                dataLength = U2lDriver.u2l_GetData(linData);
                // The checked byte sits 129 bytes before the end of the returned data, so a length
                // of 129 checks linData[0]; either of the two values there means boot mode.
                if (dataLength >= 129 && (linData[dataLength - 129] == 121 || linData[dataLength - 129] == 31))
                {
                    return true;
                }
            }
            return false;
        }

        private bool setInRunMode()
        {
            U2lDriver.st_RunMode();
            int linConfigToRunResult = 0;
            // After st_RunMode the actuator gets up to 10 connect attempts 100 ms apart, about one
            // second in total; only the last result is reported on failure.
            for (int i = 0; i < 10; ++i)
            {
                Thread.Sleep(100);
                linConfigToRunResult = U2lDriver.lin_ConnectLinConfig(ASCII.GetBytes("LA35BUS"), ASCII.GetBytes("LA36BUS"));
                if (linConfigToRunResult == 0)
                {
                    return true;
                }
            }
            this.setResponse(0U, false, linConfigToRunResult);
            return false;
        }

        private bool tryUsb2LinConnect()
        {
            byte[] addressBytes = System.Text.Encoding.ASCII.GetBytes(this.m_address);
            for (uint i = 0; i < NUM_TRIES; ++i)
            {
                // Any open handle is closed first and the driver gets 150 ms before each open, so
                // every try starts from a closed device.
                U2lDriver.u2l_CloseDevice();
                Thread.Sleep(150);
                if (U2lDriver.u2l_OpenSpecificDevice(addressBytes) == 1)
                    return true;
            }
            // After NUM_TRIES failed opens, the response carries U2L_OPEN_DEVICE_ERROR rather than
            // a driver code.
            this.setResponse(null, false, (int)Response.ErrorCode.U2L_OPEN_DEVICE_ERROR);
            return false;
        }

        private bool tryIcCan()
        {
            Thread.Sleep(50);
            byte[] response = new byte[16];
            int linConfigResult = DummyDevice.lin_ConnectAnyLinConfig(response, 1);
            DebugPrinter.PrintEventMessage(string.Format("r={0}, buf={1}", linConfigResult, System.Text.Encoding.ASCII.GetString(response)), ConsoleColor.Black);
            if (linConfigResult == 0 && response[0] == 'L' && response[1] == 'A')
            {
                string hardwareId = System.Text.Encoding.ASCII.GetString(response);
                // new char[1] holds a single '\0', so this strips the zero padding of the 16-byte
                // buffer; a 7-character id followed by nine zero bytes becomes the 7-character
                // string.
                hardwareId = hardwareId.TrimEnd(new char[1]);
                // An id that matches none of getDeviceInfo's patterns still gives a success
                // response, with a null info object.
                this.setResponse(getDeviceInfo(hardwareId), true, 0);
                return true;
            }
            return false;
        }

        private void setHB_04()
        {
            Thread.Sleep(50);
            // Control link usage is held at 4 for Settings.Default.LinLowTime, then set to 7.
            U2lDriver.u2l_SetUsageOfControlLink(4);
            Thread.Sleep(Settings.Default.LinLowTime);
            U2lDriver.u2l_SetUsageOfControlLink(7);
        }

        private void sendBuslinkEnable()
        {
            Thread.Sleep(50);
            BuslinkEnabler.Instance.SendFrame();
        }

        private ConnectedDeviceInfo getDeviceInfo(string hardwareId)
        {
            // Stored globally before the type is decided, so it is set even when no pattern
            // matches.
            GlobalData.HardwareId = hardwareId;
            // The patterns are not anchored and are tried in the order IC, CA, IO. Name keeps the
            // first four characters and adds a suffix, so an id starting "LA36CA" is named
            // "LA36CAN", and IsBasic is set by a trailing "B".
            if (Regex.IsMatch(hardwareId, "LA[0-9]{2}IC"))
                return new ConnectedDeviceInfo()
                {
                    type = ActuatorType.IC,
                    IsBasic = hardwareId.EndsWith("B"),
                    ConfigName = hardwareId,
                    Name = hardwareId.Substring(0, 4) + "IC",
                    IniFileName = Path.Combine(this.INI_PATH, "IC", string.Format("{0}.ini", hardwareId))
                };
            if (Regex.IsMatch(hardwareId, "LA[0-9]{2}CA"))
                return new ConnectedDeviceInfo()
                {
                    type = ActuatorType.CAN,
                    IsBasic = hardwareId.EndsWith("B"),
                    ConfigName = hardwareId,
                    Name = hardwareId.Substring(0, 4) + "CAN",
                    IniFileName = Path.Combine(this.INI_PATH, "Can", string.Format("{0}.ini", hardwareId))
                };
            if (Regex.IsMatch(hardwareId, "LA[0-9]{2}IO"))
                return new ConnectedDeviceInfo()
                {
                    type = ActuatorType.IO_LINK,
                    IsBasic = hardwareId.EndsWith("B"),
                    ConfigName = hardwareId,
                    Name = hardwareId.Substring(0, 4) + "IO-link",
                    IniFileName = Path.Combine(this.INI_PATH, "Can", string.Format("{0}.ini", hardwareId))
                };
            return null;
        }

        public override string ToString()
        {
          return "ConnectDeviceRequest - " + this.m_address + " {" + this.GetHashCode().ToString() + "}";
        }
    }
}
