using System.Data;
using Renrato.LogWrapper;
using WkfHelper;
using Renrato.Common;

namespace wkfmssql

{
    class CLoadFromDataset : IArgument
    {
        DataColumnCollection mcolFields = null;
        
        public DataColumnCollection Fields
        {
            get { return mcolFields; }
            set 
            {
                mcolFields = value;
            }
        }

    }
}
