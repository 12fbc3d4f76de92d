/*
 * Plain data holder for one error: its number, source, description and the last DLL error text. It
 * does not derive from System.Exception, so it cannot be thrown. The strings start empty and the
 * number starts at zero, and every setter stores its value without checks.
 */
namespace wkfeng
{
    public class CException
    {
        /// <summary>
        /// CException
        /// </summary>
        private int mlErrNumber;
        private string msErrSource = string.Empty;
        private string msErrDescription = string.Empty;
        private string msLastDllError = string.Empty;

        public int ErrNumber
        {
            get
            {
                return mlErrNumber;
            }
            set
            {
                mlErrNumber = value;
            }
        }

        public string ErrSource
        {
            get
            {
                return msErrSource;
            }
            set
            {
                msErrSource = value;
            }
        }

        public string ErrDescription
        {
            get
            {
                return msErrDescription;
            }
            set
            {
                msErrDescription = value;
            }
        }

        public string LastDllError
        {
            get
            {
                return msLastDllError;
            }
            set
            {
                msLastDllError = value;
            }
        }
    }
}
