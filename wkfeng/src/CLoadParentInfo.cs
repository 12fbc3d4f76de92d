/*
 * Argument that carries a parent identifier as a string into a load call; it starts as an empty
 * string until set.
 */
namespace wkfeng
{
    using WkfHelper;

    /// <summary>
    /// CLoadParentInfo
    /// </summary>
    internal class CLoadParentInfo : IArgument
    {
        private string msParent = string.Empty;

        public CLoadParentInfo()
        {
        }

        public string Parent
        {
            get
            {
                return msParent;
            }
            set
            {
                msParent = value;
            }
        }
    }
}
