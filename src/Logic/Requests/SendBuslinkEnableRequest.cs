/*
 * Sends one buslink enable frame and uses SendFrame's bool as the success flag, with a return
 * value of 0 either way.
 */
namespace BusLink2.Logic.Requests
{
	class SendBuslinkEnableRequest : Request
	{
		public SendBuslinkEnableRequest(System.Action<Response> callback)
		  : base(callback, true)
		{
		}

		protected override void onExecute()
		{
			bool result = BuslinkEnabler.Instance.SendFrame();
			this.setResponse(null, result, 0);
		}

		public override string ToString()
		{
			return "SendBuslinkEnableRequest - {" + this.GetHashCode().ToString() + "}";
		}
	}
}
