using System;

namespace WkfHelper
{
    public interface ITaskPropertyDP
    {
        bool Delete(int piPropertyID, int piActivityInstanceID);
        IListIterator Load();
        IListIterator Load(string psQueryXML);
        bool Update(int piPropertyID, params object[] poParams);
        int Add(params object[] poParams);
        IListIterator LoadTaskInstanceProperties(int piActivityID, int piTaskID);
    }

    public interface IActivitiesDP
    {
        bool Delete(int piwkfDefinitionID, string psActivityID);
        IListIterator GetActivitiesForProcess(int piProcessID);
        IListIterator GetActivityByID(int piActivityID);
        IListIterator Load(string psQueryXML = "");
        bool ActivityExist(string psName, int piWkfDefID, int piActivityID);
        int Add(params object[] poParams);
        bool Update(int piwkfDefinitionID, string psActivityID, params object[] poParams);
    }

    public interface IActivityInstanceDP
    {
        bool Delete(int piActivityInstanceID);
        int GetCurrentState(int pTaskID);
        IListIterator GetTaskByID(int TaskID);
        IListIterator Load(string psQueryXML = "");
        int Add(params object[] poParams);
        bool Update(int ActivityInstanceID, params object[] poParams);
        bool ChangeAIState(int pActivityInstanceID, int pState, int pSubState, bool pPreserveOldState = false, string pReason = "");
    }

    public interface ITaskParamsDP
    {
        int Add(params object[] poParams);
        bool Delete(int piParameterID, int piTaskID);
        IListIterator GetParameterByID(int piParameterID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int ParameterID, params object[] poParams);
        IListIterator LoadTaskInstanceParameters(int piActivityID, int piTaskID, int piTaskIndexID);
        IListIterator GetActivityInstanceData(int piTaskID, bool pbExcludeDefaultIndex);
        IListIterator GetActivityInstanceData(string QueryXml, bool ExcludeDefaultIndex);
    }

    public interface IParameterValueDP
    {
        bool Delete(int piParameterID, int piActivityID);
        IListIterator GetParameterByID(int piParameterID);
        IListIterator GetParameterForEntity(int piEntityID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piParameterID, params object[] poParams);
        int Add(params object[] poParams);
    }

    public interface IPropertyValueDP
    {
        bool Delete(int piPropertyID, int piActivityID);
        IListIterator GetPropertiesForEntity(int piEntityID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piPropertyID, params object[] poParams);
        int Add(params object[] poParams);
    }

    public interface IAttachmentDP
    {
        bool Delete(int piAttachmentID);
        IListIterator GetAttachmentsForAMessage(int MessageID);
        IListIterator Load(string psQueryXML = "");
        int Add(params object[] poParams);
        bool Update(int MessageID, int plAttachmentID, params object[] poParams);
    }

    public interface ICacheItemsDP
    {
        int Add(params object[] poParams);
        bool Delete(int cacheItemID);
        bool Update(int cacheItemID, params object[] poParams);
        IListIterator Load(string QueryXML);
    }

    public interface IMessageDP
    {
        int Add(params object[] poParams);
        int AddReceipent(int piMessageID, params object[] poParams);
        bool DeleteReceipent(int piMessageID, string RecepientName);
        IListIterator GetReceipentsForAMessage(int piMessageID);
        IListIterator GetMessageById(int piMessageID);
        IListIterator Load(string psQueryXML = "");
        bool Delete(int piMessageID);
        IListIterator LoadReceipent(string psQueryXML = "");
        bool SendMessage(int plMessageID);
        bool Update(string psMessageID, params object[] poParams);
    }

    public interface IPathInstanceDP
    {
        bool Delete(int piwkfInstanceID, int piPathInstanceID);
        bool ChangePathState(int piPathInstanceID, int piState);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piPathInstanceID, params object[] poParams);
        int Add(params object[] poParams);
    }

    public interface IProcInstanceParamsDP
    {
        int Add(params object[] poParams);
        bool Delete(int piParameterID, int piProcInstanceID);
        IListIterator GetParameterByID(int piParameterID);
        IListIterator GetParameterForProcess(int piProcessInstanceID);
        IListIterator Load(string psQueryXML = "");
        IListIterator LoadProcessInstanceParams(int piProcessDefID, int piProcessInstanceID);
        bool Update(int piParameterID, params object[] poParams);
    }

    public interface IProcInstanceDP
    {
        int Add(params object[] poParams);
        bool Delete(int piProcInstanceID);
        int GetCurrentState(int piProcessID);
        IListIterator GetProcessByID(int piProcessID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piProcInstanceID, params object[] poParams);
        bool ChangeWIState(int piCaseID, int piState, int piSubState, bool piPreserveOldState = false);
    }

    public interface IProcessParamsDP
    {
        IListIterator GetParameterByID(int piParameterID);
        IListIterator GetParameterForProcess(int piProcessID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piParameterID, params object[] poParams);
        int Add(params object[] poParams);
        bool Delete(int ParameterID);
    }

    public interface ISplitInstanceDP
    {
        bool Delete(int piwkfInstanceID, int piSplitInstanceID);
        bool ChangeSIState(int piSplitInstanceID, int piState);
        IListIterator GetSplitForAndJoin(int piPathID);
        IListIterator GetSplitForOrJoin(int plPathID);
        IListIterator GetSplitForXorJoin(int piPathID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piSplitInstanceID, params object[] poParams);
        int Add(params object[] poParams);
    }

    public interface ISwitchesDP
    {
        bool Delete(int piwkfDefinitionID, string psSwitchID);
        IListIterator GetSwitchByID(int piSwitchID);
        IListIterator GetSwitchesForProcess(int piProcessID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int piwkfDefinitionID, string psSwitchID, params object[] poParams);
        int Add(params object[] poParams);
    }

    public interface IThreadInstanceDP
    {
        bool Delete(int piwkfInstanceID, string psThreadInstanceID);
        bool ChangeThreadState(string psThreadInstanceID, int piState);
        IListIterator Load(string psQueryXML = "");
        bool Update(string psThreadInstanceID, params object[] poParams);
        string Add(params object[] poParams);
    }

    public interface ITransitionsDP
    {
        int Add(params object[] Params);
        bool Update(int piWkfDefinitionID, string psTransitionID, params object[] Params);
        bool Delete(int piWkfDefinitionID, string psTransitionID);
        IListIterator GetTransitionsForProcess(int piWkfDefinitionID);
        IListIterator Load(string psQueryXML = "");
    }

    public interface IWkfDefinitionsDP
    {
        int Add(params object[] Params);
        bool Update(int piWkfDefinitionID, params object[] Params);
        bool Delete(int piWkfDefinitionID);
        IListIterator Load(string psQueryXML = "");
        bool WorkflowDefinitionExist(string psName, int piWkfDefinitionID);
    }

    public interface IWkfEngineDP
    {
        INode GetStartNodeID(int pivProcDefID);
        IListIterator GetTransitions(int piProcdefID, int piNodeType, int piNodeDefID);
        bool InsertCaseRelatedData(int piCaseID, int piObjectID, int piObjectTypeCode, int piIndex, string psResourceID, string psResourceType, string psResourceName);
        bool PauseProcess(int piProcInstanceID);
        bool ResumeProcess(int piProcInstanceID);
        bool SkipActivity(string psFilterStr);
        bool EndProcess(int piProcInstanceID, bool pbClearLog = true);
        bool SkipPendingTaskOnSplit(int piSplitPathID);
        bool TerminateProcess(int piProcInstanceID, bool pbClearLog = true);
    }

    public interface IWorkitemsDP
    {
        bool ChangeWorkitemState(int pWorkItemID, int pState, int pSubState, bool pPreserveOldState = false);
        bool Delete(int piWorkitemID);
        int GetCurrentState(int pWorkItemID);
        IListIterator GetWorkItemByID(int piWorkitemID);
        IListIterator GetWorkItemsForAProcess(int piProcessID);
        IListIterator GetWorkItemsForATask(int piTaskID);
        IListIterator Load(string psQueryXML = "");
        bool Update(int pivWorkitemID, params object[] poParams);
        int Add(params object[] poParams);
    }

    public interface IATParametersDP
    {
        string Add(params object[] Params);
        bool Delete(string psTemplateID, string psParameterID);
        IListIterator GetParameterByID(string psTemplateID, string psParameterID);
        IListIterator GetParameterForActivity(string psTemplateID);
        IListIterator Load(string psQueryXML = "");
        bool Update(string ParameterID, params object[] Params);
    }

    public interface IATPropertiesDP
    {
        string Add(params object[] Params);
        bool Delete(string psTemplateID, string psPropertyID);
        IListIterator GetPropertyForActivity(string psTemplateID);
        IListIterator Load(string psQueryXML = "");
        bool Update(string psPropertyID, params object[] Params);
    }

    public interface IActivityTemplateDP
    {
        string Add(params object[] Params);
        bool Delete(string psTemplateID);
        IListIterator GetTemplateByCategory(string psCategoryID);
        IListIterator GetTemplateByID(string psTemplateID);
        IListIterator Load(string psQueryXML = "");
        bool TemplateExist(string psName);
        bool Update(string psTemplateID, params object[] Params);
    }

    public interface IActivityCategoryDP
    {
        bool Delete(string psCategoryID);
        bool IsLinkedToActivity(string psCategoryID);
        IListIterator Load(string psQueryXML = "");
        bool NameExist(string psName);
        bool Update(string psCategoryID, params object[] Params);
        string Add(params object[] Params);
    }

}
