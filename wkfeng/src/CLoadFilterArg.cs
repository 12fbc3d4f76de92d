/*
 * Argument that carries a CQuery filter and an edit mode into a load call, with the edit mode
 * defaulting to emEdit.
 */
namespace wkfeng
{
    using System;
    using WkfHelper;

    internal class CLoadFilterArg : IArgument
    {
        /// <summary>
        /// CLoadFilterArg
        /// </summary>
        private CQuery moQuery;
        private wkfEditModeEnum meEditMode;

        public CLoadFilterArg()
        {
            meEditMode = wkfEditModeEnum.emEdit;
        }

        /// <summary>
        /// Returns the query serialized by CQuery.ToXML, or an empty string when Query is null.
        /// </summary>
        public String FilterXML()
        {
            string sRetVal = string.Empty;

            if (moQuery != null)
            {
                sRetVal = moQuery.ToXML();
            }

            return sRetVal;
        }

        public CQuery Query
        {
            get
            {
                return moQuery;
            }
            set
            {
                moQuery = value;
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
