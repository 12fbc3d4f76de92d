/*
 * Keeps two kinds of metadata records in step with the database through IPersistData: links
 * between two record types with their extra join conditions, and per-user reminder notes.
 * CRelationship fills itself from a DataRow in LoadFromDataset, either when a caller passes a
 * CLoadFromDataset to Load or after Insert creates the link through
 * modDBSchemaHelper.AddRelationship and reads it back with one joined query. CReminder loads a row
 * directly and writes itself with UPDATE, INSERT and DELETE statements built as strings. In both
 * classes property setters set a dirty bit that ResetDirty clears, and ObjectStatus moves from
 * osEmpty to osLoaded and then to osDeleted. The persist context must be assigned through
 * IPersistData.PersistContext before any database call.
 */
using System;
using dmsHelper;
using System.Data;

namespace renvevex
{
  /// <summary>
  /// This object holds details about relationship definition
  /// defined in the DMS database
  /// VB Name - clsRelationship
  /// Task ID - T8512
  /// Status - Web GA
  /// Validation - Passed
  /// Comments - None
  /// </summary>
  public class CRelationship : dmsHelper.IPersistData , IRelationalView
  {
    /// <summary>
    /// Bit flags for pending edits; setters OR in efIsDirty and ResetDirty puts the whole value
    /// back to efNoChange.
    /// </summary>
    [Flags ]
    enum RelationshipEditFlags
    {
      efNoChange = 0,
      efIsDirty = 1,
      efOwnerChanged = 2
    }

    [Flags]
    enum RelationshipValidationCheck
    {
      vcNotSet = 0
    }

    //persistence data  
    private IPersistContext moPersistCtx;
    /// <summary>
    /// Starts as osEmpty in the constructor, becomes osLoaded after Load or Insert and osDeleted
    /// after Delete; read through IPersistData.Status.
    /// </summary>
    private ObjectStatus meObjectStatus;
    /// <summary>
    /// Defaults to efNoChange (0); IsDirty tests only the efIsDirty bit of this value.
    /// </summary>
    private RelationshipEditFlags meEditFlag;

    //physical data
    private int mlOID;
    /// <summary>
    /// The type, mask and four IDs are the stored part of the link; the IDs can be set by callers
    /// before Insert, and the mask comes only from a loaded row.
    /// </summary>
    private RelationshipTypeEnum meRelationshipType;
    private int mlRelationshipMask;
    private int mlPrimaryEntityID;
    private int mlPrimaryAttributeID;
    private int mlRelatedEntityID;
    private int mlRelatedAttributeID;

    //auxillary data
    private string msObjectSpaceID = string.Empty;
    /// <summary>
    /// Names and schema names below are filled only by LoadFromDataset; an empty string means the
    /// row held NULL or nothing has been loaded yet.
    /// </summary>
    private string msPrimaryEntitySchemaName = string.Empty;
    private string msPrimaryEntityCollectionName = string.Empty;
    private string msPrimaryAttributeSchemaName = string.Empty;
    private string msRelatedEntitySchemaName = string.Empty;
    private string msRelatedEntityCollectionName = string.Empty;
    private string msRelatedAttributeSchemaName = string.Empty;
    /// <summary>
    /// The PIE, RIE, ILHS and IRHS values describe an intersect entity and extra join conditions,
    /// and are exposed only through the IRelationalView members.
    /// </summary>
    private string msPIESchemaName = string.Empty;
    private string msILHSAttributeSchemaName = string.Empty;
    private string msRIESchemaName = string.Empty;
    private string msIRHSAttributeSchemaName = string.Empty;
    private string msPIEEntitySchemaName = string.Empty;
    private string msPIEAttributeSchemaName = string.Empty;
    /// <summary>
    /// Equal-to is the default operator, and LoadFromDataset falls back to it when the operator
    /// column is NULL.
    /// </summary>
    private ConditionOperatorEnum mePIEConditionOp = ConditionOperatorEnum.dcoEqualto;
    private string msPIEConditionValue = string.Empty;
    private string msRIEEntitySchemaName = string.Empty;
    private string msRIEAttributeSchemaName = string.Empty;
    private ConditionOperatorEnum meRIEConditionOp = ConditionOperatorEnum.dcoEqualto;
    private string msRIEConditionValue = string.Empty;
    private string msDisplayName = string.Empty;
    private string msPrimaryEntityName = string.Empty;
    private string msPrimaryAttributeName = string.Empty;
    private string msRelatedEntityName = string.Empty;
    private string msRelatedAttributeName = string.Empty;
    #region Constructor
     /// <summary>
     /// Every other field keeps its declared default, so IDs are 0 and all strings are empty until
     /// a load.
     /// </summary>
     public CRelationship()
    {
      //Initialize private data
      meObjectStatus = ObjectStatus.osEmpty;
    }
    #endregion 

    #region Properties
    public int OID
    {
      get { return mlOID; }
    }

    /// <summary>
    /// Changing an ID only marks the object dirty; the new value reaches the database through
    /// Insert, since Update writes nothing.
    /// </summary>
    public int PrimaryEntityID
    {
      get { return mlPrimaryEntityID; }
      set 
      {
        mlPrimaryEntityID = value;
        meEditFlag |= RelationshipEditFlags.efIsDirty;
      }
    }

    /// <summary>
    /// Read-only, because the name is looked up by the load query and not stored on this object by
    /// callers.
    /// </summary>
    public string PrimaryEntityName
    {
      get { return msPrimaryEntityName; }
    }
    public int PrimaryEntityAttributeID
    {
      get { return mlPrimaryAttributeID; }
      set
      {
        mlPrimaryAttributeID = value;
        meEditFlag |= RelationshipEditFlags.efIsDirty;
      }
    }

    public string PrimaryEntityAttributeName
    {
      get { return msPrimaryAttributeName; }
    }
    public int RelatedEntityID
    {
      get { return mlRelatedEntityID; }
      set
      {
        mlRelatedEntityID = value;
        meEditFlag |= RelationshipEditFlags.efIsDirty;
      }
    }

    public string RelatedEntityName
    {
      get { return msRelatedEntityName; }
    }
    public int RelatedEntityAttributeID
    {
      get { return mlRelatedAttributeID; }
      set
      {
        mlRelatedAttributeID = value;
        meEditFlag |= RelationshipEditFlags.efIsDirty;
      }
    }

    public string RelatedEntityAttributeName
    {
      get { return msRelatedAttributeName; }
    }
    public RelationshipTypeEnum RelationshipType
    {
      get { return meRelationshipType; }
      set
      {
        meRelationshipType = value;
        meEditFlag |= RelationshipEditFlags.efIsDirty;
      }
    }

    public int RelationshipMask
    {
      get { return mlRelationshipMask; }
    }

    /// <summary>
    /// A relationship counts as logical when any bit of the loaded mask is set; a mask of 0 gives
    /// false.
    /// </summary>
    public bool IsLogical
    {
      get {return (mlRelationshipMask != 0) ;}
    }

    public string DisplayName
    {
      get{return msDisplayName ;}
    }
    #endregion
    /// <summary>
    /// A condition is taken to exist when the condition attribute's schema name loaded non-empty,
    /// so a NULL column from an unmatched LEFT JOIN gives false.
    /// </summary>
    bool IRelationalView.HasPrimaryToIntersectCondition
    {
      get {return msPIEAttributeSchemaName.Length != 0 ;}
    }

    bool IRelationalView.HasPrimaryToRelatedCondition
    {
      get {return msPIEAttributeSchemaName.Length != 0 ;}
    }

    bool IRelationalView.HasRelatedToIntersectCondition
    {
      get {return msRIEAttributeSchemaName.Length != 0 ;}
    }

    /// <summary>
    /// Both this name and IsIntersected read msPIESchemaName, so an empty schema name means no
    /// intersect entity.
    /// </summary>
    string IRelationalView.IntersectEntitySchemName
    {
      get {return msPIESchemaName ;}
    }

    bool IRelationalView.IsIntersected
    {
      get {return msPIESchemaName.Length != 0 ;}
    }

    int IRelationalView.OID
    {
      get {return mlOID ;}
    }

    /// <summary>
    /// The PI and RI attribute names map onto the ILHS and IRHS fields.
    /// </summary>
    string IRelationalView.PIAttributeSchemaName
    {
      get {return msILHSAttributeSchemaName ;}
    }

    string IRelationalView.PICAttributeSchemaName
    {
      get {return msPIEAttributeSchemaName ;}
    }

    string IRelationalView.PICEntitySchemaName
    {
      get {return msPIEEntitySchemaName ;}
    }
    
    ConditionOperatorEnum IRelationalView.PIConditionOp
    {
      get {return mePIEConditionOp;}
    }

    string IRelationalView.PIConditionValue
    {
      get {return msPIEConditionValue;} 
    }

    int IRelationalView.PrimaryAttributeID
    {
      get {return mlPrimaryAttributeID;} 
    }

    string IRelationalView.PrimaryAttributeName
    {
      get { return  msPrimaryAttributeName;}
    }

    string IRelationalView.PrimaryAttributeSchemaName
    {
      get {return msPrimaryAttributeSchemaName; }
    }

    int IRelationalView.PrimaryEntityID
    {
      get {return mlPrimaryEntityID ;}
    }

    string IRelationalView.PrimaryEntityName
    {
      get {return msPrimaryEntityName ;}
    }

    string IRelationalView.PrimaryEntitySchemaName
    {
      get {return msPrimaryEntitySchemaName; }
    }

    int IRelationalView.RelatedAttributeID
    {
      get{return mlRelatedAttributeID ;}
    }

    string IRelationalView.RelatedAttributeName
    {
      get { return msRelatedAttributeName ;}
    }

    string IRelationalView.RelatedAttributeSchemaName
    {
      get {return msRelatedAttributeSchemaName; }
    }

    int IRelationalView.RelatedEntityID
    {
      get {return mlRelatedEntityID ;}
    }

    string IRelationalView.RelatedEntityName
    {
      get {return msRelatedEntityName;}
    }

    string IRelationalView.RelatedEntitySchemaName
    {
      get {return msRelatedEntitySchemaName;}
    }

    int IRelationalView.RelationshipMask
    {
      get{return mlRelationshipMask ;}
    }

    RelationshipTypeEnum IRelationalView.RelationshipType
    {
      get {return meRelationshipType ;}
    }

    string IRelationalView.RIAttributeSchemaName
    {
      get {return msIRHSAttributeSchemaName;}
    }

    string IRelationalView.RICAttributeSchemaName
    {
      get {return msRIEAttributeSchemaName;}
    }

    string IRelationalView.RICEntitySchemaName
    {
      get {return msRIEEntitySchemaName;}
    }

    ConditionOperatorEnum IRelationalView.RIConditionOp
    {
      get { return meRIEConditionOp;}
    }

    string IRelationalView.RIConditionValue
    {
      get {return msRIEConditionValue; }
    }

    /// <summary>
    /// Returns the numeric OID as text, which is "0" before a load or insert fills it.
    /// </summary>
    string IPersistData.ID
    {
      get { return mlOID.ToString(); }
    }

    /// <summary>
    /// Returns -1 when the efIsDirty bit is set and 0 otherwise; callers compare the result against
    /// 0 rather than treating it as a bool.
    /// </summary>
    int IPersistData.IsDirty
    {
      //VB Name - clsRelationship:IPersistData_IsDirty
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get
      {
        if ((meEditFlag & RelationshipEditFlags.efIsDirty) != RelationshipEditFlags.efIsDirty)
          return 0;
        else
          return -1;
      }
    }

    IPersistContext IPersistData.PersistContext
    {
      //VB Name - clsRelationship:IPersistData_PersistContext
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get { return moPersistCtx; }
      set { moPersistCtx = value; }
    }

    ObjectStatus IPersistData.Status
    {
      //VB Name - clsRelationship:IPersistData_Status
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get { return meObjectStatus; }
    }

    /// <summary>
    /// Clears every edit bit at once, and is called after each load, insert and delete so that a
    /// freshly synchronised object reads as clean.
    /// </summary>
    void IPersistData.ResetDirty()
    {
      //VB Name - clsRelationship:IPersistData_ResetDirty
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      meEditFlag = RelationshipEditFlags.efNoChange;
    }

    /// <summary>
    /// Deletes by OID in two statements that reuse one query object; fields keep their values
    /// afterwards and only the status changes.
    /// </summary>
    void IPersistData.Delete()
    {
      //VB Name - clsRelationship:IPersistData_Delete
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      CPassThroughQuery oQuery = new CPassThroughQuery() ;

      //first of all delete all the condition
      oQuery.SQL = " DELETE FROM tblExtraJoinCondition WHERE RelationshipID = " + mlOID.ToString() ;
      // Condition rows go first so that no tblExtraJoinCondition row is left pointing at a
      // relationship that no longer exists.
      moPersistCtx.ExecuteNonQuery(oQuery ) ;

      //now delete the relationship object
      oQuery.SQL = " DELETE FROM tblRelationship WHERE RelationshipID = " + mlOID.ToString() ;
      moPersistCtx.ExecuteNonQuery(oQuery ) ;

      ((IPersistData)this).ResetDirty () ;
      meObjectStatus = ObjectStatus.osDeleted;
    }

    /// <summary>
    /// Runs Validate when pbValidate is true, creates the link through the schema helper, then
    /// reloads the stored row so that OID, names and schema names come from the database.
    /// </summary>
    void IPersistData.Insert(bool pbValidate)
    {
      //VB Name - clsRelationship:IPersistData_Insert
      //Task ID - T8512
      //Status - Web GA

      //set default data value
      if (pbValidate == true)
      {
        ((IPersistData)this).Validate ();
      }

      //now start with insert
      CDB loCDB = (CDB)moPersistCtx;
      // Requires the persist context to be a CDB, because the cast gives the schema; the entities
      // are looked up in Schema.Entities by the text form of their IDs.
      CEntity loActualOwner = loCDB.Schema.Entities.Item (mlPrimaryEntityID.ToString ());
      CEntity loActualRelatedToEntity = loCDB.Schema.Entities.Item(mlRelatedEntityID.ToString());
      DateTime loCurrTimestamp = modDateTime.UTCNow() ;
      CPassThroughQuery loQuery = new CPassThroughQuery();
      // The link name is the owner's LogicalName, an underscore and the related CollectionName,
      // and the display name is the owner's Name followed by the CollectionName in brackets. For
      // example, "acct" and "Contacts" give "acct_Contacts", and "Account (Contacts)".
      modDBSchemaHelper.AddRelationship (moPersistCtx,loActualOwner.LogicalName + "_" + loActualRelatedToEntity.CollectionName,loActualOwner.Name + " (" + loActualRelatedToEntity.CollectionName+ ")",mlPrimaryEntityID,mlPrimaryAttributeID,mlRelatedEntityID,mlRelatedAttributeID,meRelationshipType,0);
      //Now get the logical
      loQuery.SQL = " SELECT PERelation.RelationshipID AS RelationshipID,PERelation.DisplayName AS DisplayName, PELogical.EntityID AS PrimaryEntityID, PELogical.EntityName AS PrimaryEntityName, PEActual.SchemaName AS PrimaryEntitySchemaName, PELogical.CollectionName AS PrimaryEntityCollectionName, " +
                    " PEAttributeActual.FieldListID AS PrimaryAttributeID, PEAttributeActual.FieldName AS PrimaryAttributeName, PEAttributeActual.SchemaName AS PrimaryAttributeSchemaName, NULL AS PIESchemaName, " +
                    " NULL AS ILHSAttributeSchemaName, NULL AS RIESchemaName, NULL AS IRHSAttributeSchemaName, RELogical.EntityID AS RelatedEntityID, " +
                    " RELogical.EntityName AS RelatedEntityName, REActual.SchemaName AS RelatedEntitySchemaName, RELogical.CollectionName AS RelatedEntityCollectionName, REAttributeActual.FieldListID AS RelatedAttributeID, " +
                    " REAttributeActual.FieldName AS RelatedAttributeName,REAttributeActual.SchemaName AS RelatedAttributeSchemaName, PERelation.RelationshipMask AS RelationshipMask, PERelation.RelationshipType AS RelationshipType, " +
                    " PIEEntity.SchemaName AS PIEEntitySchemaName, PIEAttribute.SchemaName AS PIEAttributeSchemaName, PIECondition.ConditionOperator AS PIEConditionOp, PIECondition.Value AS PIEConditionValue, NULL AS RIEEntitySchemaName, " +
                    " NULL AS RIEAttributeSchemaName, 0 AS RIEConditionOp, NULL AS RIEConditionValue " +
                    " FROM (tblEntity AS REActual INNER JOIN tblFieldList AS REAttributeActual ON REActual.EntityID = REAttributeActual.EntityID) " +
                    " INNER JOIN (tblEntity AS RELogical INNER JOIN ((tblEntity AS PEActual " +
                    " INNER JOIN tblFieldList AS PEAttributeActual ON PEActual.EntityID = PEAttributeActual.EntityID) " +
                    " INNER JOIN (tblEntity AS PELogical INNER JOIN (tblEntity AS PIEEntity " +
                    " RIGHT JOIN ((tblRelationship AS PERelation LEFT JOIN tblExtraJoinCondition AS PIECondition ON PERelation.RelationshipID = PIECondition.RelationshipID) " +
                    " LEFT JOIN tblFieldList AS PIEAttribute ON PIECondition.FieldListID = PIEAttribute.FieldListID) ON PIEEntity.EntityID = PIEAttribute.EntityID)  " +
                    " ON PELogical.EntityID = PERelation.ReferencedEntityID) ON PEAttributeActual.FieldListID = PERelation.ReferencedAttributeID) " +
                    " ON RELogical.EntityID = PERelation.ReferencingEntityID) ON REAttributeActual.FieldListID = PERelation.ReferencingAttributeID WHERE PERelation.ReferencingEntityID = " + mlPrimaryEntityID.ToString() + 
                    " AND PERelation.ReferencingAttributeID = " + mlPrimaryAttributeID.ToString() + " AND PERelation.ReferencedEntityID = " + mlRelatedEntityID.ToString() +
                    " AND PERelation.ReferencedAttributeID = " + mlRelatedAttributeID.ToString();

      // The read-back finds the new row by its four entity and attribute IDs and returns NULL or 0
      // for every intersect and related-side condition column, so after Insert those fields stay
      // empty or equal-to.
      DataTable ldtTemp =  moPersistCtx.Execute(loQuery ) ;

      // When no row comes back the fields keep their caller-set values and OID stays 0, yet the
      // object is still marked clean and loaded.
      if (ldtTemp != null && ldtTemp.Rows.Count > 0)
      {
        CLoadFromDataset loArg = new CLoadFromDataset ();
        // Only the first row is used; the LEFT JOIN to tblExtraJoinCondition yields one row per
        // condition, so later conditions are not loaded.
        loArg.Fields = ldtTemp.Rows[0];
        LoadFromDataset(loArg );
      }

      ((IPersistData)this).ResetDirty ();
      meObjectStatus = ObjectStatus.osLoaded;

    }

    /// <summary>
    /// Only a CLoadFromDataset argument fills the fields; any other argument leaves them unchanged
    /// but still marks the object clean and loaded.
    /// </summary>
    void IPersistData.Load(IArguments poArgument)
    {
      //VB Name - clsRelationship:IPersistData_Load
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      if (poArgument is CLoadFromDataset)
        LoadFromDataset ((CLoadFromDataset)poArgument );

      ((IPersistData)this).ResetDirty () ;
      meObjectStatus = ObjectStatus.osLoaded;
    }

    /// <summary>
    /// Nothing is written here, so setter changes on an existing link stay in memory and the dirty
    /// bit stays set.
    /// </summary>
    void IPersistData.Update(bool pbValidate)
    { 
      //relationships are not updated
    }

    /// <summary>
    /// Performs no checks and returns false.
    /// </summary>
    bool IPersistData.Validate()
    {
      return false;
    }

    #region Implementation of Data on load from DB
    /// <summary>
    /// Copies one row into the fields; the row must contain every column named below, because the
    /// DataRow indexer throws for an unknown column name.
    /// </summary>
    private void LoadFromDataset(CLoadFromDataset poArg)
    {
      //VB Name - clsRelationship.LoadFromDataset
      //Task ID - T8512
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      DataRow loFields = null;

      loFields = poArg.Fields;

      // Convert.ToInt32 throws on DBNull, so the ID, mask and type columns must never be NULL in
      // the source query.
      this.mlOID = Convert.ToInt32 (loFields["RelationshipID"]);
      msDisplayName = Convert.ToString (loFields["DisplayName"]);
      mlPrimaryEntityID = Convert.ToInt32 (loFields["PrimaryEntityID"]);
      // A NULL column comes back as DBNull.Value, whose ToString is an empty string, so text
      // fields end up as "" rather than null.
      msPrimaryEntityName = loFields["PrimaryEntityName"] ?.ToString () ?? "";
      msPrimaryEntitySchemaName = loFields["PrimaryEntitySchemaName"] ?.ToString () ?? "";
      // A negative entity ID sends the schema name through GetVirtualEntitySchemaName; a zero or
      // positive ID keeps the name as read.
      if (mlPrimaryEntityID < 0)
        msPrimaryEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName (msPrimaryEntitySchemaName);


      msPrimaryEntityCollectionName = loFields["PrimaryEntityCollectionName"] ?.ToString () ?? "";
      mlPrimaryAttributeID = Convert.ToInt32 (loFields["PrimaryAttributeID"]);
      msPrimaryAttributeName = loFields["PrimaryAttributeName"] ?.ToString () ?? "";
      msPrimaryAttributeSchemaName = loFields["PrimaryAttributeSchemaName"] ?.ToString () ?? "";
      msPIESchemaName = loFields["PIESchemaName"] ?.ToString () ?? "";
      msILHSAttributeSchemaName = loFields["ILHSAttributeSchemaName"] ?.ToString () ?? "";
      msRIESchemaName = loFields["RIESchemaName"] ?.ToString () ?? "";
      msIRHSAttributeSchemaName = loFields["IRHSAttributeSchemaName"] ?.ToString () ?? "";
      mlRelatedEntityID = Convert.ToInt32 (loFields["RelatedEntityID"]);
      msRelatedEntityName = loFields["RelatedEntityName"] ?.ToString () ?? "";
      msRelatedEntitySchemaName = loFields["RelatedEntitySchemaName"] ?.ToString () ?? "";
      if (mlRelatedEntityID < 0)
        msRelatedEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName (msRelatedEntitySchemaName);

      msRelatedEntityCollectionName = loFields["RelatedEntityCollectionName"] ?.ToString () ?? "";
      mlRelatedAttributeID = Convert.ToInt32 (loFields["RelatedAttributeID"]);
      msRelatedAttributeName = loFields["RelatedAttributeName"] ?.ToString () ?? "";
      msRelatedAttributeSchemaName = loFields["RelatedAttributeSchemaName"] ?.ToString () ?? "";
      mlRelationshipMask = Convert.ToInt32 (loFields["RelationshipMask"]);
      // The integer is cast to the enum with no range check, so an unknown stored value is kept as
      // is.
      meRelationshipType = (RelationshipTypeEnum)Convert.ToInt32 (loFields["RelationshipType"]);
      msPIEEntitySchemaName = loFields["PIEEntitySchemaName"] ?.ToString () ?? "";
      // This name is always passed through the helper, whatever the entity's ID and even when it
      // is empty.
      msPIEEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName (msPIEEntitySchemaName);
      msPIEAttributeSchemaName = loFields["PIEAttributeSchemaName"] ?.ToString () ?? "";

      // A NULL operator appears when no condition row was joined, and is stored as equal-to.
      if (loFields["PIEConditionOp"] == System.DBNull.Value)
        mePIEConditionOp = ConditionOperatorEnum.dcoEqualto;
      else
        mePIEConditionOp = (ConditionOperatorEnum)Convert.ToInt32 (loFields["PIEConditionOp"]);


      msPIEConditionValue = loFields["PIEConditionValue"] ?.ToString () ?? "";
      msRIEEntitySchemaName = loFields["RIEEntitySchemaName"] ?.ToString () ?? "";
      // As on the primary side, this schema name always goes through GetVirtualEntitySchemaName.
      msRIEEntitySchemaName = moddmsHelper.GetVirtualEntitySchemaName (msRIEEntitySchemaName);

      msRIEAttributeSchemaName = loFields["RIEAttributeSchemaName"] ?.ToString () ?? "";

      if (loFields["RIEConditionOp"] == System.DBNull.Value)
        meRIEConditionOp = ConditionOperatorEnum.dcoEqualto;
      else
        meRIEConditionOp = (ConditionOperatorEnum)Convert.ToInt32 (loFields["RIEConditionOp"]);


      msRIEConditionValue = loFields["RIEConditionValue"] ?.ToString () ?? "";
    }
    #endregion
  }

  /// <summary>
  /// This object is used to process reminders that are specific to certain user.  Reminders can
  /// either be relative to a certain date in which case you just need to pop up a form that present
  /// that particular registered user with the reminder to view/edit the reminders, or relative to a dcObject
  /// (i.e. a reminder that is set to alert the registered user to update an opportunity).
  /// Task ID - T8606
  /// Status - Web GA
  /// Validation - Passed
  /// Comments - None
  /// </summary>
  public class CReminder : dmsHelper.IPersistData , IEntity
  {

    /// <summary>
    /// Declares only vfNotSet (0).
    /// </summary>
    [Flags ]
    enum ReminderObjValidateFlags 
    {
      vfNotSet = 0
    }

    /// <summary>
    /// Setters OR in efIsDirty, ResetDirty restores efNoChange, and Update uses the bit to decide
    /// whether to write anything.
    /// </summary>
    [Flags ]
    enum ReminderObjEditFlags
    {
      efNoChange = 0,
      efIsDirty = 1
    }

    //Physical data
    private IPersistContext moPersistCtx;
    /// <summary>
    /// Copied from the load argument's Cache value.
    /// </summary>
    private bool mbCacheInfo;
    private ObjectStatus meObjectStatus;
    private ReminderObjEditFlags meEditFlag;

    //table tblReminder
    private int mlOID;
    /// <summary>
    /// The reminder's owner; Validate fails when it is null, and Update and Insert both read its
    /// ID.
    /// </summary>
    private ISecurityPrincipal moReminderFor;
    private string msNote = string.Empty;
    private DateTime mtReminderDate = DateTime.FromOADate(0) ;
    /// <summary>
    /// Loaded from the row, with NULL read as 0; Insert stores NULL and Update does not write this
    /// column.
    /// </summary>
    private int miTemplateIDMask;
    private int miDisplayMask;
    private bool mbIsAcknowledeged;
    /// <summary>
    /// Copied from the load argument's ObjectSpaceID.
    /// </summary>
    private string msObjectSpaceID = string.Empty;
    //table tblReminder

    public CReminder()
    {
      //VB Name - clsReminder:Class_Initialize
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      mlOID = 0;
      miTemplateIDMask = 0;
      // DateTime.Parse on a string that holds only a time gives today's date at noon, parsed with
      // the current culture's rules.
      mtReminderDate = System.DateTime.Parse ("12:00:00 PM");
    
      meObjectStatus = ObjectStatus.osEmpty ;
    }

    #region Properties
    public int OID
    {
      //VB Name - clsReminder:OID
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get { return mlOID ;}
    }

    public ISecurityPrincipal ReminderFor
    {
      //VB Name - clsReminder:ReminderFor
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get { return moReminderFor ;}
      // Any assignment, even of the same principal, marks the reminder dirty.
      set 
      {
        //VB Name - clsReminder:ReminderFor
        //Task ID - T8606
        //Status - Web GA
        //Validation - Passed
        //Comments - None
        moReminderFor = value ;
        meEditFlag |= ReminderObjEditFlags.efIsDirty;
      }
    }

    public string Note
    {
      //VB Name - clsReminder:Note
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get {return msNote;}
      set 
      { 
        msNote = value;
        meEditFlag |= ReminderObjEditFlags.efIsDirty;
      }
    }

    public DateTime ReminderDate
    {
      //VB Name - clsReminder:ReminderDate
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get { return mtReminderDate ;}
      set 
      {
        //VB Name - clsReminder:ReminderDate
        //Task ID - T8606
        //Status - Web GA
        //Validation - Passed
        //Comments - None
        mtReminderDate = value ;
        meEditFlag |= ReminderObjEditFlags.efIsDirty;
      }
    }

    /// <summary>
    /// Read-only; the value comes only from a loaded row.
    /// </summary>
    public int TemplateIDMask
    {
      //VB Name - clsReminder:TemplateIDMask
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get { return miTemplateIDMask;}
    }
    /// <summary>
    /// Written by Update; Insert stores NULL for this column whatever value is set here.
    /// </summary>
    public int DisplayMask
    {
      //VB Name - clsReminder:DisplayMask
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get {return miDisplayMask;}
      set 
      {
        //VB Name - clsReminder:DisplayMask
        //Task ID - T8606
        //Status - Web GA
        //Validation - Passed
        //Comments - None
        miDisplayMask = value ;
        meEditFlag |= ReminderObjEditFlags.efIsDirty;
      }
    }

    public bool IsAcknowledeged
    {
      //VB Name - clsReminder:IsAcknowledeged
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get{return mbIsAcknowledeged;}
      set 
      {
        //VB Name - clsReminder:IsAcknowledeged
        //Task ID - T8606
        //Status - Web GA
        //Validation - Passed
        //Comments - None
        mbIsAcknowledeged = value ;
        meEditFlag |= ReminderObjEditFlags.efIsDirty;
      }
    }
    #endregion  

    /// <summary>
    /// The reminder's OID doubles as its entity ID and ID name, and the type code comes from
    /// DMSEntityType.detReminder.
    /// </summary>
    int IEntity.EntityID
    {
      get{ return mlOID; }
    }

    string IEntity.EntityIDName
    {
      get{ return mlOID.ToString(); }
    }

    int IEntity.EntityTypeCode
    {
      get {return (int)modEnumerations.DMSEntityType.detReminder; } 
    }

    string IEntity.EntityTypeName
    {
      //the reminder object is actually one of the system object, therefore not sure whether
      //we need to implement it
      //implemenation is require for attach a reference object to a reminder object,
      //but not at this moment since reminder will be a special object.
      get {return string.Empty ;}
    }

    /// <summary>
    /// Always 0, matching the existing note that reminders carry no versions.
    /// </summary>
    int IEntity.MajorVersion
    {
      //reminder object is special object does not support versioning
      get {return 0;}
    }

    int IEntity.MinorVersion
    {
      //reminder object is special object does not support versioning
      get {return 0;}
    }

    string IPersistData.ID
    {
      //VB Name - clsReminder.IPersistData_ID
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get{ return  mlOID.ToString(); }
    }

    /// <summary>
    /// Returns -1 when efIsDirty is set and 0 otherwise; Update returns early on 0.
    /// </summary>
    int IPersistData.IsDirty
    {
      //VB Name - clsReminder.IPersistData_IsDirty
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get
      {
        //VB Name - clsReminder.IPersistData_IsDirty
        //Task ID - T8606
        //Status - Web GA
        //Validation - Passed
        //Comments - None
          int liValue = 0 ;

          if ((meEditFlag & ReminderObjEditFlags.efIsDirty) == ReminderObjEditFlags.efIsDirty )
            liValue = -1;
          else
            liValue = 0;

          return liValue ;
      }

    }
    
    IPersistContext IPersistData.PersistContext
    {
      //VB Name - clsReminder.IPersistData_PersistContext
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get{return moPersistCtx;}
      set{moPersistCtx = value;}
    }

    ObjectStatus IPersistData.Status
    {
      //VB Name - clsReminder.IPersistData_Status
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      get {return meObjectStatus;}
    }
    
    /// <summary>
    /// Casts the argument straight to CLoadFromDataset, so any other argument type throws
    /// InvalidCastException before a field changes.
    /// </summary>
    void IPersistData.Load(IArguments poArgument)
    {
      //Overide the PersistData.Load
      //We need directly load data from the dataset rather than use sql statement to form
      //the data to be load.

      //VB Name - clsReminder.IPersistData_Load
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      CSecurityObjectProxy oUser = null;
      CLoadFromDataset loArg;

      loArg = (CLoadFromDataset)poArgument;

      DataRow loFields =  loArg.Fields;

      // ReminderID, ReminderDate, UserID and IsAcknowledeged go through Convert calls that throw
      // on DBNull, so these columns must hold values.
      mlOID = Convert.ToInt32 (loFields["ReminderID"]);
      mtReminderDate = Convert.ToDateTime (loFields["ReminderDate"]);
      msNote = loFields["Note"] ?.ToString () ?? "";

      // A new proxy is built from the row's UserID and UserIDName with its type fixed to User, and
      // no lookup of the principal takes place.
      oUser = new CSecurityObjectProxy () ;
      oUser.ID = Convert.ToInt32(loFields["UserID"]);
      oUser.Name = loFields["UserIDName"]?.ToString() ?? "";
      oUser.PrincipalType = SecurityPrincipalTypeEnum.User;  
      moReminderFor = oUser ;
      
      // NULL masks load as 0, which is how the NULLs written by Insert read back.
      if(loFields["TemplateIDMask"] == DBNull.Value)
        miTemplateIDMask = 0;
      else
        miTemplateIDMask = Convert.ToInt32 (loFields["TemplateIDMask"]);

      if(loFields["DisplayMask"] == DBNull.Value)
        miDisplayMask = 0;
      else
        miDisplayMask = Convert.ToInt32 (loFields["DisplayMask"]);

      // Fields are assigned directly here, not through the setters, and ResetDirty then clears any
      // edits made before the load.
      mbIsAcknowledeged = Convert.ToBoolean (loFields["IsAcknowledeged"]);
      
      ((IPersistData)this).ResetDirty () ;
      mbCacheInfo = loArg.Cache;
      msObjectSpaceID = loArg.ObjectSpaceID;
      meObjectStatus = ObjectStatus.osLoaded;
    }

    void IPersistData.ResetDirty()
    {
      //VB Name - clsReminder.IPersistData_ResetDirty
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
        meEditFlag = ReminderObjEditFlags.efNoChange;
    }

    /// <summary>
    /// Writes every editable column in one UPDATE keyed by OID, stamps ModifiedDate with the UTC
    /// time now, and then marks the reminder loaded and clean.
    /// </summary>
    void IPersistData.Update(bool pbValidate)
    {
      //VB Name - clsReminder.IPersistData_Update
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      if (((IPersistData)this).IsDirty == 0  )
        return ;

      if (pbValidate == true)
      {
        // When validation fails, nothing is written and the dirty bit stays set.
        if (((IPersistData)this).Validate() == false )
          return ;
      }

      string lsSQL;
      DateTime ldtDT;
      ldtDT = modDateTime.UTCNow ();

      //Update the current action.
      lsSQL = " UPDATE tblReminder SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldtDT) ;       
      lsSQL += ",UserID = " + moReminderFor.ID.ToString();
      lsSQL += ",DisplayMask = " + miDisplayMask.ToString();
      // The adaptor formats each value for the SQL text; the note goes through DBStringW with the
      // arguments shown.
      lsSQL += ",Note = " + moPersistCtx.Adaptor().DBStringW(msNote, true,255);
      lsSQL += ",ReminderDate = " + moPersistCtx.Adaptor().DBDateTime(mtReminderDate);
      lsSQL += ",IsAcknowledeged = " + moPersistCtx.Adaptor().DBBool(mbIsAcknowledeged);      
      lsSQL += " WHERE ReminderID = " + mlOID.ToString();
      CPassThroughQuery loQuery = new CPassThroughQuery();
      loQuery.SQL = lsSQL ;
      moPersistCtx.ExecuteNonQuery(loQuery );

      meObjectStatus = ObjectStatus.osLoaded;

      ((IPersistData)this).ResetDirty ();
    }

    /// <summary>
    /// Deletes the reminder's link rows first and its own row second, both by OID; the in-memory
    /// fields are left as they are.
    /// </summary>
    void IPersistData.Delete()
    { 
      //VB Name - clsReminder.IPersistData_Delete
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      CPassThroughQuery loQuery = new CPassThroughQuery();
      //delete the object
      loQuery.SQL = " DELETE FROM tblEntityReminderLink WHERE ReminderID = " + mlOID.ToString();
      moPersistCtx.ExecuteNonQuery(loQuery ) ;

      loQuery.SQL = " DELETE FROM tblReminder WHERE ReminderID = " + mlOID.ToString();
      moPersistCtx.ExecuteNonQuery(loQuery ) ;

      meObjectStatus = ObjectStatus.osDeleted;
    }

    /// <summary>
    /// Takes a new ID from the generator, inserts the row with CreatedDate and ModifiedDate both
    /// set to the same UTC time, and then adopts that ID as OID.
    /// </summary>
    void IPersistData.Insert(bool pbValidate)
    {
      //VB Name - clsReminder.IPersistData_Insert
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None
      if (pbValidate == true)
      {
        if (((IPersistData)this).Validate() == false)
          return ;
      }   

      DateTime ldtDT;
      ldtDT = modDateTime.UTCNow ();

      CAutoValueGenerator autoGenerator = new CAutoValueGenerator();
      // The generator returns the ID as a string; that string goes into the SQL unquoted and is
      // later converted to the OID.
      string lsDisplayID = autoGenerator.GetNextID(moPersistCtx,(int)modEnumerations.DMSEntityType.detReminder);

      // The VALUES below follow this column order; TemplateIDMask and DisplayMask are written as
      // NULL.
      string lsStatement = " INSERT INTO tblReminder (ReminderID,UserID,Note,ReminderDate,TemplateIDMask,DisplayMask,IsAcknowledeged,CreatedDate,ModifiedDate) VALUES (";
      lsStatement += lsDisplayID + ",";
      lsStatement += (moReminderFor.ID).ToString() + ",";
      lsStatement += moPersistCtx.Adaptor().DBStringW(msNote, true, 255) + ",";
      lsStatement += moPersistCtx.Adaptor().DBDateTime(mtReminderDate) + ",";
      lsStatement += "NULL,";
      lsStatement += "NULL,";
      lsStatement += moPersistCtx.Adaptor().DBBool(mbIsAcknowledeged) + ",";
      lsStatement += moPersistCtx.Adaptor().DBDateTime(ldtDT) + ",";
      lsStatement += moPersistCtx.Adaptor().DBDateTime(ldtDT);
      lsStatement += ")";

      CPassThroughQuery loQuery = new CPassThroughQuery();
      loQuery.SQL = lsStatement;
      moPersistCtx.ExecuteNonQuery(loQuery );     

      // OID is set only after the statement has run, so a non-numeric ID would throw here after
      // the row was already written.
      mlOID = Convert.ToInt32(lsDisplayID);
      
      meObjectStatus = ObjectStatus.osLoaded ;

      ((IPersistData)this).ResetDirty () ;
    }

    /// <summary>
    /// Checks only that ReminderFor is set; when it is not, it calls modErrorHandling.RaiseError
    /// with this code and source, then returns false.
    /// </summary>
    bool IPersistData.Validate()
    {
      //VB Name - clsReminder.IPersistData_Validate
      //Task ID - T8606
      //Status - Web GA
      //Validation - Passed
      //Comments - None

      if (moReminderFor == null)
      {
        modErrorHandling.RaiseError(modErrorNumbers.ERR_USER_NOTSET,"CReminder:IPersistData_Validate");
        return false ;
      }
      return true;
    }
  }
}
