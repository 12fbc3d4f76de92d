/*
 * Holds one calendar event's date, which starts as DateTime.FromOADate(0), the OLE Automation base
 * date, until it is set.
 */
using System;

namespace renvevex
{
    public class CCalanderEvent
    {
        private System.DateTime mtEventDate = DateTime.FromOADate(0);
        public DateTime EventDate
        {
            get
            {
                return mtEventDate;
            }
            set
            {
                mtEventDate = value;
            }

        }
        public CCalanderEvent() 
        {
        }
    }
}
