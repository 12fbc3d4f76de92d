/*
 * Saved queries (tblQueries, CQueryManager) over a custom entity on MariaDB: save, read back, run
 * its rows and its count, delete.
 */
using System;
using System.Collections;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class QueryTests
    {
        [Fact]
        public void QuerySavedReadBackAndRun()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                CQueryManager loQueryMgr = new CQueryManager();
                loQueryMgr.DB = loSession.DB;
                CQueryListItem loSaved = new CQueryListItem();
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Query");
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    foreach (string lsTitle in new[] { "apple", "apricot", "banana" })
                        DataItemTests.NewItem(loDataMgr, loEntity, lsTitle);

                    CQuery loQuery = new CQuery();
                    loQuery.EntityName = loEntity.SchemaName;
                    loQuery.MaxRows = -1;
                    loQuery.Criteria = new ConditionExpression();
                    loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "gxTitle", Operator = ConditionOperatorEnum.dcoBeginsWith, Value = "ap", ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftSmallText });
                    loSaved.QueryName = DmsSession.UniqueName("query");
                    loSaved.Query = loQuery;
                    int llQuery = loQueryMgr.SaveQuery(loSaved);
                    Assert.True(llQuery > 0);

                    CQuery loReadQuery = loQueryMgr.RetriveQuery(llQuery).Query;
                    Assert.Equal(loEntity.SchemaName, loReadQuery.EntityName);
                    int llRows = 0;
                    IEnumerator loRows = loQueryMgr.ExecuteQuery(loReadQuery);
                    loRows.Reset();
                    while (loRows.MoveNext())
                    {
                        Assert.StartsWith("ap", ((CStringValue)((CDataListItem)loRows.Current).Columns["gxTitle"]).Value);
                        llRows++;
                    }
                    Assert.Equal(2, llRows);
                    loReadQuery.ColumnSet = ColumnSetEnum.csCount;
                    Assert.Equal("2", loQueryMgr.ExecuteScalarQuery(loReadQuery));
                    // Only count queries are run as scalars.
                    loReadQuery.ColumnSet = ColumnSetEnum.csAll;
                    Assert.Equal("-1", loQueryMgr.ExecuteScalarQuery(loReadQuery));
                }
                finally
                {
                    if (loSaved.OID != 0)
                        Assert.True(loQueryMgr.DeleteQuery(loSaved, "DmsRecordsTests"));
                    loSession.DropEntity(loEntity);
                }
            }
        }

        /// <summary>
        /// A saved query renamed and saved again takes the new name; saved again with an empty name
        /// it fails validation and keeps the name it has.
        /// </summary>
        [Fact]
        public void SavedQueryRenamed_EmptyNameIsNotWritten()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                CQueryManager loQueryMgr = new CQueryManager();
                loQueryMgr.DB = loSession.DB;
                CQueryListItem loSaved = new CQueryListItem();
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Renamed");
                    loSaved.QueryName = DmsSession.UniqueName("query");
                    loSaved.Query = TitleQuery(loEntity, "ap");
                    int llQuery = loQueryMgr.SaveQuery(loSaved);
                    Assert.True(llQuery > 0);

                    string lsRenamed = DmsSession.UniqueName("renamed");
                    loSaved.QueryName = lsRenamed;
                    loQueryMgr.SaveQuery(loSaved);
                    Assert.Equal(lsRenamed, loQueryMgr.RetriveQuery(llQuery).QueryName);

                    loSaved.QueryName = "";
                    loQueryMgr.SaveQuery(loSaved);
                    Assert.Equal(lsRenamed, loQueryMgr.RetriveQuery(llQuery).QueryName);
                }
                finally
                {
                    if (loSaved.OID != 0)
                        Assert.True(loQueryMgr.DeleteQuery(loSaved, "DmsRecordsTests"));
                    loSession.DropEntity(loEntity);
                }
            }
        }

        [Fact]
        public void DateTimeOnOrBeforeXDays_MatchesItemsUpToTheEndOfThatDay()
        {
            // On or before 1 day: up to yesterday 23:59:59, so only the item of 3 days ago.
            Assert.Equal("1", CountOfDateTimeItems("When", new[] { -3, 0 }, ConditionOperatorEnum.dcoOnOrBeforeXDays));
        }

        [Fact]
        public void DateTimeOnOrAfterXDays_MatchesItemsFromThatDayOn()
        {
            // On or after 1 day: from tomorrow 00:00:00 on, so only the item 3 days ahead.
            Assert.Equal("1", CountOfDateTimeItems("After", new[] { -3, 0, 3 }, ConditionOperatorEnum.dcoOnOrAfterXDays));
        }

        // Saves an item of a new entity with a date-time field at each day offset from now, and
        // counts the items that the operator selects with the value 1.
        private static string CountOfDateTimeItems(string psWhat, int[] paDayOffsets, ConditionOperatorEnum peOperator)
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, psWhat);
                    CFieldDateTime loWhen = new CFieldDateTime();
                    loWhen.FieldName = "When";
                    loEntity.SaveAttribute(loWhen);
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    foreach (int liDays in paDayOffsets)
                    {
                        CDataListItem loItem = loDataMgr.CreateDataListItem(loEntity.EntityTypeCode);
                        ((CStringValue)loItem.Columns["gxTitle"]).Value = liDays + " days";
                        ((CDateTimeValue)loItem.Columns["gxWhen"]).Value = DateTime.Now.AddDays(liDays);
                        loDataMgr.SaveDataListItem(loItem);
                    }

                    CQuery loQuery = new CQuery();
                    loQuery.EntityName = loEntity.SchemaName;
                    loQuery.MaxRows = -1;
                    loQuery.ColumnSet = ColumnSetEnum.csCount;
                    loQuery.Criteria = new ConditionExpression();
                    loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "gxWhen", Operator = peOperator, Value = "1", ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftDateTime });
                    CQueryManager loQueryMgr = new CQueryManager();
                    loQueryMgr.DB = loSession.DB;
                    return loQueryMgr.ExecuteScalarQuery(loQuery);
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }

        private static CQuery TitleQuery(CEntity poEntity, string psBeginsWith)
        {
            CQuery loQuery = new CQuery();
            loQuery.EntityName = poEntity.SchemaName;
            loQuery.MaxRows = -1;
            loQuery.Criteria = new ConditionExpression();
            loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "gxTitle", Operator = ConditionOperatorEnum.dcoBeginsWith, Value = psBeginsWith, ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftSmallText });
            return loQuery;
        }

        [Fact]
        public void ReportMasterAndDetailQueriesRun_DetailByNameAndByIndex()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Report");
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    foreach (string lsTitle in new[] { "apple", "apricot", "banana", "blueberry", "blackberry" })
                        DataItemTests.NewItem(loDataMgr, loEntity, lsTitle);
                    CReport loReport = new CReport();
                    loReport.MasterView = TitleQuery(loEntity, "");
                    foreach (string lsName in new[] { "ap", "b" })
                    {
                        CDetailView loDetail = new CDetailView();
                        loDetail.DetailViewName = "starts " + lsName;
                        loDetail.Query = TitleQuery(loEntity, lsName);
                        loReport.DetailViews.Add(loDetail);
                    }
                    CReportManager loReportMgr = new CReportManager();
                    loReportMgr.DB = loSession.DB;
                    Assert.Equal(5, loReportMgr.ExecuteMasterQuery(loReport).Count);
                    Assert.Equal(3, loReportMgr.ExecuteDetailQueryByName(loReport, "Starts B").Count);
                    Assert.Equal(2, loReportMgr.ExecuteDetailQueryByIndex(loReport, 0).Count);
                    Assert.Equal(3, loReportMgr.ExecuteDetailQueryByIndex(loReport, 1).Count);
                    CReportListItem loItem = new CReportListItem();
                    loItem.ReportName = "Fruit report";
                    loItem.Report = new CReport();
                    loItem.Report.MasterView = TitleQuery(loEntity, "");
                    int liID = loReportMgr.SaveReport(loItem);
                    Assert.True(loReportMgr.DeleteReport(loReportMgr.RetriveReport(liID), "DmsRecordsTests"));
                }
                finally
                {
                    loSession.DropEntity(loEntity);
                }
            }
        }
    }
}
