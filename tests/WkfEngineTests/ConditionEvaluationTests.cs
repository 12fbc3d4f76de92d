/*
 * The condition evaluation job: the designer (Wkfdesigner) parses a transition condition over an
 * activity's parameters (CTransition.Condition -> ParseCondition) and stores its locale-neutral form
 * through the transitions data source; the engine (wkfeng) parses that stored text with its own rules
 * on Renrato.Parser and evaluates it against the process instance's GlobalParameters.
 * WorkflowStore is an in-memory data provider holding one process definition (7) with the activity
 * "Approve" (1) and one process instance (99).
 */
using System;
using System.Collections.Generic;
using Renrato.Parser.Base;
using WkfHelper;
using Xunit;
using Designer = Wkfdesigner;
using Engine = wkfeng;

namespace WkfEngineTests
{
    public class ConditionEvaluationTests
    {
        private const int PROC_DEF_ID = 7;
        private const int ACTIVITY_ID = 1;
        private const int PROC_INSTANCE_ID = 99;

        [Fact]
        public void DesignedConditionHoldsForTheInstanceValues()
        {
            var loStore = new WorkflowStore(150m, "done");

            string lsStored = DesignCondition(loStore, "Approve.Amount > 100 AND Approve.Status = 'done'");

            Assert.Equal("Approve.Amount > 100 AND Approve.Status = 'done'", lsStored.Trim());
            Assert.Equal(true, EvaluateOnEngine(loStore, lsStored));
        }

        [Fact]
        public void DesignedConditionFailsForTheInstanceValues()
        {
            var loStore = new WorkflowStore(150m, "done");

            string lsStored = DesignCondition(loStore, "Approve.Amount >= 200 OR Approve.Status Like 'rej*'");

            Assert.Equal(false, EvaluateOnEngine(loStore, lsStored));
        }

        [Fact]
        public void FractionalValueIsReadUnderADecimalCommaCulture()
        {
            var loStore = new WorkflowStore(2m, "done");
            System.Globalization.CultureInfo loCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(true, EvaluateOnEngine(loStore, "Approve.Amount > 1.5"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = loCulture;
            }
        }

        [Fact]
        public void LikeAndMixedOperatorsFollowTheParsedTree()
        {
            var loStore = new WorkflowStore(80m, "done");

            string lsStored = DesignCondition(loStore, "Approve.Amount < 100 AND Approve.Status Like 'do*' OR Approve.Amount = 5");

            Assert.Equal(true, EvaluateOnEngine(loStore, lsStored));
        }

        [Fact]
        public void MalformedConditionIsRejectedByTheParser()
        {
            var loStore = new WorkflowStore(150m, "done");

            Assert.Null(EvaluateOnEngine(loStore, "Approve.Amount >"));
        }

        [Fact]
        public void BracketedParameterNameIsReadAsTheParameter()
        {
            var loStore = new WorkflowStore(150m, "done");

            Assert.Equal(true, EvaluateOnEngine(loStore, "Approve.[Amount] > 100"));
        }

        // Designer side: a transition of a new definition holding the stored activity.
        private static string DesignCondition(WorkflowStore poStore, string psCondition)
        {
            var loActivity = (Designer.CActivity)Activator.CreateInstance(typeof(Designer.CActivity), true);
            loActivity.Deserialize(poStore, NewDatasetArgument(poStore.ActivityRow));

            var loDefinition = new Designer.CWkfDefinition();
            loDefinition.Activities.Add(loActivity);
            Designer.CTransition loTransition = loDefinition.Transitions.Add(new Designer.CTransition());
            loTransition.SetFromNode(loActivity.GUID, EnumNodeType.nodeActivity);
            loTransition.SetToNode(loActivity.GUID, EnumNodeType.nodeActivity);

            loTransition.Condition = psCondition;
            loTransition.Serialize(poStore, true);

            Assert.NotNull(poStore.StoredCondition);
            return poStore.StoredCondition;
        }

        // Engine side: the stored text parsed with wkfeng's rules and evaluated.
        private static bool? EvaluateOnEngine(WorkflowStore poStore, string psCondition)
        {
            var loGlobals = new Engine.GlobalParameters();
            loGlobals.Load(poStore, PROC_DEF_ID, PROC_INSTANCE_ID);

            var loTokenizer = new Engine.Tokenizer();
            loTokenizer.init(psCondition);
            IParser loParser = new Renrato.Parser.Core.Parser();
            loParser.Init(new Engine.ActionTable(), new Engine.GoToTable(), loTokenizer);
            var loExpressionRule = new Engine.ConditionExpressionRule();
            var loConditionRule = new Engine.ConditionRule();
            var loAttributeRule = new Engine.ConditionAttributeRule();
            loAttributeRule.init(loGlobals);
            loParser.RegisterReductionRule(5, loExpressionRule);
            loParser.RegisterReductionRule(6, loExpressionRule);
            loParser.RegisterReductionRule(7, loConditionRule);
            loParser.RegisterReductionRule(8, loConditionRule);
            loParser.RegisterReductionRule(9, loAttributeRule);

            if (loParser.Parse().ActionType != ActionTypeEnum.actionAccept)
                return null;
            return ((Engine.ConditionExpression)loParser.Data.Pop()).Evaluate(loGlobals);
        }

        private static IArgument NewDatasetArgument(IListItem poItem)
        {
            Type loType = typeof(Designer.CActivity).Assembly.GetType("Wkfdesigner.CLoadFromDataset");
            object loArg = Activator.CreateInstance(loType);
            loType.GetProperty("ListItem").SetValue(loArg, poItem);
            return (IArgument)loArg;
        }

        private class Row : IListItem
        {
            private readonly Dictionary<string, object> mcolValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            public Row(params object[] paNameValues)
            {
                for (int i = 0; i < paNameValues.Length; i += 2)
                    mcolValues[(string)paNameValues[i]] = paNameValues[i + 1];
            }

            public object GetValue(string psColumnHeader)
            {
                object loValue;
                return mcolValues.TryGetValue(psColumnHeader, out loValue) ? loValue : null;
            }
        }

        private class Rows : IListIterator
        {
            private readonly List<IListItem> mcolRows;
            private int mlPos = -1;

            public Rows(params IListItem[] paRows) { mcolRows = new List<IListItem>(paRows); }
            public int Count() { return mcolRows.Count; }
            public IListItem CurrentItem() { return mcolRows[mlPos]; }
            public bool GetNext() { return ++mlPos < mcolRows.Count; }
            public void Reset() { mlPos = -1; }
            public bool Exists(ref object pvIndexKey) { throw new NotSupportedException(); }
            public void Skip(int plSkipCount) { throw new NotSupportedException(); }
        }

        private class WorkflowStore : IWkfDataHandler, IActivitiesDP, IParameterValueDP, ITransitionsDP
        {
            public readonly IListItem ActivityRow = new Row("ActivityID", ACTIVITY_ID, "ActivityProcDefID", "{A1}",
                "ActivityName", "Approve", "Description", "", "ActivityType", (int)wkfActivityTypeEnum.atAtomic,
                "Priority", (int)wkfPriorityEnum.pNormal, "Subject", "", "Message", "", "ActivityTypeMask", 0, "ClassID", "");
            private readonly IListItem[] maParameterRows;
            private readonly IListItem[] maInstanceRows;
            public string StoredCondition;

            public WorkflowStore(decimal pdAmount, string psStatus)
            {
                maParameterRows = new IListItem[] {
                    ParameterRow(11, "Amount", wkfDataTypeEnum.dtNumber),
                    ParameterRow(12, "Status", wkfDataTypeEnum.dtText) };
                maInstanceRows = new IListItem[] {
                    new Row("ActivityName", "Approve", "ParameterName", "Amount", "Attributes", 2, "EntityID", 500, "NumericValue", pdAmount),
                    new Row("ActivityName", "Approve", "ParameterName", "Status", "Attributes", 2, "EntityID", 500, "TextValue", psStatus) };
            }

            private static IListItem ParameterRow(int plID, string psName, wkfDataTypeEnum peType)
            {
                return new Row("ActivityParameterID", plID, "ParameterName", psName, "DisplayName", psName,
                    "DataType", (int)peType, "Attributes", 0, "Value", null, "Min", 0d, "Max", 0d, "CreatorType", 0,
                    "ParameterType", (int)wkfParameterTypeEnum.ptIn, "FKActivityID", ACTIVITY_ID);
            }

            public string Type { get { return "MEMORY"; } }
            public object GetDataSource(DataSourceEnum peDataSource) { return this; }
            public void Init(wkflib.IDPConnector poDPConnector) { }
            public void StartSession() { }
            public void EndSession(bool pbCommit) { }

            public IListIterator GetActivitiesForProcess(int piProcessID)
            {
                return piProcessID == PROC_DEF_ID ? new Rows(ActivityRow) : new Rows();
            }

            public IListIterator GetParameterForEntity(int piEntityID)
            {
                if (piEntityID == ACTIVITY_ID) return new Rows(maParameterRows);
                if (piEntityID == PROC_INSTANCE_ID) return new Rows(maInstanceRows);
                return new Rows();
            }

            // ITransitionsDP.Add(FromNode, FromType, ToNode, ToType, Condition, WkfDefID, GUID)
            int ITransitionsDP.Add(params object[] Params)
            {
                StoredCondition = (string)Params[4];
                return 1;
            }

            bool IActivitiesDP.Delete(int piwkfDefinitionID, string psActivityID) { throw new NotSupportedException(); }
            IListIterator IActivitiesDP.GetActivityByID(int piActivityID) { throw new NotSupportedException(); }
            IListIterator IActivitiesDP.Load(string psQueryXML) { throw new NotSupportedException(); }
            bool IActivitiesDP.ActivityExist(string psName, int piWkfDefID, int piActivityID) { throw new NotSupportedException(); }
            int IActivitiesDP.Add(params object[] poParams) { throw new NotSupportedException(); }
            bool IActivitiesDP.Update(int piwkfDefinitionID, string psActivityID, params object[] poParams) { throw new NotSupportedException(); }
            bool IParameterValueDP.Delete(int piParameterID, int piActivityID) { throw new NotSupportedException(); }
            IListIterator IParameterValueDP.GetParameterByID(int piParameterID) { throw new NotSupportedException(); }
            IListIterator IParameterValueDP.Load(string psQueryXML) { throw new NotSupportedException(); }
            bool IParameterValueDP.Update(int piParameterID, params object[] poParams) { throw new NotSupportedException(); }
            int IParameterValueDP.Add(params object[] poParams) { throw new NotSupportedException(); }
            bool ITransitionsDP.Update(int piWkfDefinitionID, string psTransitionID, params object[] Params) { throw new NotSupportedException(); }
            bool ITransitionsDP.Delete(int piWkfDefinitionID, string psTransitionID) { throw new NotSupportedException(); }
            IListIterator ITransitionsDP.GetTransitionsForProcess(int piWkfDefinitionID) { throw new NotSupportedException(); }
            IListIterator ITransitionsDP.Load(string psQueryXML) { throw new NotSupportedException(); }
        }
    }
}
