/*
 * Pairs an attribute name with a DbIdxColumn sort order, forming one entry of the kind
 * DbSortExpressionList collects; both values are plain read/write properties with no checks.
 */
using System;
using System.Runtime.InteropServices;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [Guid("72618FB9-981E-42b9-8C7D-EF12114C4CDA")]
    [ComVisible(true)]
    public class DbSortExpression
    {
        /// <summary>
        /// Starts empty rather than null, and the constructor sets ascending order, so a new
        /// instance is usable as is.
        /// </summary>
        private string msAttributeName = string.Empty;
        private DbIdxColumn.SortOrderEnum meSortOrder;

        public DbSortExpression()
        {
            meSortOrder = DbIdxColumn.SortOrderEnum.soAscending;
        }

        public string AttributeName
        {
            get
            {
                return msAttributeName;
            }
            set
            {
                msAttributeName = value;
            }
        }

        public DbIdxColumn.SortOrderEnum SortOrder
        {
            get
            {
                return meSortOrder;
            }
            set
            {
                meSortOrder = value;
            }
        }
    }
}
