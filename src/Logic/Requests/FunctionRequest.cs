/*
 * Wraps a plain Action<bool> as a request: the action gets true when the response has no error,
 * and onExecute itself always reports success.
 */
namespace BusLink2.Logic.Requests
{
    public class FunctionRequest : Request
    {
        public FunctionRequest(System.Action<bool> function)
          : base(r => function(!r.hasError()), true)
        {
        }

        protected override void onExecute() => this.setResponse(null, true, 0);

        public override string ToString()
        {
          return "FunctionRequest {" + this.GetHashCode().ToString() + "}";
        }
    }
}
