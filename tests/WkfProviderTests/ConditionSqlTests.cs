using System;
using System.Linq;
using WkfHelper;
using Xunit;

namespace WkfProviderTests
{
    /// <summary>
    /// The SQL Server (wkfmssql) and Access (wkfAccess) providers turn a query's criteria into the WHERE clause
    /// of their dialect; the statements are read from the recording ADO.NET stand-in.
    /// </summary>
    public class ConditionSqlTests
    {
        sealed class Connector : wkflib.IDPConnector
        {
            public wkflib.EnumNetworkProtocol NetworkProtocol => 0;
            public string DBLocation => "dbhost";
            public string DBName => "wkf";
            public string DBType => "";
            public string Password => "";
            public string Port => "";
            public string UserName => "";
        }

        // State contains bit 4, the name begins with O'Br, created today; newest first.
        const string QUERY =
            "<query entity=\"tblProcessInstance\" maxrows=\"0\" distinct=\"False\" columnset=\"0\"><columnset/>" +
            "<criteria><conditionexpression logicaloperator=\"1\"><conditionexpressions/><conditions>" +
            "<condition attributename=\"State\" operator=\"9\" valuetype=\"0\">4</condition>" +
            "<condition attributename=\"ProcInstanceName\" operator=\"7\" valuetype=\"0\">O'Br</condition>" +
            "<condition attributename=\"CreatedOn\" operator=\"17\" valuetype=\"0\"></condition>" +
            "</conditions></conditionexpression></criteria><joins/>" +
            "<orderby><sort attributename=\"CreatedOn\" sortorder=\"1\"/></orderby><parameters/></query>";

        static string LoadProcessInstances(IWkfDataHandler poProvider)
        {
            poProvider.Init(new Connector());
            var loDP = (IProcInstanceDP)poProvider.GetDataSource(DataSourceEnum.dsPROCESS_INSTANCES);
            lock (CaptureFactory.Commands)
            {
                CaptureFactory.Commands.Clear();
                Assert.Equal(0, loDP.Load(QUERY).Count());
                return CaptureFactory.Commands.Single();
            }
        }

        [Fact]
        public void SqlServerProviderBuildsTSqlCriteria()
        {
            string lsSQL = LoadProcessInstances(new wkfmssql.CMSSqlDP());
            string lsToday = DateTime.Today.ToString("yyyyMMdd");

            Assert.StartsWith("SELECT ProcInstanceID", lsSQL);
            Assert.Contains(" WHERE  (tblProcessInstance.[State] & 4 = 4 AND tblProcessInstance.[ProcInstanceName] LIKE 'O''Br%' AND " +
                "tblProcessInstance.[CreatedOn] BETWEEN '" + lsToday + " 00:00:00' AND '" + lsToday + " 23:59:59') ", lsSQL);
            Assert.EndsWith("ORDER BY  tblProcessInstance.CreatedOn DESC", lsSQL);
        }

        [Fact]
        public void AccessProviderBuildsJetCriteria()
        {
            string lsSQL = LoadProcessInstances(new wkfAccess.CMSAccessDP());
            string lsToday = DateTime.Today.ToString("MM/dd/yyyy");

            Assert.Contains(" WHERE  ((tblProcessInstance.[State] BAND 4) = 4 AND tblProcessInstance.[ProcInstanceName] LIKE 'O''Br%' AND " +
                "tblProcessInstance.[CreatedOn] BETWEEN #" + lsToday + " 00:00:00# AND #" + lsToday + " 23:59:59#) ", lsSQL);
            Assert.EndsWith("ORDER BY  tblProcessInstance.CreatedOn DESC", lsSQL);
        }

        // The designer saves an edited switch: its id, then type, name, definition and GUID.
        [Fact]
        public void SwitchUpdateMatchesTheSwitchId()
        {
            foreach (IWkfDataHandler loProvider in new IWkfDataHandler[] { new wkfmssql.CMSSqlDP(), new wkfAccess.CMSAccessDP() })
            {
                loProvider.Init(new Connector());
                var loDP = (ISwitchesDP)loProvider.GetDataSource(DataSourceEnum.dsSwitches);
                lock (CaptureFactory.Commands)
                {
                    CaptureFactory.Commands.Clear();
                    Assert.True(loDP.Update(3, "7", 4, "Review", 3, "4f1c2d"));
                    Assert.Matches(" WHERE SwitchID = N?'?7'? AND ", CaptureFactory.Commands.Single());
                }
            }
        }

        // A task's property read by its id comes with that task's instance, not with every instance of the activity.
        [Fact]
        public void TaskPropertyByIdKeepsToItsTaskInstance()
        {
            IWkfDataHandler loSql = new wkfmssql.CMSSqlDP(), loJet = new wkfAccess.CMSAccessDP();
            loSql.Init(new Connector());
            loJet.Init(new Connector());
            lock (CaptureFactory.Commands)
            {
                CaptureFactory.Commands.Clear();
                ((wkfmssql.CAIPropertyDataDP)loSql.GetDataSource(DataSourceEnum.DS_AIPROPERTY)).GetPropertyByID(5);
                ((wkfAccess.CAIPropertyDataDP)loJet.GetDataSource(DataSourceEnum.DS_AIPROPERTY)).GetPropertyByID(5);
                Assert.Equal(2, CaptureFactory.Commands.Count);
                Assert.All(CaptureFactory.Commands, lsSQL => Assert.Contains(" WHERE AIPropertyID = 5 AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID ", lsSQL));
            }
        }

        // A process or task parameter read by its id comes with its own instance, not with every instance of the definition or activity.
        [Fact]
        public void ProcessParameterByIdKeepsToItsProcessInstance()
        {
            lock (CaptureFactory.Commands)
            {
                CaptureFactory.Commands.Clear();
                foreach (IWkfDataHandler loProvider in new IWkfDataHandler[] { new wkfmssql.CMSSqlDP(), new wkfAccess.CMSAccessDP() })
                {
                    loProvider.Init(new Connector());
                    ((IProcInstanceParamsDP)loProvider.GetDataSource(DataSourceEnum.wkfProcInstParams)).GetParameterByID(5);
                    ((ITaskParamsDP)loProvider.GetDataSource(DataSourceEnum.dsACTIVITY_INSTANCE_DATA)).GetParameterByID(5);
                }
                Assert.Equal(4, CaptureFactory.Commands.Count);
                Assert.All(CaptureFactory.Commands, lsSQL => Assert.True(lsSQL.EndsWith(" WHERE ProcInstanceDataID = 5 AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)")
                    || lsSQL.EndsWith(" WHERE AIParameterID = 5 AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)"), lsSQL));
            }
        }
    }
}
