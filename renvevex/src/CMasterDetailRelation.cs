/*
 * Holds one master-detail relation for migration: its name, the master and detail entity names,
 * and the column map between them.
 */
using System;

namespace renvevex
{
	/// <summary>
	/// Summary description for CMasterDetailRelation.
	/// </summary>
	public class CMasterDetailRelation
	{
		private	CColumnMapList	mcolColumnMap;

		private string	msRelationName = string.Empty;
		private string	msMasterEntity = string.Empty;
		private string	msDetailEntity = string.Empty;

		public CMasterDetailRelation()
		{
			// Created once here and exposed read-only, so callers fill the list in place.
			mcolColumnMap = new CColumnMapList();
		}

		public string RelationName 
		{
			get { return msRelationName;}
			// Stored trimmed; a null value throws on Trim.
			set { msRelationName = value.Trim(); }
		}

		public string MasterEntity 
		{
			get { return msMasterEntity; }
			set { msMasterEntity = value; }
		}

		public string DetailEntity
		{
			get { return msDetailEntity;}
			set { msDetailEntity = value;}
		}

		public CColumnMapList ColumnMap
		{
			get {return mcolColumnMap;}
		}
	}
}
