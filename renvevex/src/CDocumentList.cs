/*
 * Loads the rows of a document query once, on first use, and serves them as documents, either by
 * position or DocumentID, through a single shared cursor, or as XML. Init must run first: it
 * supplies the persist context and cache settings that Load and every document load use. Load
 * settles the document type from the filter, builds one reusable document object and runs the
 * query. Item calls build a fresh document per row, while enumeration and the IEntityIterator
 * methods reload that one shared object row by row.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using dmsHelper;
using System.Collections;
using System.IO;

namespace renvevex
{
	/// <summary>
	/// Provides Iteration methods so that all objects in a collection or repository
	/// can be enurmerated.
	/// </summary>

	//*********************************************************************
	[System.Reflection.DefaultMember("Item")]
	public class CDocumentList : IEntityIterator, IEnumerator , IObjectRepository , IXMLSerializer , IEnumerable
	{
		private IPersistContext	moPersistCtx;
		private	DependencyTypeEnum	meDependencyType;
		private	int	mlReferenceID;
		private	bool	mbCacheObject;
		private	IQuery	moQuery;
		/// <summary>
		/// Created once by Load and reloaded by every MoveNext, so Current and CurrentItem always
		/// return this same object holding the latest row's fields.
		/// </summary>
		private	IPersistData	moDocument;
		private	EntityTypeCodeEnum	mlDocTypeCode;
		private CDocumentManager	moDocMgr;
		private	CLoadFromDataset	moLoadArgument;
						
		/// <summary>
		/// Enumeration cursor: Reset sets it to 0, or to -1 for an empty list, and MoveNext loads
		/// row miIndex and then advances, so it sits one past the loaded row; -1 means finished.
		/// </summary>
		private	int	miIndex;
		private	System.Data.DataTable	mrsDocumentList;
		private	int	mObjCount;
		/// <summary>
		/// Set only when the query returned a table; every public entry point calls Load while it
		/// is false, so a null result is retried on the next access.
		/// </summary>
		private	bool	mbDatasetLoaded;
		private	string	msObjectSpaceID = string.Empty;


		/// <summary>
		/// Constructor
		/// </summary>
		public CDocumentList ()
		{
			moLoadArgument = new CLoadFromDataset();
			moDocMgr = new CDocumentManager();
			mObjCount = 0;
			mbDatasetLoaded = false;	
			miIndex = 0;
		}

		public	bool	Exist(int piIndexKey)
		{	
			if (!mbDatasetLoaded)
			{
				Load();
			}	
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsDocumentList, ErrorModeEnum.IgnoreAndContinue);
		}

		public	bool	Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();			
			}
			return moddmsHelper.CheckIfObjectExists("DocumentID = %0" , psIndexKey, mrsDocumentList, ErrorModeEnum.IgnoreAndContinue);
		}

		public	IDocument	Item(int piIndexKey)
		{	
			IPersistData	loDocument = null;
			DataRow	loRow;
			CLoadFromDataset	loArgument;

			if (!mbDatasetLoaded)
			{
				Load();			
			}	
			if ((mrsDocumentList != null) && (mrsDocumentList.Rows.Count > 0))
			{
				// Indexes by zero-based row position, not by DocumentID; unlike the enumerator,
				// each call builds a new document object.
				loRow = mrsDocumentList.Rows[piIndexKey];
				if (loRow != null)
				{
					loArgument = new CLoadFromDataset();
					if (mlDocTypeCode == EntityTypeCodeEnum.GenericDocument)
					{
						loDocument = new CDocument();
					}
					else if (mlDocTypeCode == EntityTypeCodeEnum.DraftDocument)
					{
						loDocument = new CDocument();
						((IDocument)loDocument).IsDraft = true;
					}
					else
					{
						loDocument = moDocMgr.CreateTypedDocument((int)mlDocTypeCode);
					}
					loDocument.PersistContext = moPersistCtx;
					loArgument.Cache = mbCacheObject;
					loArgument.ObjectSpaceID = msObjectSpaceID;
					loArgument.Fields = loRow;
					loDocument.Load(loArgument);
				}
			}
			return (IDocument) loDocument;
		}		
		
		public	IDocument	Item(string psIndexKey)
		{	
			IPersistData	loDocument = null;
			DataRow[] 		larrRow;
			CLoadFromDataset loArgument;

		
			if (!mbDatasetLoaded)
			{
				Load();			
			}	
			if ((mrsDocumentList != null) && (mrsDocumentList.Rows.Count > 0))
			{
				// The key is quoted into a DataTable filter expression and converted to the type of
				// DocumentID; only the first matching row is loaded.
				larrRow = mrsDocumentList.Select("DocumentID = '" + psIndexKey.Replace("'", "''") + "'");
				if	(larrRow.Length > 0)
				{
					loArgument = new CLoadFromDataset();

					if (mlDocTypeCode == EntityTypeCodeEnum.GenericDocument)
					{
						loDocument = new CDocument();
					}
					else if (mlDocTypeCode == EntityTypeCodeEnum.DraftDocument)
					{
						loDocument = new CDocument();
						((IDocument)loDocument).IsDraft = true;
					}
					else
					{
						loDocument = moDocMgr.CreateTypedDocument((int)mlDocTypeCode);
					}
					loDocument.PersistContext = moPersistCtx;
					loArgument.Cache = mbCacheObject;
					loArgument.ObjectSpaceID = msObjectSpaceID;
					loArgument.Fields = larrRow[0];
					loDocument.Load(loArgument);
				}
			}
			// Null when the list is empty or no row matches.
			return (IDocument) loDocument;
		}		
		
		public	int	Count
		{	
			get
			{
				if (!mbDatasetLoaded)
				{
					Load();			
				}	
				return mObjCount;
			}
		}
		
		
		public	IEnumerator  GetEnumerator()
		{				
			if (!mbDatasetLoaded)
			{
				Load();			
			}	
			((IEnumerator) this).Reset();
			// Returns the list itself, so two enumerations at once share one cursor and one
			// document object.
			return this;
		}
	
		IQuery	IObjectRepository.Filter
		{	
			get
			{
				return moQuery;
			}
			set
			{
				if (moQuery != null)
				{
					moQuery = null;
				}
				// Replacing the filter does not clear mbDatasetLoaded; a list that has already
				// loaded keeps its old rows.
				moQuery = value;			
			}
		}
				
		void	IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType , int piReferenceID , bool pbCacheObject , string psObjectSpaceID)
		{
			this.moPersistCtx = poPersistContext;	
			this.meDependencyType = peDependencyType;
			this.mlReferenceID = piReferenceID;
			this.mbCacheObject = pbCacheObject;
			this.msObjectSpaceID = psObjectSpaceID;
			// These settings go into the shared argument that MoveNext reuses for every row.
			moLoadArgument.Cache = this.mbCacheObject;
			moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
			// The persist context must be a CDB for this cast to succeed.
			moDocMgr.DB = (CDB) moPersistCtx;
		}										
		
		private	bool	Load()
		{
						
			if (mrsDocumentList != null)
			{
				mrsDocumentList = null;
			}	
			// The type is settled once, on the first Load: a pass-through query carries its entity
			// type code, while any other filter must be a CQuery whose entity name is looked up in
			// the schema.
			if (moDocument == null)
			{
				IEntity				loEntity;
				CPassThroughQuery	loPQuery;
				CQuery				loQuery;
				CDB					loDB;
				CEntity				loEntityDef;

				if (moQuery is CPassThroughQuery)
				{
					loPQuery = (CPassThroughQuery) moQuery;
					if (loPQuery.EntityTypeCode == (int) EntityTypeCodeEnum.GenericDocument)
					{
						moDocument = new CDocument();
					}
					else if (loPQuery.EntityTypeCode == (int) EntityTypeCodeEnum.DraftDocument)
					{
						moDocument = new CDocument();
						((IDocument)moDocument).IsDraft = true;
					}
					else
					{ 
						moDocument = moDocMgr.CreateTypedDocument(loPQuery.EntityTypeCode);
					}
				}
				else
				{	
					loDB = (CDB) moPersistCtx;
					loQuery = (CQuery) moQuery;
					loEntityDef = loDB.Schema.Entities.GetEntityBySchemaName(loQuery.EntityName);
					if (loEntityDef.EntityTypeCode == (int) EntityTypeCodeEnum.GenericDocument)
					{
						moDocument = new CDocument();
					}
					else if (loEntityDef.EntityTypeCode == (int) EntityTypeCodeEnum.DraftDocument)
					{
						moDocument = new CDocument();
						((IDocument)moDocument).IsDraft = true;
					}
					else
					{	
						moDocument = moDocMgr.CreateTypedDocument(loEntityDef.EntityTypeCode);
					}
				}
				moDocument.PersistContext = moPersistCtx;																										
				loEntity = (IEntity) moDocument;
				// Item builds its documents from this type code.
				mlDocTypeCode = (EntityTypeCodeEnum) loEntity.EntityTypeCode;
			}					
			mrsDocumentList = moPersistCtx.Execute(moQuery);
			if (mrsDocumentList != null)
			{
				mObjCount = mrsDocumentList.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				mObjCount = 0;
			}
			return true;
		}
		
		#region IEnumerator Members
		
		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}	
				return moDocument;
			}
		}
		
		bool IEnumerator.MoveNext()
		{		
			if (miIndex == -1)
			{
				return false;
			}	

			// With two rows, Reset gives 0; MoveNext loads row 0 and sets 1, then loads row 1 and
			// sets 2; the next call finds 2 < 3, sets -1 and returns false.
			if ( (mrsDocumentList != null) && (mrsDocumentList.Rows.Count >= miIndex + 1) )
			{
				moLoadArgument.Fields = mrsDocumentList.Rows[miIndex];
				moDocument.Load((IArguments)moLoadArgument);
				miIndex = miIndex + 1;				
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
		
		void IEnumerator.Reset()
		{
			if (!mbDatasetLoaded)
			{
				Load();			
			}	
			miIndex = (mrsDocumentList != null) && (mrsDocumentList.Rows.Count > 0) ? 0 : -1;
		}
		#endregion



		#region IEntityIterator Members

		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)moDocument;
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Moves onto the first row at once, so CurrentItem holds row 0 right after Reset unless
		/// IsDone is true.
		/// </summary>
		void IEntityIterator.Reset()
		{
			((IEnumerator)this).Reset();
			((IEnumerator)this).MoveNext();			
			
		}

		void IEntityIterator.GetNext()
		{
			((IEnumerator)this).MoveNext();			
		}

		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// The index is one past the current row, so subtracting one makes MoveNext land n
				// rows ahead: at row 0 the index is 1, Skip(2) sets 2 and loads row 2. Zero or
				// negative counts do nothing.
				miIndex = miIndex + piSkipCount - 1;
				((IEnumerator)this).MoveNext();			
			}
			
		}

		#endregion
		#region IXMLSerializer Members

		void IXMLSerializer.Deserialize(string psXML)
		{
			
		}

		string IXMLSerializer.Serialize()
		{
			string		lsResult = string.Empty;
		
			if (!mbDatasetLoaded)
			{
				Load();			
			}	
			if (mrsDocumentList == null)
			{
				// Empty string when the query returned no table.
				return lsResult;
			}
			mrsDocumentList.TableName = "DocumentList";
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// UTF-8 without a byte order mark; leaveOpen is true so closing the writer leaves
				// memoryStream open to be read back.
				using (StreamWriter writer = new StreamWriter(memoryStream, new UTF8Encoding(false), 1024, true))
				{
					mrsDocumentList.WriteXml(writer);
					writer.Flush();
					writer.Close();
				}
				using (StreamReader reader = new StreamReader(memoryStream))
				{
					// Rewinds after writing so the reader starts at the beginning of the XML.
					memoryStream.Position = 0;
					lsResult = reader.ReadToEnd();
					reader.Close();
				}
				memoryStream.Close();
			}
			return lsResult;
		}

		#endregion
	}
}
