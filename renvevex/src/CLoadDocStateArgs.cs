/*
 * Carries a document state change: the new DocumentStateEnum value, a free-text label for it and
 * an Unpublish flag, defaulting to the enum's default value, an empty string and false.
 */
using System.Data.Common;


namespace renvevex
{
    internal class CLoadDocStateArgs : dmsHelper.IArguments
    {
        private DocumentStateEnum meState;
        private string msDocStateLabel = string.Empty;
        private bool mbUnpublish;
        
        public DocumentStateEnum State
        {
            set => meState = value;
            get => meState;
        }

        public string DocStateLabel 
        { 
            get => msDocStateLabel;
            set => msDocStateLabel = value;
        }

        public bool Unpublish 
        { 
            get => mbUnpublish;
            set => mbUnpublish = value; 
        }
    }
}
