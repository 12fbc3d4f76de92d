/*
 * Argument object that carries the task, process and activity ids needed to load one composite
 * task context. It only stores the values, and the ids default to zero, not the -1 that
 * CCompositeTaskContext uses for unset ids.
 */
namespace wkfeng
{
    using WkfHelper;

    /// <summary>
    /// CLoadCompositeTaskCtxArg
    /// </summary>
    internal class CLoadCompositeTaskCtxArg : IArgument
    {
        private int mlTaskID;
        private int mlProcessID;
        private int mlActivityID;

        public int TaskID
        {
            get
            {
                return mlTaskID;
            }
            set
            {
                mlTaskID = value;
            }
        }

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

        public int ActivityID
        {
            get
            {
                return mlActivityID;
            }
            set
            {
                mlActivityID = value;
            }
        }
    }
}
