/*
 * Represents a label that never expires. Through ILabelValidity it reports an activation limit of
 * 0, the zero OLE Automation date as its expiry and the never-expires type, and only the
 * activation date can be set.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CLabelValidityNeverExpires : ILabelValidity
    {
        /// <summary>
        /// Starts at the zero OLE Automation date until a caller sets ActivationDate.
        /// </summary>
        private DateTime mtActivationDate = DateTime.FromOADate(0.0);

        int ILabelValidity.ActivationLimit
        {
            get
            {
                return 0;
            }
        }
        DateTime ILabelValidity.ExpiryDate
        {
            get
            {
                return DateTime.FromOADate(0.0);
            }
        }
        ExpiryTypeEnum ILabelValidity.LabelExpiryType
        {
            get
            {
                return ExpiryTypeEnum.leNeverExpires;
            }
        }
        DateTime ILabelValidity.ActivationDate
        {
            get
            {
                return mtActivationDate;
            }
        }
        public DateTime ActivationDate
        {
            get
            {
                return mtActivationDate;
            }
            set
            {
                mtActivationDate = value;
            }
        }

        public CLabelValidityNeverExpires()
        {
            mtActivationDate = DateTime.FromOADate(0.0);
        }
    }
}
