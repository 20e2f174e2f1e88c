/*
 * Initializes the driver, lists the attached devices and returns their names as a string array,
 * with the found count as the return value; the response always reports success.
 */
using System;
using System.Text;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
  public class FindDevicesRequest : Request
  {
    public FindDevicesRequest(System.Action<Response> callback)
      : base(callback, true)
    {
    }

    protected override void onExecute()
    {
      byte[] devices = new byte[1024];
      // Initialize library
      U2lDriver.Initialize();
      // Attempt to find U2L devices attached to the computer
      byte devicesFound = U2lDriver.u2l_FindAllCalvoroDevices(devices, 1024);
      string[] deviceStrings;

      if (devicesFound == 0)
      {
        deviceStrings = new string[0];
      }
      else
      {

        // The buffer holds tab-separated ASCII names followed by zero bytes, so "A\tB" plus
        // padding splits into two entries.
        deviceStrings = Encoding.ASCII.GetString(devices).TrimEnd('\0').Split('\t');
      }

      this.setResponse(deviceStrings, true, devicesFound);
    }

    public override string ToString()
    {
      return "FindDevicesRequest {" + this.GetHashCode().ToString() + "}";
    }
  }
}
