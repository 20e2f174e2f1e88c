using System;
using System.Threading;
using BusLink2.Data;
using BusLink2.Properties;

namespace BusLink2.Logic
{
    public class BuslinkEnabler
    {
        private byte[] frameData = new byte[10];
        private byte counter = 0;
        private bool enhanced = false;

        private static BuslinkEnabler instance = null;
        public static BuslinkEnabler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BuslinkEnabler();
                }
                return instance;
            }
        }

        private BuslinkEnabler()
        {
            // Fixed bytes 0 to 5, 7 and 8 are set once. Byte 6 is a rolling counter and byte 9 the
            // checksum, both set on each send.
            frameData[0] = 254;/* synch field */
            frameData[1] = 76;/*Specific manufacturer*/
            frameData[2] = 73;/*Specific manufacturer*/
            frameData[3] = 78;/*Specific manufacturer*/
            frameData[4] = 65;/*Specific manufacturer*/
            frameData[5] = 75;/*Specific manufacturer*/
            frameData[7] = 255; /*PCI LSB*/
            frameData[8] = 255; /*PCI MSB*/

            enhanced = Settings.Default.MagicFrameChecksumType.Equals("Enhanced");
            SubscriptionManager.Instance.Subscribe(EventType.MAGIC_FRAME_CHECKSUM_TYPE_CHANGED, (checksumType) =>
            {
                enhanced = ((string)checksumType).Equals("Enhanced");
            });
        }

        public bool SendFrame()
        {
            // The byte counter wraps from 255 to 0.
            frameData[6] = counter++;
            frameData[9] = calculateLinChecksum(enhanced);

            /*try U2lDriver method*/
            byte result = U2lDriver.u2l_SetData(frameData, 10);
            // The 30 wait after each frame throttles consecutive sends. Success means the driver
            // returned exactly 1.
            Thread.Sleep(30);
            return result == 1;
        }

        private byte calculateLinChecksum(bool enhanced)
        {
            //sum of data-field content (bytes 1...8)
            ushort sum = 0;
            //Unless the extended checksum model is used a sum over data should not include PCI.
            for (byte i = (byte)((enhanced) ? 0 : 1); i < frameData.Length - 1; i++)
            {
                sum = (ushort)(sum + frameData[i]);

                //If this sum is bigger than 255, bring back to 0-255 before next activity
                sum = (ushort)(sum + (ushort)((sum >> 8) & 0x01));
                sum = (ushort)(sum & 0xFF);
            }
            // Worked example: a running sum of 0x1F0 folds to 0xF1, which inverts to 0x0E.
            return (byte)(0xFF & (byte)~sum);
        }
    }
}
