using System;
using System.IO;
using WkfHelper;
using wkfdp;
using Xunit;

namespace WkfProviderTests
{
    /// <summary>
    /// The MySQL data provider (wkfmysql) mounted the way a workflow host does it: the ini read by
    /// CIniFileHandler, CGenericDPConnector over it, CDataProvideClassFactory choosing the provider
    /// by dbtype; process instances and workitems written to and read from MariaDB.
    /// </summary>
    public class MySqlProviderTests
    {
        static IWkfDataHandler OpenProvider()
        {
            CIniFileHandler loIni = new CIniFileHandler();
            loIni.Mount(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wkfprovider-mysql.ini"));
            CGenericDPConnector loConnector = new CGenericDPConnector();
            loConnector.Init(loIni);
            return (IWkfDataHandler)new CDataProvideClassFactory().GetDataProvider(loConnector);
        }

        static DateTime Now()
        {
            DateTime ldNow = DateTime.Now;
            return new DateTime(ldNow.Year, ldNow.Month, ldNow.Day, ldNow.Hour, ldNow.Minute, ldNow.Second);
        }

        static int AddProcessInstance(IProcInstanceDP poDP, string psName, DateTime pdNow)
        {
            return poDP.Add(psName, 7, pdNow, "u1", pdNow.AddDays(1), (int)EnumWorkItemState.WSACTIVE, 0,
                pdNow.AddDays(2), Guid.NewGuid().ToString(), 0, "User", "Administrator", pdNow, pdNow, pdNow, "started by the test");
        }

        [Fact]
        public void ProcessInstance_IsAddedLoadedAndUpdated()
        {
            IWkfDataHandler loProvider = OpenProvider();
            Assert.Equal("MYSQL", loProvider.Type);
            IProcInstanceDP loDP = (IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.dsProcessInstance);
            DateTime ldNow = Now();

            int liID = AddProcessInstance(loDP, "Review of O'Brien's contract", ldNow);
            Assert.True(liID > 0);

            IListIterator loList = loDP.GetProcessByID(liID);
            loList.Reset();
            Assert.True(loList.GetNext());
            IListItem loItem = loList.CurrentItem();
            Assert.Equal("Review of O'Brien's contract", loItem.GetValue("ProcInstanceName"));
            Assert.Equal(7, loItem.GetValue("FKProcDefID"));
            Assert.Equal(ldNow, loItem.GetValue("ScheduledStartTime"));
            Assert.Equal((int)EnumWorkItemState.WSACTIVE, loItem.GetValue("State"));

            Assert.True(loDP.Update(liID, "Renamed", 7, ldNow, "u1", ldNow.AddDays(1), (int)EnumWorkItemState.WSCOMPLETED, 2,
                ldNow.AddDays(2), Guid.NewGuid().ToString(), 0, "User", "Administrator", ldNow, ldNow, ldNow.AddHours(1), ""));
            Assert.Equal((int)EnumWorkItemState.WSCOMPLETED, loDP.GetCurrentState(liID));
            loList = loDP.GetProcessByID(liID);
            loList.Reset();
            loList.GetNext();
            Assert.Equal("Renamed", loList.CurrentItem().GetValue("ProcInstanceName"));
            Assert.Null(loList.CurrentItem().GetValue("Note"));
        }

        [Fact]
        public void Workitem_IsAddedLoadedAndUpdated()
        {
            IWkfDataHandler loProvider = OpenProvider();
            DateTime ldNow = Now();
            int liProcessID = AddProcessInstance((IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.DS_PROCINST), "Approval", ldNow);

            IActivityInstanceDP loTaskDP = (IActivityInstanceDP)loProvider.GetDataSource(DataSourceEnum.dsActivityInstance);
            int liTaskID = loTaskDP.Add((int)EnumWorkItemState.WSACTIVE, ldNow, ldNow.AddDays(3), "Approve", 11, liProcessID, 4, 1,
                "1", "1", "", 0, "", Guid.NewGuid().ToString(), "", 0, 0, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(),
                ldNow.AddDays(2), ldNow, ldNow, ldNow, 0, "");
            Assert.True(liTaskID > 0);

            IWorkitemsDP loDP = (IWorkitemsDP)loProvider.GetDataSource(DataSourceEnum.dpWorkitemInstance);
            int liWorkitemID = loDP.Add((int)EnumWorkItemState.WSACTIVE, ldNow, ldNow, ldNow, "u7", "User", "Jane Roe", "Please approve",
                "", liTaskID, liProcessID, 0, ldNow, 1, ldNow, ldNow.AddDays(2), ldNow.AddDays(3), 0, 0);
            Assert.True(liWorkitemID > 0);

            IListIterator loList = loDP.GetWorkItemByID(liWorkitemID);
            Assert.Equal(1, loList.Count());
            loList.Reset();
            loList.GetNext();
            Assert.Equal("Jane Roe", loList.CurrentItem().GetValue("ResourceName"));
            Assert.Equal(11, loList.CurrentItem().GetValue("FKActivityID"));

            Assert.True(loDP.Update(liWorkitemID, (int)EnumWorkItemState.WSCOMPLETED, ldNow, ldNow.AddHours(2), ldNow, "u8", "User", "John Doe",
                "Please approve", "done", liTaskID, liProcessID, 0, ldNow, 1, ldNow, ldNow.AddDays(2), ldNow.AddDays(3), 0, 0));
            Assert.Equal((int)EnumWorkItemState.WSCOMPLETED, loDP.GetCurrentState(liWorkitemID));

            loList = loDP.GetWorkItemsForAProcess(liProcessID);
            Assert.Equal(1, loList.Count());
            loList.Reset();
            loList.GetNext();
            Assert.Equal("John Doe", loList.CurrentItem().GetValue("ResourceName"));
            Assert.Equal("done", loList.CurrentItem().GetValue("Note"));
        }

        [Fact]
        public void PauseProcess_SuspendsTheWholeTree_AndResumeProcessReleasesIt()
        {
            IWkfDataHandler loProvider = OpenProvider();
            DateTime ldNow = Now();
            IProcInstanceDP loProcessDP = (IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.DS_PROCINST);
            int liParentID = AddProcessInstance(loProcessDP, "Parent", ldNow);
            // a sub process takes its parent's tree
            int liChildID = loProcessDP.Add("Child", 7, ldNow, "u1", ldNow.AddDays(1), (int)EnumWorkItemState.WSACTIVE, 0,
                ldNow.AddDays(2), Guid.NewGuid().ToString(), liParentID, "User", "Administrator", ldNow, ldNow, ldNow, "");
            IActivityInstanceDP loTaskDP = (IActivityInstanceDP)loProvider.GetDataSource(DataSourceEnum.DS_ACTINSTANCE);
            int liTaskID = loTaskDP.Add((int)EnumWorkItemState.WSACTIVE, ldNow, ldNow.AddDays(3), "Approve", 11, liChildID, 4, 1,
                "1", "1", "", 0, "", Guid.NewGuid().ToString(), "", 0, 0, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(),
                ldNow.AddDays(2), ldNow, ldNow, ldNow, 0, "");
            IWorkitemsDP loWorkitemDP = (IWorkitemsDP)loProvider.GetDataSource(DataSourceEnum.DS_WORKITEMS);
            int liWorkitemID = loWorkitemDP.Add((int)EnumWorkItemState.WSACTIVE, ldNow, ldNow, ldNow, "u7", "User", "Jane Roe", "Please approve",
                "", liTaskID, liChildID, 0, ldNow, 1, ldNow, ldNow.AddDays(2), ldNow.AddDays(3), 0, 0);

            IWkfEngineDP loEngineDP = (IWkfEngineDP)loProvider.GetDataSource(DataSourceEnum.DS_WKFENGINE);
            Assert.True(loEngineDP.PauseProcess(liParentID));
            int liSuspended = (int)(EnumWorkItemState.WSACTIVE | EnumWorkItemState.WSSUSPEND);
            Assert.Equal(liSuspended, loProcessDP.GetCurrentState(liParentID));
            Assert.Equal(liSuspended, loProcessDP.GetCurrentState(liChildID));
            Assert.Equal(liSuspended, loTaskDP.GetCurrentState(liTaskID));
            Assert.Equal(liSuspended, loWorkitemDP.GetCurrentState(liWorkitemID));

            Assert.True(loEngineDP.ResumeProcess(liChildID));
            Assert.Equal((int)EnumWorkItemState.WSACTIVE, loProcessDP.GetCurrentState(liParentID));
            Assert.Equal((int)EnumWorkItemState.WSACTIVE, loTaskDP.GetCurrentState(liTaskID));
            Assert.Equal((int)EnumWorkItemState.WSACTIVE, loWorkitemDP.GetCurrentState(liWorkitemID));
        }

        [Fact]
        public void ProcessParameter_KeepsLookupTypeCodeAndListAttributeInTheirColumns()
        {
            IWkfDataHandler loProvider = OpenProvider();
            int liProcessID = AddProcessInstance((IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.DS_PROCINST), "Lookup", Now());
            IProcInstanceParamsDP loDP = (IProcInstanceParamsDP)loProvider.GetDataSource(DataSourceEnum.wkfProcInstParams);
            int liID = loDP.Add(liProcessID, "Customer", "ACME", 1, 0, 0d, 0d, 0, "CUST", "Name", "");

            using (var loConn = new System.Data.Odbc.OdbcConnection("DRIVER={RENRATO-MySQL Unicode};SERVER=127.0.0.1;DATABASE=renrato_wkf;UID=renrato;PWD=renrato"))
            {
                loConn.Open();
                var loReader = new System.Data.Odbc.OdbcCommand("SELECT LookupTypeCode, ListAttribute FROM tblProcInstanceData WHERE ProcInstanceDataID = " + liID, loConn).ExecuteReader();
                Assert.True(loReader.Read());
                Assert.Equal("CUST", loReader.GetString(0));
                Assert.Equal("Name", loReader.GetString(1));
            }
        }

        [Fact]
        public void ProcessParameterByID_ComesOnceWithItsOwnInstance()
        {
            IWkfDataHandler loProvider = OpenProvider();
            IProcInstanceDP loProcessDP = (IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.DS_PROCINST);
            int liProcDefID = 900000 + new Random().Next(99999);
            DateTime ldNow = Now();
            int liFirstID = loProcessDP.Add("First", liProcDefID, ldNow, "u1", ldNow, (int)EnumWorkItemState.WSACTIVE, 0,
                ldNow, Guid.NewGuid().ToString(), 0, "User", "Administrator", ldNow, ldNow, ldNow, "");
            loProcessDP.Add("Second", liProcDefID, ldNow, "u1", ldNow, (int)EnumWorkItemState.WSACTIVE, 0,
                ldNow, Guid.NewGuid().ToString(), 0, "User", "Administrator", ldNow, ldNow, ldNow, "");
            ((IProcessParamsDP)loProvider.GetDataSource(DataSourceEnum.DS_PROCESSPARAMS)).Add(liProcDefID, "Customer", "", 1, "", 0, 1, 0d, 0d, 0, "", "", "", "");
            IProcInstanceParamsDP loDP = (IProcInstanceParamsDP)loProvider.GetDataSource(DataSourceEnum.wkfProcInstParams);
            int liID = loDP.Add(liFirstID, "Customer", "ACME", 1, 0, 0d, 0d, 0, "", "", "");

            IListIterator loList = loDP.GetParameterByID(liID);
            Assert.Equal(1, loList.Count());
            loList.Reset();
            loList.GetNext();
            Assert.Equal(liFirstID, loList.CurrentItem().GetValue("ProcInstanceID"));
        }

        [Fact]
        public void SessionEndedWithoutCommit_KeepsNothingOfItsWrites()
        {
            IWkfDataHandler loProvider = OpenProvider();
            IProcInstanceDP loDP = (IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.dsProcessInstance);
            loProvider.StartSession();
            int liID = AddProcessInstance(loDP, "Saved, then cancelled", Now());
            Assert.True(liID > 0);
            loProvider.EndSession(false);

            Assert.Equal(0, loDP.GetProcessByID(liID).Count());
        }

        [Fact]
        public void PauseProcess_OfAnIdWithoutProcessRow_ChangesNothing()
        {
            IWkfDataHandler loProvider = OpenProvider();
            IWkfEngineDP loEngineDP = (IWkfEngineDP)loProvider.GetDataSource(DataSourceEnum.DS_WKFENGINE);
            Assert.False(loEngineDP.PauseProcess(-4711));
            Assert.False(loEngineDP.ResumeProcess(-4711));
        }

        [Fact]
        public void ActivityUpdate_ChangesOnlyTheActivityWithThatProcDefID()
        {
            IWkfDataHandler loProvider = OpenProvider();
            IActivitiesDP loDP = (IActivitiesDP)loProvider.GetDataSource(DataSourceEnum.dsACTIVITIES);
            int liProcDefID = 900000 + new Random().Next(99999);
            int liUnderscoreID = loDP.Add("Check", "", 1, 0, 0, 0, 0, liProcDefID, 0, "", "", "A_1", 0, 0, 0, "Activities.EndWorkflow");
            int liOtherID = loDP.Add("Archive", "", 1, 0, 0, 0, 0, liProcDefID, 0, "", "", "AB1", 0, 0, 0, "Activities.EndWorkflow");

            Assert.True(loDP.Update(liProcDefID, "A_1", "Check again", "", 1, 0, 0, 0, 0, liProcDefID, 0, "", "", "A_1", 0, 0, 0, "Activities.EndWorkflow"));

            IListIterator loList = loDP.GetActivityByID(liOtherID);
            loList.Reset();
            loList.GetNext();
            Assert.Equal("Archive", loList.CurrentItem().GetValue("ActivityName"));
            loList = loDP.GetActivityByID(liUnderscoreID);
            loList.Reset();
            loList.GetNext();
            Assert.Equal("Check again", loList.CurrentItem().GetValue("ActivityName"));
        }

        [Fact]
        public void ProcessInstanceQuery_SelectsByStateBitNameAndDay()
        {
            IWkfDataHandler loProvider = OpenProvider();
            IProcInstanceDP loDP = (IProcInstanceDP)loProvider.GetDataSource(DataSourceEnum.seProcessInstance);
            DateTime ldNow = Now();
            string lsPrefix = "O'Br-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int liActiveID = AddProcessInstance(loDP, lsPrefix + " active", ldNow);
            int liClosedID = loDP.Add(lsPrefix + " closed", 7, ldNow, "u1", ldNow, (int)EnumWorkItemState.WSCOMPLETED, 0,
                ldNow, Guid.NewGuid().ToString(), 0, "User", "Administrator", ldNow, ldNow, ldNow, "");
            AddProcessInstance(loDP, "Other " + lsPrefix, ldNow);

            // State contains the open bit, the name begins with the prefix, created today
            string lsQuery =
                "<query entity=\"tblProcessInstance\" maxrows=\"0\" distinct=\"False\" columnset=\"0\"><columnset/>" +
                "<criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions>" +
                "<condition attributename=\"State\" operator=\"9\" valuetype=\"0\">" + (int)EnumWorkItemState.WSACTIVE + "</condition>" +
                "<condition attributename=\"ProcInstanceName\" operator=\"7\" valuetype=\"0\">" + lsPrefix + "</condition>" +
                "<condition attributename=\"CreatedOn\" operator=\"17\" valuetype=\"0\"></condition>" +
                "</conditions></conditionexpression></criteria><joins/>" +
                "<orderby><sort attributename=\"CreatedOn\" sortorder=\"1\"/></orderby><parameters/></query>";
            IListIterator loList = loDP.Load(lsQuery);

            Assert.Equal(1, loList.Count());
            loList.Reset();
            loList.GetNext();
            Assert.Equal(liActiveID, loList.CurrentItem().GetValue("ProcInstanceID"));
            Assert.NotEqual(liClosedID, liActiveID);
        }
    }
}
