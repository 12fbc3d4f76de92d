/*
 * Holds the settings of a label that expires after a number of activations. The activation limit
 * and activation date can be set through the public properties. The ILabelValidity view reads them
 * back, reports no expiry date and names the type as activation-based.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CLabelValidityActivationBased : ILabelValidity
    {
        private int mlActivationLimit;
        private DateTime mtActivationDate = DateTime.FromOADate(0.0);

        int ILabelValidity.ActivationLimit
        {
            get
            {
                return mlActivationLimit;
            }
        }
        DateTime ILabelValidity.ActivationDate
        {
            get
            {
                return mtActivationDate;
            }
        }
        DateTime ILabelValidity.ExpiryDate
        {
            get
            {
                // Always the zero OLE Automation date, the same value the date fields start with,
                // since this rule has no expiry date.
                return DateTime.FromOADate(0.0);
            }
        }
        ExpiryTypeEnum ILabelValidity.LabelExpiryType
        {
            get
            {
                return ExpiryTypeEnum.leActivationBased;
            }
        }
        public int ActivationLimit
        {
            get
            {
                return mlActivationLimit;
            }
            set
            {
                mlActivationLimit = value;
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
        public CLabelValidityActivationBased()
        {
            // A new rule starts with a limit of 0 and the zero activation date.
            mlActivationLimit = 0;
            mtActivationDate = DateTime.FromOADate(0.0);
        }
    }
}
