/*
 * Carries one IConnection as an argument object; the property stores and returns it unchanged.
 */
using WkfHelper;
using Renrato.Common;

namespace wkfmssql
{
    public class CDPContext : IArgument

    {

        IConnection moConnection;
        public IConnection Connection
        {
            get { return moConnection; }
            set 
            {
                moConnection = value; 
            }
        }

    }
}
