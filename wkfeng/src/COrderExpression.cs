/*
 * Holds one sort term for an ordering: the attribute name to sort on and its direction, kept as
 * plain get/set properties with no validation.
 */
namespace wkfeng
{
    public class COrderExpression
    {
        #region private members
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        private string msAttributeName = string.Empty;
        private SortOrderEnum meSortOrder;
        #endregion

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

        public SortOrderEnum SortOrder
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
