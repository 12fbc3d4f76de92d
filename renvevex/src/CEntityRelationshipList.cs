/*
 * Exposes relationship metadata rows as CRelationship objects, loading them lazily in the same way
 * as the entity item list. Load runs the filter query only when one is set, and Init must run
 * first to supply the persist context. Item, GetRelationBySchemaName and GetRelationByAttribute
 * each build a new CRelationship. Enumeration instead refills the single moObject from each row,
 * so the object from Current is overwritten on every MoveNext. Lookups filter the cached DataTable
 * with DataTable.Select expressions built from the arguments, and Exist delegates to
 * moddmsHelper.CheckIfObjectExists.
 */
using System;
using System.Collections;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    [DefaultMember("Item")]
    public class CEntityRelationshipList : dmsHelper.IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private dmsHelper.IPersistContext moPersistCtx = null;
        private dmsHelper.DependencyTypeEnum meDependencyType = 0;
        private int mlReferenceID = 0;
        private bool mbCacheObject = false;
        private dmsHelper.IQuery moQuery = null;
        /// <summary>
        /// Shared argument whose Fields are overwritten by MoveNext and by the two GetRelationBy
        /// lookups; Item builds its own argument instead.
        /// </summary>
        private CLoadFromDataset moLoadArgument = new CLoadFromDataset();
        private int mObjCount = 0;
        private bool mbDatasetLoaded = false;
        /// <summary>
        /// Zero-based row that the next MoveNext loads, or -1 once exhausted or empty; Reset sets
        /// it before enumeration.
        /// </summary>
        private int miIndex = 0;
        /// <summary>
        /// Single relationship that enumeration refills from each row; Init gives it the persist
        /// context.
        /// </summary>
        private CRelationship moObject = new CRelationship();
        private System.Data.DataTable mrsRelationshipMetadata = null;
        private string msObjectSpaceID = string.Empty;


        public CEntityRelationshipList()
        {
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }
        /// <summary>
        /// Delegates the check to CheckIfObjectExists on the cached table in ignore-and-continue
        /// error mode.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsRelationshipMetadata, ErrorModeEnum.IgnoreAndContinue);
        }
        /// <summary>
        /// Passes a RelationshipId filter pattern along with the key to CheckIfObjectExists.
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            return moddmsHelper.CheckIfObjectExists("RelationshipId = %0", psIndexKey, mrsRelationshipMetadata, ErrorModeEnum.IgnoreAndContinue);
        }
        /// <summary>
        /// Zero-based position: with 3 rows, key 2 passes because 3 is not less than 3, while key 3
        /// returns null.
        /// </summary>
        public CRelationship Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsRelationshipMetadata == null)
                return null;

            if (mrsRelationshipMetadata.Rows.Count < piIndexKey + 1)
                return null;

            System.Data.DataRow rowRelship = mrsRelationshipMetadata.Rows[piIndexKey];

            CLoadFromDataset oArgs = new CLoadFromDataset();
            //Create the relship owj
            CRelationship relship = new CRelationship();
            ((IPersistData)relship).PersistContext = moPersistCtx;

            //Now update its contest	
            oArgs.Cache = mbCacheObject;
            oArgs.ObjectSpaceID = msObjectSpaceID;
            oArgs.Fields = rowRelship;

            ((IPersistData)relship).Load(oArgs);

            return relship;
        }
        /// <summary>
        /// Inserts the key unquoted into a RelationshipId filter and loads only the first match;
        /// returns null when the table is missing or empty or nothing matches.
        /// </summary>
        public CRelationship Item(string psIndexKey)
        {

            if (!mbDatasetLoaded)
                Load();

            IPersistData relship = null;

            //Check if not empty
            if ((mrsRelationshipMetadata != null) && (mrsRelationshipMetadata.Rows.Count > 0))
            {
                System.Data.DataRow[] Rows = mrsRelationshipMetadata.Select("RelationshipId = '" + EscapeFilterValue(psIndexKey) + "'");
                if ((Rows != null) && (Rows.Length > 0))
                {
                    CLoadFromDataset oArgs = new CLoadFromDataset();
                    //Create the relship owj
                    relship = new CRelationship();
                    relship.PersistContext = moPersistCtx;

                    //Now update its contest	
                    oArgs.Cache = mbCacheObject;
                    oArgs.ObjectSpaceID = msObjectSpaceID;
                    oArgs.Fields = Rows[0];

                    relship.Load(oArgs);
                }
            }
            return (CRelationship)relship;
        }
        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                    Load();

                return mObjCount;
            }
        }

        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
                Load();

            ((IEnumerator)this).Reset();
            return this;
        }


        /// <summary>
        /// Query run by Load; while it is null Load executes nothing, so the list stays unloaded
        /// with a count of 0.
        /// </summary>
        IQuery dmsHelper.IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                if (this.moQuery != null)
                { this.moQuery = null; };
                this.moQuery = value;
            }
        }
        void dmsHelper.IObjectRepository.Init(IPersistContext poPersistContext, dmsHelper.DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
            ((IPersistData)this.moObject).PersistContext = moPersistCtx;
        }

        /// <summary>
        /// Without a filter or a returned table, mbDatasetLoaded stays false and every later access
        /// tries again.
        /// </summary>
        private bool Load()
        {
            //Check if dataset exist
            if (mrsRelationshipMetadata != null)
                mrsRelationshipMetadata = null;
            //get  the dataset
            if (moQuery != null)
            {
                mrsRelationshipMetadata = moPersistCtx.Execute(moQuery);
            }
            if (mrsRelationshipMetadata != null)
            {
                mObjCount = mrsRelationshipMetadata.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;

        }
        private static string EscapeFilterValue(string psValue)
        {
            return psValue == null ? null : psValue.Replace("'", "''");
        }
        /// <summary>
        /// Matches the four schema-name columns and, when given, the intermediate attribute column,
        /// then loads the first matching row. It uses the shared argument, so the result carries
        /// Init's cache flag and object space ID.
        /// </summary>
        public CRelationship GetRelationBySchemaName(
            string psPrimaryEntitySchemaName,
            string psPrimaryAttributeSchemaName,
            string psRelatedEntitySchemaName,
            string psRelatedAttributeSchemaName,
            string psPrimaryIntermediateAttributeSchemaName = "")
        {
            if (!mbDatasetLoaded)
                Load();
            //Find the relshipl row
            CRelationship relship = null;
            //Check if not empty
            if ((mrsRelationshipMetadata != null) && (mrsRelationshipMetadata.Rows.Count > 0))
            {
                System.Data.DataRow[] Rows = null;
                // A null or empty intermediate attribute leaves ILHSAttributeSchemaName out of the
                // filter entirely.
                if (string.IsNullOrEmpty(psPrimaryIntermediateAttributeSchemaName))
                {
                    Rows = mrsRelationshipMetadata.Select(
                        "PrimaryEntitySchemaName = '" + psPrimaryEntitySchemaName + "' AND " +
                        "PrimaryAttributeSchemaName = '" + psPrimaryAttributeSchemaName + "' AND " +
                        "RelatedEntitySchemaName = '" + psRelatedEntitySchemaName + "' AND " +
                        "RelatedAttributeSchemaName = '" + psRelatedAttributeSchemaName + "'");
                }
                else
                {
                    Rows = mrsRelationshipMetadata.Select(
                        "PrimaryEntitySchemaName = '" + psPrimaryEntitySchemaName + "' AND " +
                        "PrimaryAttributeSchemaName = '" + psPrimaryAttributeSchemaName + "' AND " +
                        "RelatedEntitySchemaName = '" + psRelatedEntitySchemaName + "' AND " +
                        "RelatedAttributeSchemaName = '" + psRelatedAttributeSchemaName + "' AND " +
                        "ILHSAttributeSchemaName = '" + psPrimaryIntermediateAttributeSchemaName + "'");
                }
                if (Rows.Length > 0)
                {
                    relship = new CRelationship();
                    ((IPersistData)relship).PersistContext = moPersistCtx;
                    moLoadArgument.Fields = Rows[0];
                    ((IPersistData)relship).Load(moLoadArgument);
                }
            }
            return relship;
        }
        /// <summary>
        /// Same search as GetRelationBySchemaName but on the name columns; the optional fifth value
        /// still matches ILHSAttributeSchemaName.
        /// </summary>
        public CRelationship GetRelationByAttribute(
            string psPrimaryEntityIDName,
            string psPrimaryAttributeIDName,
            string psRelatedEntityIDName,
            string psRelatedAttributeIDName,
            string psPrimaryIntermediateAttributeSchemaName = "")
        {
            if (!mbDatasetLoaded)
                Load();
            //Find the relshipl row
            CRelationship relship = null;
            //Check if not empty
            if ((mrsRelationshipMetadata != null) && (mrsRelationshipMetadata.Rows.Count > 0))
            {
                System.Data.DataRow[] Rows = null;
                if (string.IsNullOrEmpty(psPrimaryIntermediateAttributeSchemaName))
                {
                    Rows = mrsRelationshipMetadata.Select(
                        "PrimaryEntityName = '" + EscapeFilterValue(psPrimaryEntityIDName) + "' AND " +
                        "PrimaryAttributeName = '" + EscapeFilterValue(psPrimaryAttributeIDName) + "' AND " +
                        "RelatedEntityName = '" + EscapeFilterValue(psRelatedEntityIDName) + "' AND " +
                        "RelatedAttributeName = '" + EscapeFilterValue(psRelatedAttributeIDName) + "'");
                }
                else
                {
                    Rows = mrsRelationshipMetadata.Select(
                        "PrimaryEntityName = '" + EscapeFilterValue(psPrimaryEntityIDName) + "' AND " +
                        "PrimaryAttributeName = '" + EscapeFilterValue(psPrimaryAttributeIDName) + "' AND " +
                        "RelatedEntityName = '" + EscapeFilterValue(psRelatedEntityIDName) + "' AND " +
                        "RelatedAttributeName = '" + EscapeFilterValue(psRelatedAttributeIDName) + "' AND " +
                        "ILHSAttributeSchemaName = '" + EscapeFilterValue(psPrimaryIntermediateAttributeSchemaName) + "'");
                }
                if (Rows.Length > 0)
                {
                    relship = new CRelationship();
                    ((IPersistData)relship).PersistContext = moPersistCtx;
                    moLoadArgument.Fields = Rows[0];
                    ((IPersistData)relship).Load(moLoadArgument);
                }
            }
            return relship;
        }


        #region IEnumerator Members

        /// <summary>
        /// Yields the shared moObject holding the row from the last MoveNext, or null once
        /// exhausted.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get
            {
                //Return the actual item
                if (this.miIndex == -1) return null;
                else return this.moObject;

            }
        }

        /// <summary>
        /// With 2 rows, Reset sets the index to 0. The first two calls load rows 0 and 1 into
        /// moObject and return true. The third finds 2 &gt;= 3 false, sets -1 and returns false.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;

            if (mrsRelationshipMetadata != null)
            {
                if (mrsRelationshipMetadata.Rows.Count >= miIndex + 1)
                {

                    CRelationship relship = this.moObject;
                    ((IPersistData)relship).PersistContext = moPersistCtx;
                    moLoadArgument.Fields = mrsRelationshipMetadata.Rows[miIndex];
                    ((IPersistData)relship).Load(this.moLoadArgument);

                    miIndex = miIndex + 1;
                }
                else
                    miIndex = -1;
            }
            else
                miIndex = -1;

            if (miIndex == -1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Loads if needed, then starts at row 0, or at -1 when there is no table or no rows.
        /// </summary>
        void System.Collections.IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsRelationshipMetadata != null)
            {
                if (mrsRelationshipMetadata.Rows.Count > 0)
                    miIndex = 0;
                else
                    miIndex = -1;
            }
            else
                miIndex = -1;
        }
        #endregion

    }

}
