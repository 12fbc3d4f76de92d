/*
 * Stands in for a user or group in a document's access list and holds only the ID, name and
 * principal type, so the real principal need not be built up front. Deserialize fills these from a
 * dataset row, from another principal or from an attribute argument. GetPrincipal fetches the real
 * principal by ID and type on first request and caches it in moPrincipal. After that, the
 * interface Name reads through the cached principal. Serialize produces an empty string.
 */
using System;
using dmsHelper;

namespace renvevex
{

    /// <summary>
    /// This class is used for CDocumentObj's ACLObjectList collection. Proxy ensures that the collection
    /// will contain name and id of the user but will save the time of instantiating users. This is only for read only purpose
    /// </summary>
    public class CSecurityObjectProxy : ISecurityPrincipal, ISerializable
    {


        private int miID;
        private string msName = string.Empty;
        private SecurityPrincipalTypeEnum meType;
        /// <summary>
        /// Cached real principal. GetPrincipal sets it, or Deserialize does when given a principal
        /// that is not itself a proxy. When it is set, ISecurityPrincipal.Name reads from it
        /// instead of msName.
        /// </summary>
        private ISecurityPrincipal moPrincipal;


        #region Constructors

        public CSecurityObjectProxy()
        {
            // An ID of 0 means no principal to look up, and GetPrincipal then returns null.
            this.miID = 0;
        }

        #endregion

        #region Public Interface

        public string Name
        {
            get
            {
                return this.msName;
            }
            // Changes only the local copy. After a principal is cached, the interface Name still
            // returns the cached principal's name.
            set
            {
                this.msName = value;
            }
        }

        public int ID
        {
            get
            {
                return this.miID;
            }
            set
            {
                this.miID = value;
            }
        }

        public SecurityPrincipalTypeEnum PrincipalType
        {
            get
            {
                return this.meType;
            }
            set
            {
                this.meType = value;
            }
        }

        #endregion

        #region ISecurityPrincipal Members

        /// <summary>
        /// This vars is IReadOnlyPoperty. This will simply return the 
        /// variable from memory with out querying database
        /// </summary>
        int ISecurityPrincipal.ID
        {
            get
            {
                return this.miID;
            }
        }

        /// <summary>
        /// This is a IReadOnlyProperty. The name is constructed from the UserID
        /// and is contained in the CUserGroupObj.GroupIDName field 
        /// </summary>
        string ISecurityPrincipal.Name
        {
            get
            {
                string lsName = string.Empty;

                // Before any principal is cached, this returns the name taken from the row or
                // argument.
                if (this.moPrincipal == null)
                {
                    lsName = this.msName;
                }
                else
                {
                    lsName = this.moPrincipal.Name;
                }
                return lsName;
            }
        }

        SecurityPrincipalTypeEnum ISecurityPrincipal.PrincipalType
        {
            get
            {
                return this.meType;
            }
        }

        #endregion

        /// <summary>
        /// Initializes the object based on the ID of the security 
        /// object that we wrap. It caches the object for faster speed next time
        /// NOTE: There may be case when the user has been deleted. For that case
        /// , we should do special handling, or return empty as now
        /// </summary>
        public ISecurityPrincipal GetPrincipal(CMasterDB poMasterDB)
        {

            // If a principal is already cached, it is returned without a lookup. With ID 0 and
            // nothing cached, the result is null. Otherwise the principal is fetched by ID text
            // and type; a found principal is cached and its name is copied into msName.
            ISecurityPrincipal loPrincipal = null;

            if (this.moPrincipal == null)
            {
                if (miID != 0)
                {
                    moPrincipal = moddmsHelper.RetrivePrincipal(poMasterDB, ((miID.ToString())), this.meType);
                    if (moPrincipal != null)
                    {
                        msName = moPrincipal.Name;
                    }
                    else
                    {
                        //object not found
                        modErrorHandling.RaiseError((int)IDMException.ErrorIDEnum.idmError_ObjectNotFound, "GetPrincipal");
                        // After the not-found error is raised, null is returned if control comes
                        // back here.
                        return loPrincipal;
                    }
                }
            }
            loPrincipal = moPrincipal;
            return loPrincipal;
        }

        #region ISerializable Members

        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset) 
            {
                CLoadFromDataset loLoadArg = (CLoadFromDataset)poArgument;
                System.Data.DataRow loFields = loLoadArg.Fields;

                // The dataset row must supply PrincipalID, PrincipalIDName and PrincipalType. The
                // type integer is cast directly to the enum.
                this.miID = Convert.ToInt32(loFields["PrincipalID"]);
                this.msName = Convert.ToString(loFields["PrincipalIDName"]);
                this.meType = (SecurityPrincipalTypeEnum)Convert.ToInt32(loFields["PrincipalType"]);
                return;
            }


            if (poArgument is CLoadFromSecurityPrincipalObj)
            {
                CLoadFromSecurityPrincipalObj loArgument = (CLoadFromSecurityPrincipalObj) poArgument;
                ISecurityPrincipal loPrincipal = loArgument.SecurityPrincipal;

                // ID, name and type are copied whether or not the source is itself a proxy.
                miID = loPrincipal.ID;
                msName = loPrincipal.Name;
                meType = loPrincipal.PrincipalType;

                //as an optimization. If the security object is not of the type 
                //CSecurityObjectProxy (which inherits from it) then we will cache it internally
                //For best case (server scenarios), this will replace the proxy object with real user object
                //later, if called
                if ( ! (loArgument.SecurityPrincipal is CSecurityObjectProxy))
                {
                    this.moPrincipal = loArgument.SecurityPrincipal;
                }

                return;
            }

            // This path copies the values without caching a principal. Any other argument type
            // leaves the object unchanged.
            if (poArgument is CLoadPrincipalByAttribute)
            {
                CLoadPrincipalByAttribute loArgument = (CLoadPrincipalByAttribute) poArgument;

                this.miID = loArgument.ID;
                this.msName = loArgument.Name;
                this.meType = loArgument.PrincipalType;
            }
        }

        string ISerializable.Serialize()
        {
            return (string.Empty);
        }

        #endregion

    } //end of CSecurityObjectProxy
}
