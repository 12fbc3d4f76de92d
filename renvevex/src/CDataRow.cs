/*
 * Adapts one result row of a view query into a list of typed field cells. Loading takes two calls
 * to IPersistData.Load: a CLoadViewColumns argument first builds one empty cell per view column,
 * then each CLoadFromDataset argument copies a System.Data.DataRow into those cells by schema
 * name. Later dataset loads reuse the same cells and overwrite earlier values. Identity and
 * persistence members return fixed values or do nothing, so the row has no ID and saving through
 * it writes nothing.
 */
using dmsHelper;
namespace renvevex {
	public class CDataRow:IEntity, IPersistData {


		private CFieldValueList mcolCells;
		
		public CFieldValueList Cells {
			get {
				return this.mcolCells;
			}
		}


		int IEntity.EntityID {
			get {
				return 0;
			}
		}


		string IEntity.EntityIDName {
			get {
				return  string.Empty;
			}
		}


		int IEntity.EntityTypeCode {
			get {
				return -1;
			}
		}


		string IEntity.EntityTypeName {
			get {
				return  string.Empty;
			}
		}


		int IEntity.MajorVersion {
			get {
				return 0;
			}
		}


		int IEntity.MinorVersion {
			get {
				return 0;
			}
		}


		IPersistContext IPersistData.PersistContext {
			get {
				return null;
			}
			set {
			}
		}

		ObjectStatus IPersistData.Status {
			get {
				return ObjectStatus.osLoaded;
			}
		}

		private void LoadFromDataset(CLoadFromDataset poArgument) {
			// Fields must hold a System.Data.DataRow, or this cast throws.
			System.Data.DataRow dr = poArgument.Fields;
			ISerializable oValueEntity = null;
			CLoadAttributeArgs oLoadArgument = new CLoadAttributeArgs();
			// LoadColumns must have run first, because mcolCells is only created there. Each
			// cell's SchemaName must name a column of the DataRow, or the indexer throws. For view
			// cells that SchemaName is the column's ColumnID.
			foreach(IFieldValue oFieldValue in mcolCells) {
				oValueEntity = (ISerializable) oFieldValue;
				oLoadArgument.Value = dr[oFieldValue.SchemaName];
				// A lookup cell takes its ID as an entity proxy.
				if (oFieldValue is CLookupValue && !(oLoadArgument.Value is System.DBNull)) {
					CEntityProxy oProxy = new CEntityProxy();
					oProxy.EntityID = System.Convert.ToInt32(oLoadArgument.Value);
					oLoadArgument.Value = oProxy;
				}
				oValueEntity.Deserialize(oLoadArgument);
			}
		}


		private bool LoadColumns(CLoadViewColumns poArgument) {
			// This replaces any earlier cells, so calling it again discards values already loaded.
			this.mcolCells = new CFieldValueList();
			foreach(CColumn oDABColumn in poArgument.ViewColumns) {
				// DataType is read as a FieldValueTypeEnum. A value matching none of the branches
				// below leaves oValueEntity null, and the Deserialize call after them then throws.
				FieldValueTypeEnum oFieldValueType = oDABColumn.DataType;
				ISerializable oValueEntity = null;
				if (oFieldValueType == FieldValueTypeEnum.vtInteger) {
					oValueEntity =(ISerializable) new CIntegerValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtCurrency) {
					oValueEntity = (ISerializable) new CCurrencyValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtDouble) {
					oValueEntity = (ISerializable) new CDoubleValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtDate) {
					oValueEntity = (ISerializable) new CDateValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtLookup) {
					oValueEntity = (ISerializable) new CLookupValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtDateTime) {
					oValueEntity = (ISerializable) new CDateTimeValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtBool) {
					oValueEntity = (ISerializable) new CYesNoValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtPicklist) {
					oValueEntity = (ISerializable) new CPickListValue();
				}
				else if (oFieldValueType == FieldValueTypeEnum.vtString) {
					oValueEntity = (ISerializable) new CStringValue();
				}
				CLoadViewColumnArgs oLoadArgument = new CLoadViewColumnArgs();
				oLoadArgument.Column = oDABColumn;
				// Gives the new cell its column metadata (position, alias, column ID) before it is
				// stored under ColumnID.
				oValueEntity.Deserialize(oLoadArgument);
				this.mcolCells.AddColumn((IFieldValue) oValueEntity, oDABColumn.ColumnID);
			}
			return true;
		}


		string IPersistData.ID {
			get {
				return 0.ToString();
			}
		}


		int IPersistData.IsDirty {
			get {
				return 0;
			}
		}


		void IPersistData.Load(IArguments poArgument) {
			// Argument types other than these two are ignored.
			if (poArgument is CLoadViewColumns) {
				this.LoadColumns((CLoadViewColumns)poArgument);
			}
			else if (poArgument is CLoadFromDataset) {
				this.LoadFromDataset((CLoadFromDataset)poArgument);
			}
		}


		void IPersistData.ResetDirty() {
		}


		void IPersistData.Delete() {
		}


		void IPersistData.Insert(bool pbValidate) {
		}


		void IPersistData.Update(bool pbValidate) {
		}


		bool IPersistData.Validate() {
			return true;
		}
	}
}
