/*
 * Represents one link between two workflow nodes, each either an activity or a switch identified
 * by GUID, with an optional condition parsed into a ConditionExpression tree. A condition is held
 * in two string forms built by ToStringHashCode. The false form is the one loaded and saved, and
 * the true form is rebuilt from it on the first read of Condition. Deserialize has to bind the
 * owning workflow definition before conditions are parsed or the transition is saved, because
 * parsing and node ID lookup both read it. Serialize resolves both node IDs, saving an unsaved
 * node first, then adds or updates the row through the transitions data source, while Update
 * reacts to observer events by editing the registered condition.
 */
using System.Collections.Generic;
using WkfHelper;
using Renrato.Common;
using Renrato.Parser.Core;
using Renrato.Parser.Base;
using ActionTable = wkfeng.ActionTable;
using GoToTable = wkfeng.GoToTable;
using Tokenizer = wkfeng.Tokenizer;

namespace Wkfdesigner
{
    /// <summary>
    /// A new transition starts as emNew with no ID and both node IDs at -1; after the first insert,
    /// Serialize switches it to emEdit.
    /// </summary>
    public class CTransition : ISerializable, IObserver
    {
        private int mlTransitionID;
        private int mlWkfDefinitionID;
        private EnumNodeType meFromNodeType;
        private EnumNodeType meToNodeType;
        /// <summary>
        /// Node GUIDs identify the endpoints in memory; the integer IDs below are resolved from
        /// them at save time.
        /// </summary>
        private string msFromNodeGUID = string.Empty;
        private string msToNodeGUID = string.Empty;
        private string msTransitionWkfDefID = string.Empty;
        /// <summary>
        /// Holds the form produced by ToStringHashCode(true); it is empty until the setter fills it
        /// or the getter builds it from the stored form.
        /// </summary>
        private string msTransitionCondition = string.Empty;
        /// <summary>
        /// Holds the form produced by ToStringHashCode(false); this is the form that Deserialize
        /// reads and Serialize writes.
        /// </summary>
        private string msIntermediateTransitionCondition = string.Empty;
        /// <summary>
        /// -1 means the ID is not resolved yet; SetFromNode and SetToNode reset it so that
        /// Serialize looks the node up again.
        /// </summary>
        private int mlFromNodeID;
        private int mlToNodeID;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        private CWkfDefinition moWkfDef;
        private IWkfDataHandler moDataHandler;

        /// <summary>
        /// Holds the expression built and registered by the Condition setter; Update edits this
        /// expression.
        /// </summary>
        private ConditionExpression moConditionExp;
        internal ConditionExpression loConditionExp { get; set; }

        public CTransition()
        {
            // NEW_OBJECT_ID marks a transition that has not been inserted yet; the real ID comes
            // from the data source's Add.
            mlTransitionID = modgeneral.NEW_OBJECT_ID;
            meFromNodeType = EnumNodeType.nodeUndefined;
            meToNodeType = EnumNodeType.nodeUndefined;
            mlWkfDefinitionID = -1;
            mlFromNodeID = -1;
            mlToNodeID = -1;
            meEditMode = wkfEditModeEnum.emNew;
        }

        public int ID => mlTransitionID;

        public string FromNodeGUID => msFromNodeGUID;

        public EnumNodeType FromNodeType => meFromNodeType;

        public string ToNodeGUID => msToNodeGUID;

        public EnumNodeType ToNodeType => meToNodeType;

        public string Condition
        {
            get
            {
                ConditionExpression loConditionExpression = null;

                // When only the stored form exists, for example after Deserialize, the getter
                // parses it with the flag true, builds the display form and replaces the stored
                // form with the one regenerated from the tree. The parsed tree is used only for
                // these two strings and is neither kept in moConditionExp nor registered.
                if (string.IsNullOrEmpty(msTransitionCondition))
                {
                    if (msIntermediateTransitionCondition.Length > 0)
                    {
                        loConditionExpression = ParseCondition(msIntermediateTransitionCondition.Trim(), true);
                        msTransitionCondition = loConditionExpression.ToStringHashCode(true);
                        msIntermediateTransitionCondition = loConditionExpression.ToStringHashCode(false);
                        loConditionExpression = null;
                    }
                }
                return msTransitionCondition;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CTransition:Condition");
                }
                // The comparison ignores surrounding spaces, so setting the same text with extra
                // padding changes nothing and does not mark the transition dirty.
                if (value.Trim() != msTransitionCondition.Trim())
                {

                    // The old expression is unregistered before it is dropped, and then both forms
                    // are cleared, so an empty or blank value leaves the transition with no
                    // condition.
                    if (moConditionExp != null)
                    {
                        moConditionExp.Unregister();
                        moConditionExp = null;

                    }
                    msTransitionCondition = "";
                    msIntermediateTransitionCondition = "";
                    mbIsDirty = true;

                    // A non-empty value is parsed, both forms are regenerated from the tree, and
                    // the expression is registered so that Update can change it later. If parsing
                    // throws, both forms have already been cleared by this point.
                    if (value.Trim().Length > 0)
                    {
                        moConditionExp = ParseCondition(value.Trim());
                        msTransitionCondition = moConditionExp.ToStringHashCode(true);
                        msIntermediateTransitionCondition = moConditionExp.ToStringHashCode(false);
                        moConditionExp.Register();
                    }
                }
            }
        }

        /// <summary>
        /// Generated on first read and kept from then on; Deserialize can supply it from the
        /// TransitionProcDefID column instead.
        /// </summary>
        public string GUID
        {
            get
            {
                if (string.IsNullOrEmpty(msTransitionWkfDefID))
                {
                    msTransitionWkfDefID = modgeneral.GetGUID();
                }
                return msTransitionWkfDefID;
            }
        }

        public bool IsDirty => ((ISerializable)this).IsDirty;

        public wkfEditModeEnum EditMode => meEditMode;

        /// <summary>
        /// Reads the field directly, so it stays empty until GUID has been read or Deserialize has
        /// set it.
        /// </summary>
        string IObserver.ID => msTransitionWkfDefID;

        // explicit
        bool ISerializable.IsDirty => mbIsDirty;

        /// <summary>
        /// In read-only mode it raises error 8192 and returns without any change. Otherwise it
        /// trims the GUID, resets the cached ID to -1 and marks the transition dirty, the same way
        /// SetToNode does for the other end.
        /// </summary>
        public void SetFromNode(string psNodeGUID, EnumNodeType peNodeType)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CTransition:SetFromNode");
                return;
            }
            msFromNodeGUID = psNodeGUID.Trim();
            meFromNodeType = peNodeType;
            mlFromNodeID = -1;
            mbIsDirty = true;
        }

        public void SetToNode(string psNodeGUID, EnumNodeType peNodeType)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CTransition:SetToNode");
                return;
            }
            msToNodeGUID = psNodeGUID.Trim();
            meToNodeType = peNodeType;
            mlToNodeID = -1;
            mbIsDirty = true;
        }

        /// <summary>
        /// Requires both endpoints to have a GUID and a defined node type; it raises 8214 for the
        /// from side or 8215 for the to side and returns false.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(msFromNodeGUID) || meFromNodeType == EnumNodeType.nodeUndefined)
            {
                modErrorHandling.RaiseError(8214, "CTransition:Validate");
                return false;
            }
            if (string.IsNullOrEmpty(msToNodeGUID) || meToNodeType == EnumNodeType.nodeUndefined)
            {
                modErrorHandling.RaiseError(8215, "CTransition:Validate");
                return false;
            }
            return true;
        }
       
        /// <summary>
        /// Turns condition text into a ConditionExpression using the wkfeng tables and tokenizer
        /// plus the reduction rules registered below; the flag goes to the attribute rule together
        /// with the definition and this transition's GUID field.
        /// </summary>
        private ConditionExpression ParseCondition(string psCondition, bool pbLocaleNeutralForm = false)
        {
            ConditionExpression loConditionExpression = null;
            ConditionExpression loExpression = null;
            
            string lsCondition = string.Empty;
            bool lbNot = false;

            // Text made only of whitespace returns null without being parsed.
            if (!string.IsNullOrEmpty(psCondition) && psCondition.Trim().Length == 0)
            {
                return loConditionExpression;
            }

            // A condition written entirely as NOT (...) is unwrapped, parsed without the prefix
            // and then wrapped again below.
            if (System.Text.RegularExpressions.Regex.IsMatch(psCondition.Trim(), "^NOT \\(.*\\)$"))
            {

                lsCondition = psCondition.Trim();
                // Drops the five characters of "NOT (" and the closing parenthesis; for "NOT (A =
                // 1)", which has length 11, Substring(5, 5) gives "A = 1".
                lsCondition = lsCondition.Substring(5, lsCondition.Length - 6);
                lbNot = true;
            }
            else
            {
                lsCondition = psCondition.Trim();
                lbNot = false;
            }

            var loTokenizer = new Tokenizer();
            var loParser = (IParser)new Renrato.Parser.Core.Parser();
            loTokenizer.init(lsCondition);

            var loActionTable = new ActionTable();
            var loGoToTable = new GoToTable();
            var loConditionRule = new ConditionExpressionRule();
            var loConditionFunction = new ConditionRule();
            var loConditionAttributeRule = new ConditionAttributeRule();
            
            loConditionAttributeRule.init(moWkfDef, msTransitionWkfDefID, pbLocaleNeutralForm);

            // init
            loParser.Init(loActionTable, loGoToTable, loTokenizer);


            // register
            loParser.RegisterReductionRule(5, loConditionRule);

            loParser.RegisterReductionRule(6, loConditionRule);

            loParser.RegisterReductionRule(7, loConditionFunction);

            loParser.RegisterReductionRule(8, loConditionFunction);

            loParser.RegisterReductionRule(9, loConditionAttributeRule);

            // parse
            switch (loParser.Parse().ActionType)
            {
                // Parser and token errors end in a FormatException that quotes the text actually
                // parsed, without any NOT prefix.
                case ActionTypeEnum.actionError:
                case ActionTypeEnum.actionTokenError:
                    throw new System.FormatException("Invalid condition: " + lsCondition);
                case ActionTypeEnum.actionAccept:
                    // On accept, the finished tree is the top item of the parser's data stack.
                    loExpression = (ConditionExpression)loParser.Data.Pop();
                    break;
            }
            loConditionExpression = new ConditionExpression();
            // For NOT, the parsed tree becomes the only child of a new expression whose operator
            // is NOT, keyed by a fresh GUID string.
            if (lbNot)
            {
                loConditionExpression = new ConditionExpression();
                loConditionExpression.ConditionExpressions.Add(System.Guid.NewGuid().ToString(), loExpression);
                loConditionExpression.LogicalOperator = "NOT";
            }
            else
            {
                loConditionExpression = loExpression;
            }

            return loConditionExpression;
        }

        /// <summary>
        /// Event 2 removes the sender's part from the registered expression; for any event, the
        /// display form is regenerated and the transition is marked dirty.
        /// </summary>
        public void Update(string psSender, int plEventID)
        {
            if (plEventID == 2)
                moConditionExp.Remove(psSender);

            msTransitionCondition = moConditionExp.ToStringHashCode(true);
            mbIsDirty = true;
        }

        private void ResetDirty()
        {
            mbIsDirty = false;
        }

        /// <summary>
        /// Binding a definition and loading from a row take separate calls, because the definition
        /// branch returns at once.
        /// </summary>
        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            CLoadWkfDefinition loLoadWkfDef= null;
            CLoadFromDataset loLoadFormList;
            IListItem loListItem = null;

            //need to load from workflow definition?
            if (poArgument is CLoadWkfDefinition)
            {
                loLoadWkfDef = (CLoadWkfDefinition)poArgument;
                moWkfDef = null;
                moWkfDef = loLoadWkfDef.WkfDefinition;

                loLoadWkfDef = null;
                return;
            }
            if (poArgument is CLoadFromDataset) //here we are populating the class from a dataset
            {
                loLoadFormList = (CLoadFromDataset)poArgument;
                loListItem = loLoadFormList.ListItem;

                mlTransitionID = (int)loListItem.GetValue("TransitionID");
                msTransitionWkfDefID = loListItem.GetValue("TransitionProcDefID")?.ToString() ?? "";

                meFromNodeType = (EnumNodeType)(int)loListItem.GetValue("FromNodeType");
                // Node IDs come straight from the row, so a loaded transition skips the lookup in
                // Serialize unless one of its endpoints is changed.
                mlFromNodeID = (int)loListItem.GetValue("FKFromNodeID");
                mlToNodeID = (int)loListItem.GetValue("FKToNodeID");
                // The GUID column depends on the node type on each side: activities use the
                // activity GUID column and every other type uses the switch GUID column.
                if (meFromNodeType == EnumNodeType.nodeActivity)
                {
                    msFromNodeGUID = (string)loListItem.GetValue("FromActivityGUID");
                }
                else
                {
                    msFromNodeGUID = (string)loListItem.GetValue("FromSwitchGUID");
                }

                meToNodeType = (EnumNodeType)(int)loListItem.GetValue("ToNodeType");
                if (meToNodeType == EnumNodeType.nodeActivity)
                {
                    msToNodeGUID = (string)loListItem.GetValue("ToActivityGUID");
                }
                else
                {
                    msToNodeGUID = (string)loListItem.GetValue("ToSwitchGUID");
                }

                // Only the stored condition form is loaded; the display form is rebuilt on the
                // next read of Condition.
                msIntermediateTransitionCondition = loListItem.GetValue("TransitionCondition")?.ToString() ?? "";

                // The edit mode comes from the loader, and any mode other than emNew makes
                // Serialize update the row instead of inserting it.
                meEditMode = loLoadFormList.EditMode;

                loLoadFormList = null;
                moDataHandler = poProvider;
            }
        }

        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            ITransitionsDP loDP= null;

            // A clean transition is skipped entirely, including node resolution.
            if (((ISerializable)this).IsDirty == false)
            {
                return;
            }
            // An unresolved from node is looked up by GUID in the definition's activities or
            // switches; if that node has no ID yet, it is saved first so that its new ID can be
            // used.
            if (mlFromNodeID == -1)
            {
                if (meFromNodeType == EnumNodeType.nodeActivity)
                {
                    mlFromNodeID = moWkfDef.Activities.Item(msFromNodeGUID).ID;
                    if (mlFromNodeID == -1)
                    {
                        ((ISerializable)moWkfDef.Activities.Item(msFromNodeGUID)).Serialize(poProvider, pbResetDirtyFlag);
                        mlFromNodeID = moWkfDef.Activities.Item(msFromNodeGUID).ID;
                    }
                }
                else
                {
                    mlFromNodeID = moWkfDef.Switches.Item(msFromNodeGUID).ID;
                    if (mlFromNodeID == -1)
                    {
                        ((ISerializable)moWkfDef.Switches.Item(msFromNodeGUID)).Serialize(poProvider, pbResetDirtyFlag);
                        mlFromNodeID = moWkfDef.Switches.Item(msFromNodeGUID).ID;
                    }
                }
            }

            // The to node is resolved the same way.
            if (mlToNodeID == -1)
            {
                if (meToNodeType == EnumNodeType.nodeActivity)
                {
                    mlToNodeID = moWkfDef.Activities.Item(msToNodeGUID).ID;
                    if (mlToNodeID == -1)
                    {
                        ((ISerializable)moWkfDef.Activities.Item(msToNodeGUID)).Serialize(poProvider, pbResetDirtyFlag);
                        mlToNodeID = moWkfDef.Activities.Item(msToNodeGUID).ID;
                    }
                }
                else
                {
                    mlToNodeID = moWkfDef.Switches.Item(msToNodeGUID).ID;
                    if (mlToNodeID == -1)
                    {
                        ((ISerializable)moWkfDef.Switches.Item(msToNodeGUID)).Serialize(poProvider, pbResetDirtyFlag);
                        mlToNodeID = moWkfDef.Switches.Item(msToNodeGUID).ID;
                    }
                }
            }

            // Only a valid transition is written, but the dirty flag is still reset afterwards
            // when requested.
            if (Validate())
            {
                loDP = (ITransitionsDP)poProvider.GetDataSource(DataSourceEnum.wkfDS_Transitions);
                // The first save inserts the row, stores the returned ID and switches to emEdit,
                // so later saves update the same row.
                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    mlTransitionID = loDP.Add(mlFromNodeID, meFromNodeType, mlToNodeID, meToNodeType, msIntermediateTransitionCondition, moWkfDef.ID, GUID);
                    meEditMode = wkfEditModeEnum.emEdit;
                    moDataHandler = poProvider;
                }
                else
                {
                    // An update sends the transition ID as a string and passes the definition ID
                    // twice.
                    loDP.Update(moWkfDef.ID, mlTransitionID.ToString(), mlFromNodeID, meFromNodeType, mlToNodeID, meToNodeType, msIntermediateTransitionCondition, moWkfDef.ID, GUID);
                }
                loDP = null;
            }
            if (pbResetDirtyFlag)
            {
                ResetDirty();
            }
        }
    }
}
