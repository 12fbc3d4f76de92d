/*
 * Base of the SDK's exceptions (idmsException, mrgException): an error number (the HResult), a
 * source and a message; and the helper that keeps a caught exception's stack trace when it is thrown again.
 */
using System;
using System.Reflection;

namespace Renrato.Sdk.Base
{
    public class SDKException : Exception
    {
        public SDKException(int plErrorNumber, string psSource, string psMessage) : base(psMessage)
        {
            Source = psSource;
            HResult = plErrorNumber;
        }

        /// <summary>Keeps the stack trace gathered so far when the exception is rethrown with "throw ex".</summary>
        public static void PreserveStackTrace(Exception poException)
        {
            if (poException == null)
                return;
            MethodInfo loMethod = typeof(Exception).GetMethod("InternalPreserveStackTrace", BindingFlags.Instance | BindingFlags.NonPublic);
            if (loMethod != null)
                loMethod.Invoke(poException, null);
        }
    }
}
