/*
 * Argument that carries a single data row to a Deserialize call, as used by CCompositeTaskContext
 * and CNotificationService.GetMessageById. EditMode defaults to emEdit; GetMessageById sets it to
 * emReadOnly for the messages it loads.
 */
namespace wkfeng
{
    using WkfHelper;

    internal class CLoadFromDataset : IArgument
    {
        /// <summary>
        /// CLoadFromDataset
        /// </summary>
        private IListItem moListItem;
        private wkfEditModeEnum meEditMode;

        public CLoadFromDataset()
        {
            meEditMode = wkfEditModeEnum.emEdit;
        }

        public IListItem ListItem
        {
            get
            {
                return moListItem;
            }
            set
            {
                moListItem = value;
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
