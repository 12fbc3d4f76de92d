/*
 * Stands in for an entity, holding only its type code, ID, names and versions; Deserialize fills
 * these from a dataset row or copies them from another entity. GetEntity loads the full entity on
 * demand through moddmsHelper.RetriveEntity and keeps it. While an entity is held, the type code,
 * type name and ID getters answer from it instead of the stored fields. Setting EntityID drops the
 * held entity so that the next GetEntity loads the new ID. CEntityItemList uses this class as its
 * template for pass-through and identity-only queries.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CEntityProxy : ISerializable, IEntity
    {
        private int mlEntityTypeCode = 0;

        private int mlEntityID = 0;

        /// <summary>
        /// Full entity behind the proxy; Deserialize never stores another CEntityProxy here.
        /// </summary>
        private IEntity moEntity = null;

        private int mlMajorVersion = 0;

        private int mlMinorVersion = 0;

        private string msEntityTypeCodeName = string.Empty;

        private string msEntityIDName = string.Empty;

        #region Public Method

        /// <summary>
        /// Retrieves the entity only when none is held and the type code is nonzero. On success it
        /// copies the ID name and versions into the proxy. When retrieval yields null it raises
        /// error 4191 with the type's schema name and returns null. With type code 0 and nothing
        /// held it returns null without retrieving.
        /// </summary>
        public IEntity GetEntity(IDB poDB)
        {
            IEntity oEntity = null;

            if ((this.moEntity == null) && (this.mlEntityTypeCode != 0))
            {
                this.moEntity = moddmsHelper.RetriveEntity(poDB, mlEntityID.ToString(), mlEntityTypeCode);
                if (this.moEntity != null)
                {
                    this.msEntityIDName = moEntity.EntityIDName;
                    this.mlMajorVersion = moEntity.MajorVersion;
                    this.mlMinorVersion = moEntity.MinorVersion;
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_VIEW_RESOURCE, "GetEntity", new string[] { poDB.Schema.Entities.GetEntityByTypeCode(mlEntityTypeCode).Name });
                    return oEntity;
                }
            }
            return this.moEntity;
        }
        #endregion

        #region Public Properties
        public int EntityTypeCode
        {
            get
            {
                // helper class purposes
                if (moEntity != null)
                    return moEntity.EntityTypeCode;
                return mlEntityTypeCode;
            }
            // Does not drop a held entity, so while one is held the getter still reports that
            // entity's type code.
            set
            {
                this.mlEntityTypeCode = value;
            }
        }

        public string EntityTypeCodeName
        {
            get
            {
                // helper class purposes
                if (moEntity != null)
                    return moEntity.EntityTypeName;
                return msEntityTypeCodeName;
            }
            set
            {
                msEntityTypeCodeName = value;
            }
        }


        public int EntityID
        {
            get
            {
                // helper class purposes
                if (moEntity != null)
                    return moEntity.EntityID;
                return mlEntityID;
            }
            // Clearing the held entity makes the ID getters return this value and forces GetEntity
            // to retrieve again.
            set
            {
                this.mlEntityID = value;
                this.moEntity = null;
            }
        }


        /// <summary>
        /// Never delegates to the held entity; GetEntity copies the held entity's name into it
        /// instead.
        /// </summary>
        public string EntityIDName
        {
            get
            {
                return this.msEntityIDName;
            }
            set
            {
                this.msEntityIDName = value;
            }
        }

        public int MajorVersion
        {
            get
            {
                return this.mlMajorVersion;
            }
            set
            {
                this.mlMajorVersion = value;
            }
        }

        public int MinorVersion
        {
            get
            {
                return this.mlMinorVersion;
            }
            set
            {
                this.mlMinorVersion = value;
            }
        }
        #endregion Public Methods

        #region IEntity Members

        int IEntity.EntityID
        {
            get
            {
                // helper class purposes
                if (moEntity != null)
                    return moEntity.EntityID;
                return mlEntityID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return msEntityIDName;
            }
        }

        int IEntity.EntityTypeCode
        {
            get
            {
                // helper class purposes
                if (moEntity != null)
                    return moEntity.EntityTypeCode;
                return mlEntityTypeCode;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                // helper class purposes
                if (moEntity != null)
                    return moEntity.EntityTypeName;
                return msEntityTypeCodeName;
            }
        }

        int IEntity.MajorVersion
        {
            get
            {
                return mlMajorVersion;
            }
        }

        int IEntity.MinorVersion
        {
            get
            {
                return mlMinorVersion;
            }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Reads the type code from the EntityTypeCode column. When that column is DBNull, the code
        /// comes from the sign of EntityObjectID: -5 gives -2, while 7 or 0 give 2. DBNull name
        /// columns become empty strings through ToString. This path leaves the versions as they
        /// were.
        /// </summary>
        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                System.Data.DataRow rsEntity = ((CLoadFromDataset)poArgument).Fields;

                if (rsEntity["EntityTypeCode"] == System.DBNull.Value)
                {
                    this.mlEntityTypeCode = Convert.ToInt32(rsEntity["EntityObjectID"]) < 0 ? -2 : 2;
                }
                else
                {
                    this.mlEntityTypeCode = Convert.ToInt32(rsEntity["EntityTypeCode"]);
                }
                this.msEntityTypeCodeName = (rsEntity["EntityTypeCodeName"] == null) ? "" : rsEntity["EntityTypeCodeName"].ToString();
                this.mlEntityID = Convert.ToInt32(rsEntity["EntityObjectID"]);
                this.moEntity = null;
                this.msEntityIDName = (rsEntity["EntityObjectIDName"] == null) ? "" : rsEntity["EntityObjectIDName"].ToString();
            }
            else if (poArgument is CLoadFromIEntity)
            {
                CLoadFromIEntity oArgs = (CLoadFromIEntity)poArgument;
                IEntity oEntity = oArgs.Entity;
                this.mlEntityTypeCode = oEntity.EntityTypeCode;
                this.msEntityTypeCodeName = oEntity.EntityTypeName;
                this.mlEntityID = oEntity.EntityID;
                this.msEntityIDName = oEntity.EntityIDName;
                this.mlMajorVersion = oEntity.MajorVersion;
                this.mlMinorVersion = oEntity.MinorVersion;
                // Keeps a reference only to a full entity, so a proxy never wraps another proxy.
                if (!(oArgs.Entity is CEntityProxy))
                {
                    this.moEntity = oArgs.Entity;
                }
            }
        }

        /// <summary>
        /// Produces no serialized form and always returns an empty string.
        /// </summary>
        string ISerializable.Serialize()
        {
            return string.Empty;
        }

        #endregion
    }

}
