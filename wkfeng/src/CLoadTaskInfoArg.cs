/*
 * Argument that carries a task id together with a task index into a load call. Both are plain
 * stored values that default to zero.
 */
namespace wkfeng
{
    using WkfHelper;

    /// <summary>
    /// CLoadTaskInfoArg
    /// </summary>
    internal class CLoadTaskInfoArg : IArgument
    {
        private int mlTaskID;
        private int mlTaskIndex;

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

        public int TaskIndex
        {
            get
            {
                return mlTaskIndex;
            }
            set
            {
                mlTaskIndex = value;
            }
        }
    }
}
