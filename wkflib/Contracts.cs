using System;

namespace wkflib
{
    public interface IMessage
    {
        EnumMessageState State { get; }
        EnumMsgDirection Direction { get; set; }
        EnumMsgPriority Priority { get; set; }
        IAttachments Attachments { get; }
        IReceipents Receipents { get; }
        DateTime MessageDate { get; set; }
        bool HasAttachments { get; }
        bool IsDirty { get; }
        int MessageId { get; }
        int MessageType { get; set; }
        int Status { get; }
        string MessageBody { get; set; }
        string MessageToken { get; set; }
        string SenderEmailId { get; set; }
        string SenderId { get; set; }
        string SenderName { get; set; }
        string SenderType { get; set; }
        string Subject { get; set; }
        void AddAttachment(string psMimeType, string psPath, string psBody);
        void AddReceipents(string psRecipientID, string psRecipientType, string psRecipientName, string psRecipientEmailID);
        void RemoveAttachment(int piIndex);
        void RemoveAttachment(string psIndex);
        void RemoveReceipent(int piIndex);
        void RemoveReceipent(string psIndex);
        void ResetStatus(EnumMsgStatus peStatus);
        void SetStatus(EnumMsgStatus peStatus);
    }

    public interface IAttachment
    {
        bool IsDirty { get; }
        int ID { get; }
        int MessageId { get; }
        string Body { get; set; }
        string FileName { get; set; }
        string MimeType { get; set; }
    }

    public interface IProcessInstanceContext
    {
        DateTime ScheduledEndTime { get; }
        DateTime ScheduledStartTime { get; }
        DateTime ScheduledTimeout { get; }
        DateTime StartedOn { get; }
        IParameterValueCollection Parameters { get; }
        int ProcessID { get; }
        string InitiatorComments { get; }
        string InitiatorID { get; }
        string InitiatorName { get; }
        string InitiatorType { get; }
        string ProcessName { get; }
    }

    public interface ITaskContext
    {
        EnumActivityType ActivityInstanceType { get; }
        IParameterValueCollection ParameterValues { get; }
        IPropertyValueCollection Properties { get; }
        int ActivityID { get; }
        int ID { get; }
        int Priority { get; }
        int ProcessID { get; }
        int ScheduledEndTime { get; }
        double ScheduledStartTime { get; }
        int ScheduledTimeout { get; }
        int TaskID { get; }
        int TaskIndex { get; }
        int WorkitemState { get; }
        string ResourceID { get; }
        string ResourceName { get; }
        string ResourceType { get; }
    }

    public interface ICompositeTaskContext
    {
        ITaskContextCollection TaskContextCollection { get; }
        IPropertyValueCollection Properties { get; }
        int MaxResources { get; }
        int MinResponse { get; }
        int ProcessID { get; }
        int ScheduledEndTime { get; }
        int ScheduledStartTime { get; }
        int ScheduledTimeout { get; }
        int TaskID { get; }
        string Threshold { get; }
    }

    public interface IParameterValue
    {
        EnumCreatorType CreatorType { get; }
        EnumDataType DataType { get; }
        EnumObjectState State { get; }
        EnumParameterType ParameterType { get; }
        IExtAttributesCollection ExtendedAttributes { get; }
        bool IsNull { get; }
        bool Required { get; }
        double Max { get; }
        double Min { get; }
        object Value { get; set; }
        string DisplayName { get; }
        string ListAttributes { get; }
        string LookupType { get; }
        string Name { get; }
        string Relevance { get; }
    }

    public interface IParameterValueCollection
    {
        EnumObjectState State { get; }
        IParameterValue Item(int piIndexKey);
        IParameterValue Item(string psIndexKey);
        bool Exist(int piIndexKey);
        bool Exist(string psIndexKey);
        int Count { get; }
    }

    public interface IPropertyValue
    {
        EnumCreatorType CreatorType { get; }
        EnumDataType DataType { get; }
        EnumObjectState State { get; }
        IExtAttributesCollection ExtendedAttributes { get; }
        bool IsNull { get; }
        bool Required { get; }
        double Max { get; }
        double Min { get; }
        object Value { get; set; }
        string Description { get; }
        string DisplayName { get; }
        string ListAttributes { get; }
        string LookupType { get; }
        string Name { get; }
        string Relevance { get; }
    }

    public interface IPropertyValueCollection
    {
        IPropertyValue Item(int piIndexKey);
        IPropertyValue Item(string psIndexKey);
        bool Exist(int piIndexKey);
        bool Exist(string psIndexKey);
        int Count { get; }
    }

    public interface ITaskContextCollection : System.Collections.IEnumerable
    {
        ITaskContext Item(int piIndexKey);
        ITaskContext Item(string psIndexKey);
        bool Exist(int piIndexKey);
        bool Exist(string psIndexKey);
        int Count { get; }
    }

    public interface IExtendedAttribute
    {
        string Name { get; }
        string Value { get; }
    }

    public interface IExtAttributesCollection
    {
        EnumObjectState State { get; }
        IExtendedAttribute Add(string vName, string vValue);
        IExtendedAttribute Item(int piIndexKey);
        IExtendedAttribute Item(string psIndexKey);
        int Count { get; }
        void Remove(int piIndexKey);
        void Remove(string psIndexKey);
    }

    public interface IReceipents : System.Collections.IEnumerable
    {
        IResource Item(int piIndexKey);
        IResource Item(string psIndexKey);
        bool Exist(int piIndexKey);
        bool Exist(string psIndexKey);
        int Count { get; }
    }

    public interface IAttachments : System.Collections.IEnumerable
    {
        IAttachment Item(int piIndexKey);
        IAttachment Item(string psIndexKey);
        bool Exist(int piIndexKey);
        bool Exist(string psIndexKey);
        int Count { get; }
    }

    public interface IMessages
    {
        IMessage Item(int piIndexKey);
        IMessage Item(string psIndexKey);
        bool Exist(int piIndexKey);
        bool Exist(string psIndexKey);
        int Count { get; }
    }

    public interface IService
    {
        EnumServiceState State { get; }
        bool Start(IServiceManager pServiceManager);
        bool Stop();
        string ServiceName { get; }
    }

    public interface IConfigurationHandler
    {
        bool SaveSettings(string psSection, string psKey, string psValue);
        string GetSection(string psSection);
        string GetSettings(string psSection, string psKey, string psDefaultValue);
    }

    public interface IEventHandler
    {
        bool Subscribe(ISubscriber poSubscriber, string psEvent);
        void Unsubscribe(string psSubscriberName);
        void UnsubscribeToEvent(string psSubscriberName, string psEvent);
    }

    public interface ISubscriber
    {
        string Name { get; }
        void Message(string psEventID, object poSender, string plEventArg);
    }

    public interface IDPConnector
    {
        EnumNetworkProtocol NetworkProtocol { get; }
        string DBLocation { get; }
        string DBName { get; }
        string DBType { get; }
        string Password { get; }
        string Port { get; }
        string UserName { get; }
    }

    public interface IActivityRuntime
    {
        EnumCompositeTaskStatus EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput);
        EnumTaskStatus Execute(IRuntime poRuntime, ITaskContext poTaskContext);
        void Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext);
    }

    public interface IResource
    {
        string ResourceEmailID { get; }
        string ResourceID { get; }
        string ResourceName { get; }
        string ResourceType { get; }
    }


    public interface IServiceManager
    {
        IService GetService(string pServiceName);
    }

    public interface IEventArg
    {
    }

    public interface INotification
    {
        IMessage NewMessage();
        int SaveMessage(IMessage poMessage);
        bool SendMessage(int plMessageID);
        bool SendEmail(IMessage poMessage);
    }

    public interface IDataProvider
    {
    }

    public interface IRuntime
    {
        IService GetService(string psServiceName);
        IProcessInstanceContext GetProcessInstanceContext(int plProcessID);
    }

    public interface IActivityHandler
    {
        IActivityRuntime LoadHandler(IExtAttributesCollection vExtAttributes);
    }

    public interface IResourceManager
    {
        string AllocateResource(IProcessInstanceContext poPIContext, string psResourceProfile, string psRequiredResourceCount);
    }
}
