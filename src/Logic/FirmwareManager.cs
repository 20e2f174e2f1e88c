/*
 * Checks a hex-record firmware file, then programs or only verifies a device on a dedicated STA
 * thread. doFirmware checks every line's checksum, stops RequestManager, puts the device in boot
 * mode and starts the thread. The thread sets the bit rate and reads the device ID. It then
 * downloads or verifies, reporting percent through ProgressUpdate, returns the device to run mode
 * and shows a result dialog. Finally it disconnects and restarts RequestManager. FileName and
 * DoProgram must be set first. The thread is created once, so one instance can run one pass.
 */
using BusLink2.View;
using BusLink2.Data;
using System;
using System.IO;
using System.Threading;
using static BusLink2.Data.U2lDriver;

namespace BusLink2.Logic
{
    public class FirmwareManager
    {
        private Thread thread;
        public bool DoProgram { get; set; }
        public event Action<byte> ProgressUpdate;
        public string FileName { get; set; }

        public FirmwareManager()
        {
            thread = new Thread(threadFunction);
            thread.SetApartmentState(ApartmentState.STA);
        }

        public void doFirmware()
        {
            // On a bad checksum the device is not touched and RequestManager keeps running.
            if (verifyChecksum())
            {
                RequestManager.deinitialize();
                setInBootMode();
                thread.Start();
            }
            else
            {
                DialogManager.ShowFirmwareFailedDialog("MSG_FIRMWARE_INVALID_CHECKSUM");
            }
        }

        private void threadFunction()
        {
            short funcRes = 0;
            //Set the right bit rate in LYNXIO II
            st_Autobaud();
            //Get the ID of the device
            int result = st_GetID(null, 0);

            // A positive result is the ID passed to the download. Below -10000 means an unknown
            // ID, and anything else means no device.
            if (result > 0)
            {
                //Do firmware
                funcRes = st_DownloadAndVerify(Convert.ToByte(DoProgram), Convert.ToByte(!DoProgram), FileName, (short)result, (percent) =>
                {
                    ProgressUpdate(percent);
                    return 1;
                });

                //Then change back to RUN mode
                if (funcRes == 0)
                {
                    funcRes = st_RunMode();
                    // A failed switch to run mode gets only the failure dialog below.
                    if (funcRes >= 0)
                    {
                        if (DoProgram)
                        {
                            DialogManager.ShowFirmwareOkDialog("MSG_FIRMWARE_DOWNLOAD_OK");
                        }
                        else
                        {
                            DialogManager.ShowFirmwareOkDialog("MSG_FIRMWARE_VERIFY_OK");
                        }
                    }
                }

                // A positive nonzero download result skips run mode and shows no dialog.
                if (funcRes < 0)
                {
                    if (DoProgram)
                    {
                        DialogManager.ShowFirmwareFailedDialog("MSG_FIRMWARE_DOWNLOAD_FAIL");
                    }
                    else
                    {
                        DialogManager.ShowFirmwareFailedDialog("MSG_FIRMWARE_VERIFY_FAILED");
                    }
                }
            }
            else if (result < -10000)
            {
                DialogManager.ShowFirmwareFailedDialog("MSG_FIRMWARE_UNKNOWN_ID");
            }
            else
            {
                DialogManager.ShowFirmwareFailedDialog("MSG_FIRMWARE_DEVICE_NOT_FOUND");
            }
            // Reached on every outcome, so RequestManager restarts even after a failure.
            Device.Disconnect(response => { });
            RequestManager.initialize();
        }
        
        private bool verifyChecksum()
        {
            var content = File.ReadAllLines(FileName);
            foreach (string line in content)
            {
                byte checksum = 0;
                string record = line.Replace(":", "");
                string crc;
                byte crcbyte;

                // The last two hex digits are the checksum. For example, :0300300002337A1E sums
                // bytes 03 through 7A to 0xE2, and the two's complement 0x1E matches. An empty
                // line throws here instead of returning false.
                crc = record.Substring(record.Length - 2, 2);
                crcbyte = Convert.ToByte(crc, 16);
                string hex = record.Substring(0, record.Length - 2);
                Int32 byteSum = 0;
                for (int i = 0; i < hex.Length; i += 2)
                {
                    byteSum += Convert.ToByte(hex.Substring(i, 2), 16);
                }
                checksum = (byte)((~(byteSum & 0xff)) + 1);
                if (checksum != crcbyte)
                {
                    return false;
                }
            }
            return true;
        }

        private void setInBootMode()
        {
            //Config of LYNXIO II has to be set correctly
            uint[] linconfig;
            byte[] linData = new byte[64];
            linconfig = new uint[1];

            lin_GetLinConfig(51, linconfig);
            // The configuration is written only when bit 0x100 is clear.
            if ((linconfig[0] & 256u) == 0)
            {
                lin_SetLinConfig(3, 133u);
            }
            System.Threading.Thread.Sleep(100);

            //First check if something is already connected
            u2l_SetUsageOfControlLink(1);

            int dataLength = 0;
            // Polls up to 201 times, 25 ms apart (about 5 s), stopping early once more than 128
            // comes back. Only the wait matters, since dataLength is not used afterwards.
            for (int i = 0; i <= 200; i++)
            {
                System.Threading.Thread.Sleep(25);
                dataLength = u2l_GetData(linData);
                if (dataLength > 128)
                {
                    break;
                }
            }
            //Put LYNX II in bootmode:
            u2l_SetUsageOfControlLink(5);
            // Pause after switching the control-link usage, before the thread starts talking to
            // the device.
            System.Threading.Thread.Sleep(100);
        }
    }
}
