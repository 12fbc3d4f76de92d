/*
 * Defines two argument objects passed through IArgument. One carries a list iterator together with
 * an edit mode, and the other carries a single list item.
 */
using WkfHelper;

namespace Wkfdesigner
{
    class CLoadInitListArg : IArgument
    {
        private IListIterator moList;
        private wkfeng.wkfEditModeEnum meEditMode;
        public CLoadInitListArg()
        {
            // Defaults to emEdit unless a caller sets EditMode, whereas a new Attachment starts in
            // emNew.
            meEditMode = wkfeng.wkfEditModeEnum.emEdit;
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

        public wkfeng.wkfEditModeEnum EditMode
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
    class CLoadInitListItemArg : IArgument
    {
        private IListItem moListItem;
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
    }
}
