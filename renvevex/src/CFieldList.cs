/*
 * Serves field definitions from one metadata table that is loaded lazily through the persist
 * context. If no filter is set, Load builds a default query joining each field to its entity and
 * its referenced entity, then keeps that query as the filter. Lookups by position, FieldListID,
 * name or schema name pick a row, create a concrete field from its FieldDataType column and load
 * it with a fresh argument. PrimaryKey and PrimaryNameKey search with fallbacks and cache what
 * they find. Enumeration shares one cursor and a load argument filled by Init.
 */
using System;
using System.Collections.Generic;
using dmsHelper;
using System.Reflection;
using System.Collections;
using System.Data;

namespace renvevex
{
    [DefaultMember("Item")]
    public class CFieldList : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        /// <summary>
        /// The mo persist CTX
        /// </summary>
        private IPersistContext moPersistCtx;
		/// <summary>
		/// The me dependency type
		/// </summary>
		private DependencyTypeEnum meDependencyType;
		/// <summary>
		/// The ml reference ID
		/// </summary>
		private int mlReferenceID;
		/// <summary>
		/// The mb cache object
		/// </summary>
		private bool mbCacheObject;
		/// <summary>
		/// The mo query
		/// </summary>
		private IQuery moQuery;
		/// <summary>
		/// The mo field
		/// </summary>
		private IField moField;
		/// <summary>
		/// The mo load argument
		/// </summary>
		private CLoadAttributeMetaData moLoadArgument;
		/// <summary>
		/// The m obj count
		/// </summary>
		private int mObjCount;
		/// <summary>
		/// The mb dataset loaded
		/// </summary>
		private bool mbDatasetLoaded;
		/// <summary>
		/// The mi index
		/// </summary>
		private int miIndex;
		/// <summary>
		/// The MRS attribute metadata
		/// </summary>
		private DataTable mrsAttributeMetadata;
		/// <summary>
		/// The mo PK
		/// </summary>
		private IField moPK;
		/// <summary>
		/// The mo name PK
		/// </summary>
		private IField moNamePK;

		#region IObjectList functions

		/// <summary>
		/// Existses the specified pi index key.
		/// </summary>
		/// <param name="piIndexKey">The index key.</param>
		/// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
        public bool Exist(int piIndexKey)
        {
            // The check is handed to moddmsHelper with errors ignored, after any needed load.
            if (!mbDatasetLoaded)
            {
                Load();
            }

            // Real check
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsAttributeMetadata, ErrorModeEnum.IgnoreAndContinue);
        }

		/// <summary>
		/// Determines whether [contains] [the specified ps index key].
		/// </summary>
		/// <param name="psIndexKey">Key of the ps index.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified ps index key]; otherwise, <c>false</c>.
		/// </returns>
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            // Real check
            return moddmsHelper.CheckIfObjectExists("FieldListID = %0", psIndexKey, mrsAttributeMetadata, ErrorModeEnum.IgnoreAndContinue);
        }
		/// <summary>
		/// Gets the primary name field of the entity.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IField" />
		/// </returns>
        public IField PrimaryNameKey
        {
            get
            {
                if (!mbDatasetLoaded)
                {
                    Load();
                }

                // The search result is cached in moNamePK once a field is found. A miss leaves it
                // null, so the next call searches again.
                if (moNamePK == null && mrsAttributeMetadata != null && mrsAttributeMetadata.Rows.Count > 0)
                {
                    CLoadAttributeMetaData oLoadArgument = null;
                    IPersistData oAtt = null;
                    // This first looks for a primary name field owned by the referenced entity. If
                    // there is none, it falls back to any primary name field whose schema name is
                    // DocumentTitle, whichever entity owns it.
                    DataRow[] findSchemas = mrsAttributeMetadata.Select("IsPrimaryNameField <> 0 AND EntityID = " + mlReferenceID);
                    if (findSchemas == null || findSchemas.Length == 0)
                    {
                        findSchemas = mrsAttributeMetadata.Select("IsPrimaryNameField <> 0 AND SchemaName = 'DocumentTitle'");
                    }
                    if (findSchemas.Length > 0)
                    {
                        oLoadArgument = new CLoadAttributeMetaData();
                        // The row's FieldDataType code decides which field class CreateNewField
                        // makes, so the stored type selects the concrete IField.
                        oAtt = (IPersistData)moddmsHelper.CreateNewField((DBFieldTypeEnum)Convert.ToInt32(findSchemas[0]["FieldDataType"]));
                        oAtt.PersistContext = moPersistCtx;
                        oLoadArgument.Cache = mbCacheObject;
                        oLoadArgument.ParentEntity = mlReferenceID;
                        oLoadArgument.ObjectSpaceID = msObjectSpaceID;
                        oLoadArgument.Fields = findSchemas[0];
                        oAtt.Load(oLoadArgument);
                        moNamePK = (IField)(oAtt);
                    }
                }
                return moNamePK;
            }
        }
		/// <summary>
		/// Gets the primary key field of the entity.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IField" />
		/// </returns>
        public IField PrimaryKey
        {
            get
            {
                if (!mbDatasetLoaded)
                {
                    Load();
                }

                // The caching works as in PrimaryNameKey: moPK is searched for until a field is
                // found.
                if (moPK == null && mrsAttributeMetadata != null && mrsAttributeMetadata.Rows.Count > 0)
                {
                    CLoadAttributeMetaData oLoadArgument = null;
                    IPersistData oAtt = null;
                    DataRow[] findSchemas = mrsAttributeMetadata.Select("IsPrimaryKey <> 0 AND EntityID = " + mlReferenceID);
                    if (findSchemas == null || findSchemas.Length == 0)
                    {
                        // The fallback looks for the negated reference. With mlReferenceID 12, the
                        // first query filters EntityID = 12 and the second EntityID = -12.
                        findSchemas = mrsAttributeMetadata.Select("IsPrimaryKey <> 0 AND EntityID = " + (-1 * mlReferenceID));
                    }
                    if (findSchemas.Length > 0)
                    {
                        oLoadArgument = new CLoadAttributeMetaData();
                        oAtt = (IPersistData)moddmsHelper.CreateNewField((DBFieldTypeEnum)Convert.ToInt32(findSchemas[0]["FieldDataType"]));
                        oAtt.PersistContext = moPersistCtx;
                        oLoadArgument.Cache = mbCacheObject;
                        oLoadArgument.ParentEntity = mlReferenceID;
                        oLoadArgument.ObjectSpaceID = msObjectSpaceID;
                        oLoadArgument.Fields = findSchemas[0];
                        oAtt.Load(oLoadArgument);
                        moPK = (IField)(oAtt);
                    }
                }
                return moPK;
            }
        }

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                {
                    Load();
                }
                // The count is the number of rows in the loaded table, or zero when Execute
                // returned nothing.
                return mObjCount;
            }
        }

		/// <summary>
		/// Gets the <see cref="IField" /> at the specified pi index key.
		/// </summary>
		/// <param name="piIndexKey">The pi index key.</param>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IField" />
		/// </returns>
        public IField Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            if (mrsAttributeMetadata == null) return null;
            // piIndexKey is a zero-based row position. An index equal to or past the row count
            // returns null.
            if (mrsAttributeMetadata.Rows.Count <= piIndexKey) return null;

            var fieldRow = mrsAttributeMetadata.Rows[piIndexKey];
            // Each call builds a new field and argument, so the returned field is not shared with
            // the enumerator's current field.
            var oLoadArgument = new CLoadAttributeMetaData();
            var oAtt = (IPersistData)moddmsHelper.CreateNewField((DBFieldTypeEnum)Convert.ToInt32(fieldRow["FieldDataType"]));
            oAtt.PersistContext = moPersistCtx;
            oLoadArgument.Cache = mbCacheObject;
            oLoadArgument.ObjectSpaceID = msObjectSpaceID;
            oLoadArgument.Fields = fieldRow;
            oAtt.Load(oLoadArgument);
            return ((IField)(oAtt));
        }

		/// <summary>
		/// Gets the <see cref="IField" /> at the specified ps index key.
		/// </summary>
		/// <param name="psIndexKey">The ps index key.</param>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IField" />
		/// </returns>
        public IField Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            IPersistData oAtt = null;
            if (mrsAttributeMetadata != null && mrsAttributeMetadata.Rows.Count > 0)
            {
                // The key is quoted into the filter and converted to the ID's type. Only the
                // first match is loaded, and no match returns null.
                var findSchemas = mrsAttributeMetadata.Select("FieldListID = '" + psIndexKey.Replace("'", "''") + "'");
                if (findSchemas != null && findSchemas.Length > 0)
                {
                    var oLoadArgument = new CLoadAttributeMetaData();
                    oAtt = (IPersistData)moddmsHelper.CreateNewField((DBFieldTypeEnum)Convert.ToInt32(findSchemas[0]["FieldDataType"]));
                    oAtt.PersistContext = moPersistCtx;
                    oLoadArgument.Cache = mbCacheObject;
                    oLoadArgument.ObjectSpaceID = msObjectSpaceID;
                    oLoadArgument.ParentEntity = mlReferenceID;
                    oLoadArgument.Fields = findSchemas[0];
                    oAtt.Load(oLoadArgument);
                }
            }
            return ((IField)(oAtt));
        }
		#region Explicit interface elements for IQuestList
		#region IEnumerator Members
		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"></see> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}

			((IEnumerator)(this)).Reset();
			// The method returns this instance, so every enumeration shares one cursor.
			return this;
		}

		#endregion
		#endregion

		#endregion

		#region IEnumerator Members

		/// <summary>
		/// Initializes a new instance of the <see cref="CFieldList" /> class.
		/// </summary>
		public CFieldList()
		{
			moLoadArgument = new CLoadAttributeMetaData();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		/// <value>The filter.</value>
		IQuery IObjectRepository.Filter
		{
			get
			{
				return moQuery;
			}
			set
			{
				if (this.moQuery != null)
					this.moQuery = null;
				// Replacing the filter does not clear mbDatasetLoaded, so a table already loaded
				// is kept.
				this.moQuery = value;
			}
		}

		/// <summary>
		/// Inits the specified p_o persist context.
		/// </summary>
		/// <param name="poPersistContext">The po persist context.</param>
		/// <param name="peDependencyType">Type of the pe dependency.</param>
		/// <param name="piReferenceID">The pi reference ID.</param>
		/// <param name="pbCacheObject">if set to <c>true</c> [pb cache object].</param>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
			// These values sit in the shared argument that every MoveNext reuses. Lookups by key
			// build their own argument instead.
			moLoadArgument.ParentEntity = mlReferenceID;
		}

		#endregion
        private string msObjectSpaceID = string.Empty;
		#region IEnumerator Members

		/// <summary>
		/// Gets the element in the collection at the current position of the enumerator.
		/// </summary>
		/// <value></value>
		/// <returns>The element in the collection at the current position of the enumerator.</returns>
		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}
				// This holds the field built by the last MoveNext that loaded a row.
				return (moField);
			}
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			// miIndex is the zero-based next row. It is advanced after loading and set to -1 once
			// the rows run out.
			if (mrsAttributeMetadata != null && mrsAttributeMetadata.Rows.Count >= miIndex + 1)
			{
				// A new field object is created for each row, so fields taken from earlier rows
				// keep their values. The load argument is shared, and only its Fields row changes.
				moField = moddmsHelper.CreateNewField((DBFieldTypeEnum)Convert.ToInt32(mrsAttributeMetadata.Rows[miIndex]["FieldDataType"]));
				IPersistData poAtt = (IPersistData)moField;
				poAtt.PersistContext = moPersistCtx;
				moLoadArgument.Fields = mrsAttributeMetadata.Rows[miIndex];
				poAtt.Load(moLoadArgument);
				miIndex++;
			}
			else
			{
				miIndex = -1;
			}
			if (miIndex == -1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		void IEnumerator.Reset()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsAttributeMetadata != null && mrsAttributeMetadata.Rows.Count > 0)
			{
				// Index 0 means the next MoveNext loads the first row. An empty or missing table
				// marks the cursor done at once.
				miIndex = 0;
			}
			else
			{
				miIndex = -1;
			}
		}

		/// <summary>
		/// Gets the <see cref="IField" /> with the specified ps schema name.
		/// </summary>
		/// <param name="psSchemaName">Name of the ps schema.</param>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IField" />
		/// </returns>
        public IField GetAttributeBySchemaName(string psSchemaName)
        {
            // This matches the SchemaName column.
            return GetAttributeByKey("attributeschemaname", psSchemaName);
        }

		/// <summary>
		/// Gets the <see cref="IField" /> with the specified ps name.
		/// </summary>
		/// <param name="psName">Name of the ps.</param>
		/// <value></value>
		/// <returns>
		/// 	<see cref="IField" />
		/// </returns>
        public IField GetAttributeByName(string psName)
        {
            // This matches the FieldName column.
            return GetAttributeByKey("attributename", psName);
        }

		/// <summary>
		/// Gets the attribute by key.
		/// </summary>
		/// <param name="psKey">The ps key.</param>
		/// <param name="psValue">The ps value.</param>
		/// <returns></returns>
        public IField GetAttributeByKey(string psKey, string psValue)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            IPersistData oAtt = null;
            if (mrsAttributeMetadata != null && mrsAttributeMetadata.Rows.Count > 0)
            {
                // The key is compared in lower case, so "AttributeName" and "attributename" both
                // work. Any other key leaves findSchemas null, and the method returns null.
                DataRow[] findSchemas = null;
                // Single quotes are doubled so the value stays inside the quoted filter literal:
                // O'Neil becomes 'O''Neil'. A null value searches for an empty string.
                string sFilterValue = (psValue ?? string.Empty).Replace("'", "''");
                // figure out the target column to search
                if (psKey.ToLower() == "attributename")
                {
                    findSchemas = mrsAttributeMetadata.Select("FieldName = '" + sFilterValue + "'");
                }
                else
                {
                    if (psKey.ToLower() == "attributeschemaname")
                    {
                        findSchemas = mrsAttributeMetadata.Select("SchemaName = '" + sFilterValue + "'");
                    }
                }
                // Only the first matching row is loaded.
                if (findSchemas != null && findSchemas.Length > 0)
                {
                    var oLoadArgument = new CLoadAttributeMetaData();
                    oAtt = (IPersistData)moddmsHelper.CreateNewField((DBFieldTypeEnum)Convert.ToInt32(findSchemas[0]["FieldDataType"]));
                    oAtt.PersistContext = moPersistCtx;
                    oLoadArgument.Cache = mbCacheObject;
                    oLoadArgument.ObjectSpaceID = msObjectSpaceID;
                    oLoadArgument.ParentEntity = mlReferenceID;
                    oLoadArgument.Fields = findSchemas[0];
                    oAtt.Load(oLoadArgument);
                }
            }
            return (IField)(oAtt);
        }

		#endregion
        /// <summary>
        /// Loads this instance.
        /// </summary>
        /// <returns></returns>
        private bool Load()
        {
            CPassThroughQuery oPassThroughQuery = null;

            oPassThroughQuery = new CPassThroughQuery();

            // unload prev data
            if (mrsAttributeMetadata != null)
            {
                mrsAttributeMetadata = null;
            }
            if (moQuery == null)
            {
                // The default query returns all field list columns plus the owning entity's schema
                // name and type code. Through a left join it also returns the referenced entity's
                // schema name and type code, which stay null for fields that reference no entity.
                oPassThroughQuery.SQL = " SELECT tblFieldList.*,tblEntity.SchemaName AS EntityIDName,tblEntity.EntityTypeCode AS EntityTypeCode,ReferencedEntity.SchemaName AS ReferencedEntityTypeCodeName,ReferencedEntity.EntityTypeCode AS ReferencedEntityTypeCode  FROM (tblFieldList INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldList.EntityID)  LEFT JOIN tblEntity AS ReferencedEntity ON ReferencedEntity.EntityTypeCode = tblFieldList.ReferencedEntityTypeCode ";

                // -1 is passed as the row limit of the pass-through query.
                oPassThroughQuery.MaxRows = -1;

                // Storing the default as the filter means later loads and the Filter getter use
                // this same query.
                moQuery = (IQuery)(oPassThroughQuery);
            }

            // A query always exists by this point, so whether the table is loaded depends only on
            // what Execute returns.
            mrsAttributeMetadata = moPersistCtx.Execute(moQuery);
            if (mrsAttributeMetadata != null)
            {
                mObjCount = mrsAttributeMetadata.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }
		#region IEntityIterator Members

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
		int IEntityIterator.Count
		{
			get
			{
				return Count;
			}
		}

		/// <summary>
		/// Currents the item.
		/// </summary>
		/// <returns></returns>
		IEntity IEntityIterator.CurrentItem()
		{
			// This is null until the first MoveNext that loaded a row.
			return ((IEntity)(moField));
		}

		/// <summary>
		/// Determines whether this instance is done.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is done; otherwise, <c>false</c>.
		/// </returns>
		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reset iterator
		/// </summary>
		void IEntityIterator.Reset()
		{
			((IEnumerator)(this)).Reset();
			((IEnumerator)(this)).MoveNext();
		}

		/// <summary>
		/// gets the next item
		/// </summary>
		void IEntityIterator.GetNext()
		{
			((IEnumerator)(this)).MoveNext();
		}

		/// <summary>
		/// Skip a number of records
		/// </summary>
		/// <param name="piSkipCount"></param>
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// The skip arithmetic matches the audit trail: Skip(n) advances n - 1 rows and
				// then loads one, so Skip(1) equals GetNext.
				miIndex += piSkipCount - 1;
				((IEnumerator)(this)).MoveNext();
			}
		}

		#endregion

	}
}
