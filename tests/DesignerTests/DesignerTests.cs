using System;
using System.IO;
using System.Text.RegularExpressions;
using Wkfdesigner;
using WkfHelper;
using wkfdp;
using WkfServerTests;
using Xunit;

namespace DesignerTests
{
    /// <summary>
    /// The workflow designer (Wkfdesigner) mounted on its own workflow database on MariaDB (made afresh from
    /// schema/workflow-mysql.sql) and on the activity catalogue at.xml where the designer opens it.
    /// What a test adds to the catalogue it deletes again.
    /// </summary>
    [Collection("designer")]
    public class DesignerTests
    {
        private const string DB_NAME = "wkfdesigner_tests";
        private static bool mbDBMade;

        private static CWkfDesigner Mount()
        {
            lock (typeof(DesignerTests))
            {
                if (!mbDBMade)
                {
                    ServerRun.NewWorkflowDB(DB_NAME);
                    mbDBMade = true;
                }
            }
            CIniFileHandler loIni = new CIniFileHandler();
            loIni.Mount(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "designer-tests.ini"));
            CGenericDPConnector loConnector = new CGenericDPConnector();
            loConnector.Init(loIni);
            CWkfDesigner loDesigner = new CWkfDesigner();
            loDesigner.Mount(loConnector);
            return loDesigner;
        }

        private static string NewName(string psPrefix)
        {
            return psPrefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static CActivity AddActivity(CWkfDesigner poDesigner, CWkfDefinition poDef, string psClassID, string psName)
        {
            CActivity loActivity = poDesigner.CreateActivity(psClassID);
            loActivity.DisplayName = psName;
            poDef.Activities.Add(loActivity);
            return loActivity;
        }

        private static CSwitch AddSwitch(CWkfDefinition poDef, CSwitch.EnumSwitchType peType, string psName)
        {
            CSwitch loSwitch = new CSwitch();
            loSwitch.SwitchType = peType;
            loSwitch.DisplayName = psName;
            poDef.Switches.Add(loSwitch);
            return loSwitch;
        }

        private static CTransition Connect(CWkfDefinition poDef, string psFrom, EnumNodeType peFrom, string psTo, EnumNodeType peTo, string psCondition = "")
        {
            CTransition loTransition = new CTransition();
            loTransition.SetFromNode(psFrom, peFrom);
            loTransition.SetToNode(psTo, peTo);
            poDef.Transitions.Add(loTransition);
            loTransition.Condition = psCondition;
            return loTransition;
        }

        /// <summary>
        /// start -> Check (reads the Amount field) -> XOR split: Check.VALUE > 100 -> Approve (people of
        /// the role Managers), else -> Archive (mark as record) -> XOR join -> end; process parameter
        /// Document, activity property and parameter values set.
        /// </summary>
        private static CWkfDefinition NewDefinition(CWkfDesigner poDesigner, string psName)
        {
            CWkfDefinition loDef = new CWkfDefinition();
            loDef.Name = psName;
            loDef.Description = "Approval of large amounts";
            loDef.CreatorName = "designer tests";

            CParameter loParam = new CParameter();
            loParam.Name = "Document";
            loParam.DisplayName = "Document";
            loParam.Datatype = wkfDataTypeEnum.dtText;
            loParam.ParameterType = wkfParameterTypeEnum.ptIn;
            loDef.Parameters.Add(loParam);

            CSwitch loStart = AddSwitch(loDef, CSwitch.EnumSwitchType.stStartSwitch, "Start");
            CSwitch loEnd = AddSwitch(loDef, CSwitch.EnumSwitchType.stEndSwitch, "End");
            CSwitch loSplit = AddSwitch(loDef, CSwitch.EnumSwitchType.stXorSplit, "Choose");
            CSwitch loJoin = AddSwitch(loDef, CSwitch.EnumSwitchType.stXorJoin, "Merge");
            CActivity loCheck = AddActivity(poDesigner, loDef, "Activities.GetNumericFieldValue", "Check");
            loCheck.SetStartTime(5, wkfDurationUnitsEnum.duMinutes);
            loCheck.SetDuration(2, wkfDurationUnitsEnum.duHours);
            loCheck.Properties.Item("FIELDNAME").Value = "Amount";
            loCheck.Parameters.Item("VALUE").Value = 0.0;
            CActivity loApprove = AddActivity(poDesigner, loDef, "Activities.DocApproval", "Approve");
            loApprove.Properties.Item("ROLE").Value = "Managers";
            CActivity loArchive = AddActivity(poDesigner, loDef, "Activities.MarkAsRecord", "Archive");
            loArchive.Properties.Item("REASON").Value = "small amount";

            Connect(loDef, loStart.GUID, EnumNodeType.nodeSwitch, loCheck.GUID, EnumNodeType.nodeActivity);
            Connect(loDef, loCheck.GUID, EnumNodeType.nodeActivity, loSplit.GUID, EnumNodeType.nodeSwitch);
            Connect(loDef, loSplit.GUID, EnumNodeType.nodeSwitch, loApprove.GUID, EnumNodeType.nodeActivity, "Check.VALUE > 100");
            Connect(loDef, loSplit.GUID, EnumNodeType.nodeSwitch, loArchive.GUID, EnumNodeType.nodeActivity, "Check.VALUE <= 100");
            Connect(loDef, loApprove.GUID, EnumNodeType.nodeActivity, loJoin.GUID, EnumNodeType.nodeSwitch);
            Connect(loDef, loArchive.GUID, EnumNodeType.nodeActivity, loJoin.GUID, EnumNodeType.nodeSwitch);
            Connect(loDef, loJoin.GUID, EnumNodeType.nodeSwitch, loEnd.GUID, EnumNodeType.nodeSwitch);
            return loDef;
        }

        private static CActivity ActivityNamed(CWkfDefinition poDef, string psName)
        {
            foreach (CActivity loActivity in poDef.Activities)
                if (loActivity.DisplayName == psName)
                    return loActivity;
            return null;
        }

        private static string[] Conditions(CWkfDefinition poDef)
        {
            System.Collections.Generic.List<string> laConditions = new System.Collections.Generic.List<string>();
            foreach (CTransition loTransition in poDef.Transitions)
                if (loTransition.Condition.Trim().Length > 0)
                    laConditions.Add(loTransition.Condition.Trim());
            laConditions.Sort(StringComparer.Ordinal);
            return laConditions.ToArray();
        }

        // The catalogue lists its categories and templates; a category and a template are added,
        // changed and deleted.
        [Fact]
        public void CatalogueCategoriesAndTemplatesAreListedAddedChangedAndDeleted()
        {
            CWkfDesigner loDesigner = Mount();
            Assert.Equal("Notification", loDesigner.ActivityCategories().Item("Notification").DisplayName);
            Assert.Equal("Activities.Notify", loDesigner.ActivityTemplates("Notification").Item("Notify").ClassID);

            string sCategory = NewName("Tests");
            CActivityCategory loCategory = new CActivityCategory();
            loCategory.Name = sCategory;
            loCategory.DisplayName = "Test steps";
            loDesigner.SaveActivityCategory(loCategory);
            loCategory = loDesigner.ActivityCategories().Item(sCategory);
            Assert.Equal("Test steps", loCategory.DisplayName);

            string sClassID = NewName("Activities.Test");
            CActivityTemplate loTemplate = new CActivityTemplate();
            loTemplate.Name = "Test step";
            loTemplate.ClassID = sClassID;
            loTemplate.Category = sCategory;
            loTemplate.ActivityType = wkfActivityTypeEnum.atComposite;
            loDesigner.SaveActivityTemplate(loTemplate);

            loTemplate = loDesigner.ActivityTemplateByID(sClassID);
            CATParameter loParam = new CATParameter();
            loParam.Name = "RESULT";
            loParam.DisplayName = "Result";
            loParam.ParameterType = wkfParameterTypeEnum.ptOut;
            loTemplate.Parameters.Add(loParam);
            loTemplate.Name = "Checked step";
            loDesigner.SaveActivityTemplate(loTemplate);

            // a category renamed takes its templates with it
            loCategory.Name = sCategory + "b";
            loCategory.DisplayName = "Checked steps";
            loDesigner.SaveActivityCategory(loCategory);
            Assert.False(loDesigner.ActivityCategories().Exist(sCategory));
            Assert.Equal("Checked steps", loDesigner.ActivityCategories().Item(sCategory + "b").DisplayName);

            loTemplate = loDesigner.ActivityTemplates(sCategory + "b").Item("Checked step");
            Assert.Equal(sClassID, loTemplate.ClassID);
            Assert.Equal(wkfActivityTypeEnum.atComposite, loTemplate.ActivityType);
            Assert.Equal(wkfParameterTypeEnum.ptOut, loTemplate.Parameters.Item("RESULT").ParameterType);
            Assert.Equal("Result", loTemplate.Parameters.Item("RESULT").DisplayName);
            Assert.Equal(wkfParameterTypeEnum.ptOut, loDesigner.CreateActivity(sClassID).Parameters.Item("RESULT").ParameterType);

            Assert.True(loDesigner.DeleteActivityTemplate(sClassID));
            Assert.True(loDesigner.DeleteActivityCategory(sCategory + "b"));
            Assert.Null(loDesigner.ActivityTemplateByID(sClassID));
            Assert.False(loDesigner.ActivityCategories().Exist(sCategory + "b"));

            // a property of a shipped template is changed, and changed back
            CActivityTemplate loWait = loDesigner.ActivityTemplateByID("Activities.Wait");
            loWait.Properties.Item("OFFSET").DisplayName = "Offset in hours";
            loDesigner.SaveActivityTemplate(loWait);
            try
            {
                CATProperty loOffset = loDesigner.ActivityTemplateByID("Activities.Wait").Properties.Item("OFFSET");
                Assert.Equal("Offset in hours", loOffset.DisplayName);
                Assert.Equal(wkfDataTypeEnum.dtInteger, loOffset.Datatype);
                Assert.Equal(0, loOffset.Value);
                Assert.Equal(0, loDesigner.CreateActivity("Activities.Wait").Properties.Item("OFFSET").Value);
            }
            finally
            {
                loWait = loDesigner.ActivityTemplateByID("Activities.Wait");
                loWait.Properties.Item("OFFSET").DisplayName = "Offset";
                loDesigner.SaveActivityTemplate(loWait);
            }
        }

        // A saved template whose class ID is changed twice is saved under the last one.
        [Fact]
        public void TemplateClassIDChangedTwiceIsSaved()
        {
            CWkfDesigner loDesigner = Mount();
            string sClassID = NewName("Activities.Test");
            CActivityTemplate loTemplate = new CActivityTemplate();
            loTemplate.Name = "Renamed step";
            loTemplate.ClassID = sClassID;
            loTemplate.Category = "Notification";
            loTemplate.ActivityType = wkfActivityTypeEnum.atAtomic;
            loDesigner.SaveActivityTemplate(loTemplate);
            try
            {
                loTemplate = loDesigner.ActivityTemplateByID(sClassID);
                loTemplate.ClassID = sClassID + "b";
                loTemplate.ClassID = sClassID + "c";
                loDesigner.SaveActivityTemplate(loTemplate);
                Assert.Null(loDesigner.ActivityTemplateByID(sClassID));
                Assert.Equal("Renamed step", loDesigner.ActivityTemplateByID(sClassID + "c").Name);
            }
            finally
            {
                loDesigner.DeleteActivityTemplate(sClassID);
                loDesigner.DeleteActivityTemplate(sClassID + "c");
            }
        }

        // A definition with activities, switches, conditions, process and activity parameters and
        // properties is saved, loaded back by a second designer and deleted.
        [Fact]
        public void DefinitionIsSavedLoadedAndDeleted()
        {
            CWkfDesigner loDesigner = Mount();
            string sName = NewName("Approval ");
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, sName));
            Assert.True(loDef.ID > 0);
            Assert.False(loDef.IsDirty);

            CWkfDefinition loLoaded = Mount().WorkflowDefinitions().Item(loDef.ID.ToString());
            Assert.Equal(sName, loLoaded.Name);
            Assert.Equal(wkfWorkflowStateEnum.wsUnderReview, loLoaded.State);
            Assert.Equal(3, loLoaded.Activities.Count);
            Assert.Equal(4, loLoaded.Switches.Count);
            Assert.Equal(7, loLoaded.Transitions.Count);
            Assert.Equal(wkfDataTypeEnum.dtText, loLoaded.Parameters.Item("Document").Datatype);
            CActivity loCheck = ActivityNamed(loLoaded, "Check");
            Assert.Equal("Activities.GetNumericFieldValue", loCheck.ClassID);
            Assert.Equal("Amount", loCheck.Properties.Item("FIELDNAME").Value);
            Assert.Equal("Managers", ActivityNamed(loLoaded, "Approve").Properties.Item("ROLE").Value);
            Assert.Equal(wkfActivityTypeEnum.atComposite, ActivityNamed(loLoaded, "Approve").ActivityType);
            Assert.Equal(new[] { "Check.Value <= 100", "Check.Value > 100" }, Conditions(loLoaded));

            Assert.True(loDesigner.DeleteWorkflowDefinition(loDef.ID));
            Assert.False(Mount().WorkflowDefinitions().Exist(loDef.ID.ToString()));
        }

        // Publishing checks the composite activities' THRESHOLD / MAX_RESOURCE_TO_BE_ALLOCATED /
        // MIN_RESPONSE_TO_RECEIVE / ROLE and the ROLE of manual atomic ones (TRIGGER 0).
        [Fact]
        public void PublishChecksTheActivities()
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, NewName("Publish ")));
            Assert.True(loDesigner.PublishWkfDefinition(loDef));
            Assert.Equal(wkfWorkflowStateEnum.wsPublish, Mount().WorkflowDefinitions().Item(loDef.ID.ToString()).State);

            // fewer responses allowed than asked for
            CWkfDefinition loBad = NewDefinition(loDesigner, NewName("Unpublishable "));
            CActivity loApprove = ActivityNamed(loBad, "Approve");
            loApprove.Properties.Item("MIN_RESPONSE_TO_RECEIVE").Value = 3;
            loApprove.Properties.Item("MAX_RESOURCE_TO_BE_ALLOCATED").Value = 2;
            loBad = loDesigner.SaveWorkflowDefinition(loBad);
            Assert.False(loDesigner.PublishWkfDefinition(loBad));

            // a manual atomic activity without a role
            CWkfDefinition loManual = NewDefinition(loDesigner, NewName("Manual "));
            ActivityNamed(loManual, "Archive").Properties.Item("TRIGGER").Value = 0;
            loManual = loDesigner.SaveWorkflowDefinition(loManual);
            Assert.False(loDesigner.PublishWkfDefinition(loManual));

            CWkfDefinitionCollection loAll = Mount().WorkflowDefinitions();
            Assert.Equal(wkfWorkflowStateEnum.wsUnderReview, loAll.Item(loBad.ID.ToString()).State);
            Assert.Equal(wkfWorkflowStateEnum.wsUnderReview, loAll.Item(loManual.ID.ToString()).State);
            foreach (CWkfDefinition loOne in new[] { loDef, loBad, loManual })
                loDesigner.DeleteWorkflowDefinition(loOne.ID);
        }

        /// <summary>Publishes a saved definition whose activity has the given property values; deletes it again.</summary>
        private static bool PublishWith(CWkfDesigner poDesigner, string psActivity, params object[] paNameValues)
        {
            CWkfDefinition loDef = NewDefinition(poDesigner, NewName("Checked "));
            for (int i = 0; i < paNameValues.Length; i += 2)
                ActivityNamed(loDef, psActivity).Properties.Item((string)paNameValues[i]).Value = paNameValues[i + 1];
            loDef = poDesigner.SaveWorkflowDefinition(loDef);
            bool lbPublished = poDesigner.PublishWkfDefinition(loDef);
            poDesigner.DeleteWorkflowDefinition(loDef.ID);
            return lbPublished;
        }

        // The other checks of publishing: threshold below the minimum response, a composite activity
        // without a role; a manual atomic activity with a role passes.
        [Fact]
        public void PublishRefusesEachFailedCheck()
        {
            CWkfDesigner loDesigner = Mount();
            Assert.False(PublishWith(loDesigner, "Approve", "MAX_RESOURCE_TO_BE_ALLOCATED", 3, "MIN_RESPONSE_TO_RECEIVE", 2, "THRESHOLD", 1));
            Assert.True(PublishWith(loDesigner, "Approve", "MAX_RESOURCE_TO_BE_ALLOCATED", 3, "MIN_RESPONSE_TO_RECEIVE", 2, "THRESHOLD", 2));
            Assert.False(PublishWith(loDesigner, "Approve", "ROLE", null));
            Assert.True(PublishWith(loDesigner, "Archive", "TRIGGER", 0, "ROLE", "Records"));
        }

        // A saved definition exported to XML and imported back is the same definition.
        [Fact]
        public void DefinitionIsExportedAndImported()
        {
            CWkfDesigner loDesigner = Mount();
            string sName = NewName("Export ");
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, sName));
            string sXml = loDesigner.ExportWorkflowDefinition(Mount().WorkflowDefinitions().Item(loDef.ID.ToString()));
            Assert.Contains("<name><![CDATA[" + sName + "]]></name>", sXml);

            CWkfDefinition loImported = loDesigner.ImportWorkflowDefinition(sXml);
            loImported.Name = sName + " copy";
            loImported = loDesigner.SaveWorkflowDefinition(loImported);
            Assert.NotEqual(loDef.ID, loImported.ID);

            CWkfDefinition loCopy = Mount().WorkflowDefinitions().Item(loImported.ID.ToString());
            Assert.Equal(3, loCopy.Activities.Count);
            Assert.Equal(4, loCopy.Switches.Count);
            Assert.Equal(7, loCopy.Transitions.Count);
            CActivity loCheck = ActivityNamed(loCopy, "Check");
            Assert.Equal("Amount", loCheck.Properties.Item("FIELDNAME").Value);
            Assert.Equal(5, loCheck.StartTime);
            Assert.Equal(wkfDurationUnitsEnum.duMinutes, loCheck.StartTimeUnit);
            Assert.Equal(2, loCheck.Duration);
            Assert.Equal(wkfDurationUnitsEnum.duHours, loCheck.DurationUnit);
            Assert.Equal("Managers", ActivityNamed(loCopy, "Approve").Properties.Item("ROLE").Value);
            Assert.Equal(wkfDataTypeEnum.dtText, loCopy.Parameters.Item("Document").Datatype);
            Assert.Equal(new[] { "Check.Value <= 100", "Check.Value > 100" }, Conditions(loCopy));
            loDesigner.DeleteWorkflowDefinition(loDef.ID);
            loDesigner.DeleteWorkflowDefinition(loImported.ID);
        }

        // Process parameters with a number and a date for their value are saved and loaded back.
        [Fact]
        public void TypedParameterValuesAreSavedAndLoaded()
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = NewDefinition(loDesigner, NewName("Typed "));
            CParameter loAmount = new CParameter();
            loAmount.Name = "Amount";
            loAmount.DisplayName = "Amount";
            loAmount.Datatype = wkfDataTypeEnum.dtNumber;
            loAmount.ParameterType = wkfParameterTypeEnum.ptIn;
            loAmount.Value = 150.5;
            loDef.Parameters.Add(loAmount);
            CParameter loDue = new CParameter();
            loDue.Name = "Due";
            loDue.DisplayName = "Due";
            loDue.Datatype = wkfDataTypeEnum.dtDate;
            loDue.ParameterType = wkfParameterTypeEnum.ptIn;
            loDue.Value = new DateTime(2026, 12, 31);
            loDef.Parameters.Add(loDue);
            loDef = loDesigner.SaveWorkflowDefinition(loDef);
            Assert.True(loDef.ID > 0);

            CWkfDefinition loLoaded = Mount().WorkflowDefinitions().Item(loDef.ID.ToString());
            Assert.Equal(150.5, loLoaded.Parameters.Item("Amount").Value);
            Assert.Equal(new DateTime(2026, 12, 31), loLoaded.Parameters.Item("Due").Value);
            loDesigner.DeleteWorkflowDefinition(loDef.ID);
        }

        // A saved process parameter removed is deleted when the definition is saved again.
        [Fact]
        public void RemovedParameterIsDeleted()
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, NewName("Unparameterised ")));
            CWkfDefinition loLoaded = Mount().WorkflowDefinitions().Item(loDef.ID.ToString());
            loLoaded.Parameters.Remove("Document");
            loDesigner.SaveWorkflowDefinition(loLoaded);
            Assert.False(Mount().WorkflowDefinitions().Item(loDef.ID.ToString()).Parameters.Exist("Document"));
            loDesigner.DeleteWorkflowDefinition(loDef.ID);
        }

        // A property removed from a template (not saved) is no longer in it.
        [Fact]
        public void RemovedTemplatePropertyIsGone()
        {
            CActivityTemplate loWait = Mount().ActivityTemplateByID("Activities.Wait");
            int liCount = loWait.Properties.Count;
            loWait.Properties.Remove("OFFSET");
            Assert.False(loWait.Properties.Exist("OFFSET"));
            Assert.Equal(liCount - 1, loWait.Properties.Count);
        }

        // A property removed from a template by its index is no longer in it, nor is an index past the last.
        [Fact]
        public void TemplatePropertyRemovedByIndexIsGone()
        {
            CActivityTemplate loWait = Mount().ActivityTemplateByID("Activities.Wait");
            int liCount = loWait.Properties.Count;
            loWait.Properties.Remove(0);
            Assert.False(loWait.Properties.Exist("NAME"));
            Assert.Equal(liCount - 1, loWait.Properties.Count);
            Assert.False(loWait.Properties.Exist(liCount - 1));
        }

        // A date and time value of a template property is saved; a renamed property is saved under its new name.
        [Fact]
        public void TemplatePropertyDateTimeValueAndNewNameAreSaved()
        {
            CWkfDesigner loDesigner = Mount();
            CActivityTemplate loWait = loDesigner.ActivityTemplateByID("Activities.Wait");
            loWait.Properties.Item("STARTING_FROM").Value = new DateTime(2026, 12, 31, 18, 0, 0);
            loWait.Properties.Item("OFFSET").Name = "OFFSET_HOURS";
            loDesigner.SaveActivityTemplate(loWait);
            try
            {
                loWait = loDesigner.ActivityTemplateByID("Activities.Wait");
                Assert.Equal(new DateTime(2026, 12, 31, 18, 0, 0), loWait.Properties.Item("STARTING_FROM").Value);
                Assert.False(loWait.Properties.Exist("OFFSET"));
                Assert.True(loWait.Properties.Exist("OFFSET_HOURS"));
            }
            finally
            {
                loWait = loDesigner.ActivityTemplateByID("Activities.Wait");
                loWait.Properties.Item("STARTING_FROM").IsNullValue = true;
                if (loWait.Properties.Exist("OFFSET_HOURS"))
                    loWait.Properties.Item("OFFSET_HOURS").Name = "OFFSET";
                loDesigner.SaveActivityTemplate(loWait);
            }
        }

        // A template parameter of date and time with a default value is saved; renamed, it is saved under its new name.
        [Fact]
        public void TemplateDateTimeParameterIsSavedAndRenamed()
        {
            CWkfDesigner loDesigner = Mount();
            string sClassID = NewName("Activities.Test");
            CActivityTemplate loTemplate = new CActivityTemplate();
            loTemplate.Name = "Dated step";
            loTemplate.ClassID = sClassID;
            loTemplate.Category = "Notification";
            loDesigner.SaveActivityTemplate(loTemplate);
            try
            {
                loTemplate = loDesigner.ActivityTemplateByID(sClassID);
                CATParameter loParam = new CATParameter();
                loParam.Name = "DUE";
                loParam.Datatype = wkfDataTypeEnum.dtDateTime;
                loParam.Defaultvalue = new DateTime(2026, 12, 31, 18, 0, 0);
                loTemplate.Parameters.Add(loParam);
                loDesigner.SaveActivityTemplate(loTemplate);
                loTemplate = loDesigner.ActivityTemplateByID(sClassID);
                Assert.Equal(new DateTime(2026, 12, 31, 18, 0, 0), loTemplate.Parameters.Item("DUE").Defaultvalue);

                loTemplate.Parameters.Item("DUE").Name = "DUEDATE";
                loDesigner.SaveActivityTemplate(loTemplate);
                loTemplate = loDesigner.ActivityTemplateByID(sClassID);
                Assert.False(loTemplate.Parameters.Exist("DUE"));
                Assert.True(loTemplate.Parameters.Exist("DUEDATE"));
            }
            finally
            {
                loDesigner.DeleteActivityTemplate(sClassID);
            }
        }

        // The condition of a saved transition, removed or changed to one on a date, is saved as it is now.
        [Theory]
        [InlineData("", "Check.Value <= 100")]
        [InlineData("document.CreatedDate > #12/31/2026#", "Check.Value <= 100|document.CreatedDate > #12/31/2026#")]
        public void ChangedConditionIsSaved(string psCondition, string psExpected)
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, NewName("Conditioned ")));
            CWkfDefinition loLoaded = Mount().WorkflowDefinitions().Item(loDef.ID.ToString());
            foreach (CTransition loTransition in loLoaded.Transitions)
                if (loTransition.Condition.Trim() == "Check.Value > 100")
                    loTransition.Condition = psCondition;
            loDesigner.SaveWorkflowDefinition(loLoaded);

            Assert.Equal(psExpected.Split('|'), Conditions(Mount().WorkflowDefinitions().Item(loDef.ID.ToString())));
            loDesigner.DeleteWorkflowDefinition(loDef.ID);
        }

        // A saved switch renamed is saved again under its own ID.
        [Fact]
        public void RenamedSwitchIsSaved()
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, NewName("Switched ")));
            CWkfDefinition loLoaded = Mount().WorkflowDefinitions().Item(loDef.ID.ToString());
            foreach (CSwitch loSwitch in loLoaded.Switches)
                if (loSwitch.DisplayName == "Choose")
                    loSwitch.DisplayName = "Decide";
            loDesigner.SaveWorkflowDefinition(loLoaded);

            bool lbFound = false;
            foreach (CSwitch loSwitch in Mount().WorkflowDefinitions().Item(loDef.ID.ToString()).Switches)
                lbFound |= loSwitch.DisplayName == "Decide";
            Assert.True(lbFound);
            loDesigner.DeleteWorkflowDefinition(loDef.ID);
        }

        // A text property value with an ampersand and angle brackets is exported and imported as it is.
        [Fact]
        public void PropertyTextWithMarkupCharactersIsExportedAndImported()
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = NewDefinition(loDesigner, NewName("Marked "));
            ActivityNamed(loDef, "Archive").Properties.Item("REASON").Value = "small & <cheap>";
            loDef = loDesigner.SaveWorkflowDefinition(loDef);

            CWkfDefinition loImported = loDesigner.ImportWorkflowDefinition(loDesigner.ExportWorkflowDefinition(Mount().WorkflowDefinitions().Item(loDef.ID.ToString())));
            Assert.Equal("small & <cheap>", ActivityNamed(loImported, "Archive").Properties.Item("REASON").Value);
            loDesigner.DeleteWorkflowDefinition(loDef.ID);
        }

        // A definition without its creator, or named like another one, is not saved.
        [Fact]
        public void DefinitionWithoutCreatorOrWithATakenNameIsNotSaved()
        {
            CWkfDesigner loDesigner = Mount();
            string sName = NewName("Taken ");
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, sName));

            CWkfDefinition loSameName = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, sName));
            Assert.Equal(-1, loSameName.ID);
            CWkfDefinition loNoCreator = NewDefinition(loDesigner, NewName("Nobody's "));
            loNoCreator.CreatorName = "";
            Assert.Equal(-1, loDesigner.SaveWorkflowDefinition(loNoCreator).ID);

            loDesigner.DeleteWorkflowDefinition(loDef.ID);
        }

        // A definition saved and published here is one the workflow server runs: the instance starts at
        // Check, and once Check is done (with VALUE 0) the XOR split takes "Check.VALUE <= 100".
        [Fact]
        public void SavedDefinitionRunsOnTheWorkflowServer()
        {
            CWkfDesigner loDesigner = Mount();
            CWkfDefinition loDef = loDesigner.SaveWorkflowDefinition(NewDefinition(loDesigner, NewName("Run ")));
            Assert.True(loDesigner.PublishWkfDefinition(loDef));

            string sIni = ServerRun.WriteIni(DB_NAME);
            ServerRun loRun = ServerRun.Run(sIni, "start " + loDef.ID + " Order Document=contract");
            Match loProcess = Regex.Match(loRun.Output, "^process ([0-9]+)$", RegexOptions.Multiline);
            Assert.True(loProcess.Success, loRun.Output + loRun.Error);
            string sTasks = ServerRun.Run(sIni, "tasks " + loProcess.Groups[1].Value).Output;
            Match loCheck = Regex.Match(sTasks, "^task ([0-9]+) activity=Check ", RegexOptions.Multiline);
            Assert.True(loCheck.Success, sTasks);

            // skipping moves an activity on whose handler is not beside the engine
            ServerRun.Run(sIni, "skip " + loCheck.Groups[1].Value);
            sTasks = ServerRun.Run(sIni, "tasks " + loProcess.Groups[1].Value).Output;
            Assert.Contains("activity=Archive ", sTasks);
            Assert.DoesNotContain("activity=Approve ", sTasks);
        }
    }
}
