/*
 * Carries a data table's column collection as an argument object; Fields stays null until set.
 */
using System.Data;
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
