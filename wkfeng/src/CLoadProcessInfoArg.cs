/*
 * Argument that carries one process id into a load call; the id is zero until set.
 */
namespace wkfeng
{
    using WkfHelper;

    /// <summary>
    /// CLoadProcessInfoArg
    /// </summary>
    internal class CLoadProcessInfoArg : IArgument
    {
        private int mlProcessID;

        public int ProcessID
        {
            get
            {
                return mlProcessID;
            }
            set
            {
                mlProcessID = value;
            }
        }
    }
}
