using System;

namespace DmsUserMgr
{
    /// <summary>
    /// This class represents Resourece 
    /// </summary>
    class CResource
    {
        #region  Private data members

        private String msResourceID = String.Empty;
        private String msResourceName = String.Empty;
        private String msResourceType = String.Empty;
        private String msResourceEmailID = String.Empty;
        private int miWeight = 0;
        private int miWorkload = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// This class initialises the new instances of the <see cref="CResource"/> class
        /// </summary>
         public CResource()
        {
            this.miWeight = 0;
            this.miWorkload = 0;
        }

         #endregion

         #region properties

         /// <summary>
         /// This property returns the resource id, if set to the specified value
         /// </summary>
         public String ResourceID
         {
             get
             {
                 return msResourceID;
             }
             set
             {
                 msResourceID = value;
             }
         }

         /// <summary>
         /// This property returns the resource name, if set to the specified value
         /// </summary>
         public String ResourceName
         {
             get
             {
                 return msResourceName;
             }
             set
             {
                 msResourceName = value;
             }
         }

         /// <summary>
         /// This property returns the resource type, if set to the specified value
         /// </summary>
         public String ResourceType
         {
             get
             {
                 return msResourceType;
             }
             set
             {
                 msResourceType = value;
             }
         }

         /// <summary>
         /// This property returns the resource email ID, if set to the specified value
         /// </summary>
         public String ResourceEmailID
         {
             get
             {
                 return msResourceEmailID;
             }
             set
             {
                 msResourceEmailID = value;
             }
         }

         /// <summary>
         /// This property returns the resource's weight, if set to the specified value
         /// </summary>
         public int Weight
         {
             get
             {
                 return miWeight;
             }
             set
             {
                 miWeight = value;
             }
         }

         /// <summary>
         /// This property returns the resource's workload, if set to the specified value
         /// </summary>
         public int Workload
         {
             get
             {
                 return miWorkload;
             }
             set
             {
                 miWorkload = value;
             }
         }
         #endregion
    }
}
