/*
 * Holds a label expiry rule based on a date, and records changes to the expiry date in an
 * attribute change list exposed through IChangeTracker. The activation date is stored without
 * logging.
 */
using dmsHelper;
using System;
namespace renvevex
{
    public class CLabelValidityDateBased : ILabelValidity, IChangeTracker
    {
        private DateTime mtExpiryDate = DateTime.FromOADate(0.0);
        private DateTime mtActivationDate = DateTime.FromOADate(0.0);
        private CAttributeChangeList moAttributeChangeList;

        CAttributeChangeList IChangeTracker.GetChangeLog
        {
            get
            {
                return moAttributeChangeList;
            }
        }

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
                return mtExpiryDate;
            }
        }
        DateTime ILabelValidity.ActivationDate
        {
            get
            {
                return mtActivationDate;
            }
        }
        ExpiryTypeEnum ILabelValidity.LabelExpiryType
        {
            get
            {
                return ExpiryTypeEnum.leDateBased;
            }
        }
        public DateTime ExpiryDate
        {
            get
            {
                return mtExpiryDate;
            }
            set
            {
                // Both the comparison and the stored value go through the value's default string
                // form, which has whole seconds only. A new value that differs only in
                // milliseconds therefore counts as unchanged and is not logged, and any stored
                // value loses its fractional seconds.
                if (mtExpiryDate == DateTime.Parse(value.ToString()))
                {
                    return;
                }
                // The log receives the old stored date and the new value as passed in, under the
                // field name LabelExpiryDate.
                moAttributeChangeList.LogChange("LabelExpiryDate", DBFieldTypeEnum.ftDateTime, mtExpiryDate, value);
                mtExpiryDate = DateTime.Parse(value.ToString());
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

        public CLabelValidityDateBased()
        {
            mtExpiryDate = DateTime.FromOADate(0.0);
            mtActivationDate = DateTime.FromOADate(0.0);
            moAttributeChangeList = new CAttributeChangeList();
        }
    }
}
