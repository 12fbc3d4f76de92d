/*
 * Argument that carries a row iterator to Deserialize for collection loads, such as task
 * properties, work items and message lists. The edit mode defaults to emEdit.
 */
namespace wkfeng
{
    using WkfHelper;

    internal class CLoadFromList : IArgument
    {
        private IListIterator moList;
        private wkfEditModeEnum meEditMode;

        public CLoadFromList()
        {
            meEditMode = wkfEditModeEnum.emEdit;
        }

        public IListIterator List
        {
            get
            {
                return moList;
            }
            set
            {
                moList = value;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
            set
            {
                meEditMode = value;
            }
        }
    }
}
