/*
 * Carries a request's outcome to its callback: an optional result object, an error flag, an int
 * return value and the request itself, all fixed at construction.
 */
namespace BusLink2.Logic.Requests
{
    public class Response
    {
        public enum ErrorCode
        {
            ERROR_READ_TIMEOUT  = -2,
            ERROR_CFG_INVALID_ADDR  = -27,
            NO_ERROR = 0,
            CANCELED = 1,
            U2L_OPEN_DEVICE_ERROR = 2,
            CONFIG_READ_TIMEOUT = 3,
            INI_FILE_MISSING = 4,  
            BASIC_INI_FILE_MISSING = 5,
            CFG_NOT_SET = 6,
            UNKNOWN_DEVICE = 7,
        }

        private object m_object;
        private bool m_hasError;
        private int m_returnValue;
        private Request m_request;

        public object getObject() => this.m_object;

        public bool hasError() => this.m_hasError;

        public int getReturnValue() => this.m_returnValue;

        public Response.ErrorCode getErrorCode()
        {
            // Without an error the code is NO_ERROR whatever the return value, so
            // FindDevicesRequest's device count never reads as an error. With an error, the stored
            // int is cast to ErrorCode; for example, 1 gives CANCELED, which is what wasCanceled
            // checks.
            return !this.m_hasError ? Response.ErrorCode.NO_ERROR : (Response.ErrorCode)this.getReturnValue();
        }

        public bool wasCanceled() => this.getErrorCode() == Response.ErrorCode.CANCELED;

        public Request getRequest() => this.m_request;

        public Response(object obj, bool isOk, int returnValue, Request request)
        {
            this.m_object = obj;
            this.m_hasError = !isOk;
            this.m_returnValue = returnValue;
            this.m_request = request;
        }
    }
}
