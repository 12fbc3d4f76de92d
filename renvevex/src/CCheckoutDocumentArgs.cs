/*
 * Holds the inputs for checking a document out, passed on as a dmsHelper.IArguments: the document,
 * the principal taking the lock, when it was locked and a state label. Each property is a plain
 * get/set with no checks.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CCheckoutDocumentArgs : dmsHelper.IArguments
    {
        private int miDocId;
        private int miPrincipalID;
        /// <summary>
        /// An unset lock time reads as OLE Automation date zero, not DateTime.MinValue.
        /// </summary>
        private DateTime mtLockedOn = System.DateTime.FromOADate(0);
        private string msDocStateLabel = string.Empty;

        public CCheckoutDocumentArgs()
        {
            this.miDocId = 0;
        }

        public string DocStateLabel
        {
            get { return msDocStateLabel; }
            set { msDocStateLabel = value; } 
 
        }

        public DateTime LockedOn
        {
            get { return  mtLockedOn; }
            set { mtLockedOn = value; }
        }

        public int DocumentID
        {
            get { return this.miDocId; }
            set { miDocId = value; }
        }

        public int PrincipalID
        {
            get { return this.miPrincipalID; }
            set { miPrincipalID = value; }
        }
    }
}
