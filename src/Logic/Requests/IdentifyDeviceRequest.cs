/*
 * Sends the ASCII bytes of the device address to u2l_IdentifyUsb2Lin and reports success with
 * return value 0, whatever that call returns.
 */
using System.Text;
using BusLink2.Data;

namespace BusLink2.Logic.Requests
{
  public class IdentifyDeviceRequest : Request
  {
    private string m_address;

    public IdentifyDeviceRequest(System.Action<Response> callback, string address)
      : base(callback, false)
    {
      this.m_address = address;
    }

    protected override void onExecute()
    {
      byte[] bytes = Encoding.ASCII.GetBytes(this.m_address);
      U2lDriver.u2l_IdentifyUsb2Lin(bytes);
      this.setResponse(null, true, 0);
    }

    public override string ToString()
    {
      return "IdentifyDeviceRequest - " + this.m_address + " {" + this.GetHashCode().ToString() + "}";
    }
  }
}
