namespace dmsHelper
{
    /// <summary>Logging options of a session, carried from the application settings.</summary>
    public class LogOptions
    {
        private bool mbEnabled;

        public LogOptions(bool pbEnabled)
        {
            mbEnabled = pbEnabled;
        }
    }
}
