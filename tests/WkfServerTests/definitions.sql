-- Workflow definitions the server tests start (published, as the designer stores them: definition,
-- process parameters, start/end/split/join switches, activities with their properties and
-- parameters, transitions with their conditions). Node types: 1 activity, 2 switch; switch types:
-- 2 start, 3 end, 4 AND split, 6 XOR split, 8 AND join, 10 XOR join. Activities are automatic
-- (TRIGGER 1) and name the handler class (ClassID) the activity adaptor creates.

-- 1: start -> Check -> (Check.Amount > 100) Archive -> end, (Check.Amount <= 100) end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (1, 'Two steps', 2, 0, 1, 0);
INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType) VALUES
    (1, 1, 'Amount', 'Amount', 2, NULL, 0, 1, 0, 0, 0),
    (2, 1, 'Requester', 'Requester', 1, NULL, 0, 1, 0, 0, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (1, 101, 2, 'Start', 'S101'), (1, 102, 3, 'End', 'S102');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (11, 1, 'Check', 1, 0, 'A11', 0, 'Activities.EndWorkflow'),
    (12, 1, 'Archive', 1, 0, 'A12', 0, 'Activities.EndWorkflow');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (1, 11, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (2, 11, 'NAME', 'Name', 'Check', 1, 2, 0, 0, 0),
    (3, 12, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (4, 12, 'NAME', 'Name', 'Archive', 1, 2, 0, 0, 0);
INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES
    (11, 1, 'Amount', 'Amount', '150', 2, 2, 0, 0, 3, 0),
    (11, 2, 'JOBID', 'Job', '0', 2, 2, 0, 0, 3, 0),
    (12, 3, 'JOBID', 'Job', '0', 2, 2, 0, 0, 3, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (1, 1, 'T1', 2, 101, 1, 11, NULL),
    (1, 2, 'T2', 1, 11, 1, 12, 'Check.Amount > 100'),
    (1, 3, 'T3', 1, 11, 2, 102, 'Check.Amount <= 100'),
    (1, 4, 'T4', 1, 12, 2, 102, NULL);
