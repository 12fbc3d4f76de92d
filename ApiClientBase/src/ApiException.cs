using System;

namespace ApiClientBase
{
    /// <summary>
    /// Error answered by the api server (its content, the HTTP status code and the sdk error number)
    /// </summary>
    public class ApiException : Exception
    {
        private int miErrorCode;
        private int miErrorNumber;

        public ApiException(string psMessage)
            : base(psMessage)
        {
        }

        public ApiException(string psMessage, int piErrorCode)
            : base(psMessage)
        {
            miErrorCode = piErrorCode;
        }

        public ApiException(string psMessage, int piErrorCode, int piErrorNumber)
            : base(psMessage)
        {
            miErrorCode = piErrorCode;
            miErrorNumber = piErrorNumber;
        }

        public int ErrorCode
        {
            get { return miErrorCode; }
        }

        public int ErrorNumber
        {
            get { return miErrorNumber; }
        }
    }
}
