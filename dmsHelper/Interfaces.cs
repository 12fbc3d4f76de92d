/*
 * The persistence contracts the DMS object model is written against: objects that load and save
 * themselves (IPersistData) through a persist context (IPersistContext) and its database adaptor
 * (IDBAdaptor), object collections (IObjectRepository) filtered by a query (IQuery), argument
 * carriers (IArguments), serialisation, the session cache, and the visitor over condition trees.
 * Contracts only: the behaviour lives in the implementing classes.
 */
using System.Data;

namespace dmsHelper
{
    /// <summary>Marker for an argument object handed to Load, Deserialize and stored procedures; receivers switch on its type.</summary>
    public interface IArguments
    {
    }

    /// <summary>A query handed to a persist context.</summary>
    public interface IQuery
    {
        int EntityTypeCode { get; }
        int MaxRows { get; }
        int SearchMode { get; }
    }

    /// <summary>An object that loads itself from and saves itself to the database.</summary>
    public interface IPersistData
    {
        string ID { get; }
        /// <summary>-1 when changed since the last load or save, else 0.</summary>
        int IsDirty { get; }
        IPersistContext PersistContext { get; set; }
        ObjectStatus Status { get; }
        void ResetDirty();
        void Load(IArguments poArgument);
        void Insert(bool pbValidate = true);
        void Update(bool pbValidate = true);
        void Delete();
        bool Validate();
    }

    /// <summary>A database the objects persist through, with the signed-in user's identity.</summary>
    public interface IPersistContext
    {
        IDBAdaptor Adaptor();
        void BeginTrans();
        void EndTrans(TransactionEnum peTransState = TransactionEnum.Commit);
        void Open();
        void Close();
        DataTable Execute(IQuery poQuery);
        int ExecuteNonQuery(IQuery poQuery);
        string ExecuteScalar(IQuery poQuery, string psDefaultValue);
        void SaveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType);
        void RetriveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType);
        int UserID { get; }
        string UserName { get; }
        int PrimaryGroupID { get; }
        string PrimaryGroupName { get; }
        int PrincipalType { get; }
        int UserAuditID { get; }
    }

    /// <summary>The dialect of one database kind: literal formatting, SQL preparation, stored procedures and features.</summary>
    public interface IDBAdaptor
    {
        string DBBool(bool pbBoolean);
        string DBDate(System.DateTime pdDateTime);
        string DBDateTime(System.DateTime pdDateTime);
        string DBTime(System.DateTime pdDateTime);
        string DBNumber(string psNumberstr);
        string DBString(string psParameterValue, bool pbIsLargeText = false, int plLength = 255);
        string DBStringW(string psParameterValue, bool pbIsLargeText = false, int plLength = 255);
        string Box(string psParameter);
        string AccessCheckCondition(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plAccessLevel, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode);
        string PrepareSQL(IPersistContext poDB, IQuery poQuery);
        int ExecuteStoredProcedure(IPersistContext poPersistCtx, int plStoredProcedureID, object poSender, IArguments poArguments);
        bool IsSupported(DBFeatureEnum peFeature);
        bool DBAttributes(DBAttributeEnum peAttribute);
        int MaxBLOBSize();
    }

    /// <summary>A collection of persisted objects, filled on demand by its filter.</summary>
    public interface IObjectRepository
    {
        IQuery Filter { get; set; }
        void Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType = DependencyTypeEnum.dtNone, int plReferenceID = 0, bool pbCacheObject = false, string psObjectSpaceID = "");
    }

    /// <summary>An object that writes itself to a string and reads itself from arguments.</summary>
    public interface ISerializable
    {
        string Serialize();
        void Deserialize(IArguments poArgument);
    }

    /// <summary>An item kept in a session cache under its key.</summary>
    public interface ICacheItem
    {
        string Key { get; set; }
    }

    /// <summary>A keyed cache of items.</summary>
    public interface ICache
    {
        int Add(ICacheItem poCacheItem);
        bool Exist(string psKey);
        ICacheItem GetCacheItem(string psKey);
        void Remove(string psKey);
    }

    /// <summary>Visitor over a tree of composites and leaves (condition expressions).</summary>
    public interface IVisitor
    {
        bool Visit(ILeaf poLeaf);
        bool VisitEnter(IComposite poComposite);
        bool VisitLeave(IComposite poComposite);
    }

    public interface ILeaf
    {
        bool Accept(IVisitor poVisitor);
    }

    public interface IComposite
    {
        bool Accept(IVisitor poVisitor);
    }
}
