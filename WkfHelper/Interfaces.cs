namespace WkfHelper
{
    /// <summary>An object that a data provider loads and saves.</summary>
    public interface ISerializable
    {
        bool IsDirty { get; }
        void Deserialize(IWkfDataHandler poProvider, IArgument poArgument);
        void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag);
    }

    /// <summary>Argument handed to a deserialization (the providers' and the engine's argument classes).</summary>
    public interface IArgument
    {
    }

    /// <summary>A data provider: hands out its data sources and brackets their work in sessions.</summary>
    public interface IWkfDataHandler
    {
        string Type { get; }
        object GetDataSource(DataSourceEnum peDataSource);
        void Init(wkflib.IDPConnector poDPConnector);
        void StartSession();
        void EndSession(bool pbCommit);
    }

    /// <summary>A data provider's connection to its store.</summary>
    public interface IConnection
    {
        string ConnectionString();
        void StartSession();
        void EndSession(bool Commit);
        bool TestConnection();
        IListIterator Execute(string psSQL);
        int ExecuteNonQuery(string psQuery);
        string ExecuteScalar(string psQuery, string psDefaultValue);
    }

    /// <summary>A connection that binds values to the ? markers of a statement, in order.</summary>
    public interface IParameterizedConnection
    {
        int ExecuteNonQuery(string psQuery, params object[] paValues);
        string ExecuteScalar(string psQuery, string psDefaultValue, params object[] paValues);
    }

    /// <summary>Forward list over the rows a data source returns.</summary>
    public interface IListIterator
    {
        int Count();
        IListItem CurrentItem();
        bool Exists(ref object pvIndexKey);
        bool GetNext();
        void Reset();
        void Skip(int plSkipCount);
    }

    /// <summary>One row of a list: its values by column name.</summary>
    public interface IListItem
    {
        object GetValue(string psColumnHeader);
    }

    /// <summary>A node of a workflow graph (activity or gateway).</summary>
    public interface INode
    {
        int NodeID { get; set; }
        EnumNodeType NodeType { get; set; }
    }

    /// <summary>Visitor over a condition tree.</summary>
    public interface IVisitor
    {
        bool Visit(ILeafNode poLeaf);
        bool VisitEnter(ICompositeNode poComposite);
        bool VisitLeave(ICompositeNode poComposite);
    }

    /// <summary>A leaf (single condition) of a condition tree.</summary>
    public interface ILeafNode
    {
        bool Accept(IVisitor poVisitor);
    }

    /// <summary>A composite (condition expression) of a condition tree.</summary>
    public interface ICompositeNode
    {
        bool Accept(IVisitor poVisitor);
    }

    /// <summary>Observer of a subject.</summary>
    public interface IObserver
    {
        string ID { get; }
        void Update(string psSender, int plEventID);
    }

    /// <summary>Subject that observers watch.</summary>
    public interface ISubject
    {
        int RegisterObserver(IObserver poObserver);
        void UnRegisterObserver(IObserver poObserver);
        void Notify(int plEventID);
    }
}
