-- Workflow definitions the server tests start (published, as the designer stores them: definition,
-- process parameters, start/end/split/join switches, activities with their properties and
-- parameters, transitions with their conditions). Node types: 1 activity, 2 switch; switch types:
-- 2 start, 3 end, 4 AND split, 6 XOR split, 8 AND join, 10 XOR join. Activities are automatic
-- (TRIGGER 1) or human (TRIGGER 0, ROLE) and name the class (ClassID) the activity adaptor creates from
-- Activities.dll, with the parameters and properties the catalogue (wkfxml/at.xml) gives them.

-- 1: start -> Check -> (Check.Level = 'high') Archive -> end, (Check.Level <> 'high') end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (1, 'Two steps', 2, 0, 1, 0);
INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType) VALUES
    (1, 1, 'Amount', 'Amount', 2, NULL, 1, 1, 0, 0, 0),
    (2, 1, 'Requester', 'Requester', 1, NULL, 1, 1, 0, 0, 0);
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
    (11, 4, 'Level', 'Level', 'high', 1, 2, 0, 0, 3, 0),
    (11, 2, 'JOBID', 'Job', '0', 2, 2, 0, 0, 3, 0),
    (12, 3, 'JOBID', 'Job', '0', 2, 2, 0, 0, 3, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (1, 1, 'T1', 2, 101, 1, 11, NULL),
    (1, 2, 'T2', 1, 11, 1, 12, 'Check.Level = ''high'''),
    (1, 3, 'T3', 1, 11, 2, 102, 'Check.Level <> ''high'''),
    (1, 4, 'T4', 1, 12, 2, 102, NULL);

-- 2: start -> Check -> XOR split -> (Check.Level = 'high') High / (Check.Level = 'low') Low -> XOR join -> end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (2, 'Exclusive choice', 2, 0, 1, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (2, 201, 2, 'Start', 'S201'), (2, 202, 3, 'End', 'S202'), (2, 203, 6, 'Choose', 'S203'), (2, 204, 10, 'Merge', 'S204');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (21, 2, 'Check', 1, 0, 'A21', 0, 'Activities.EndWorkflow'),
    (22, 2, 'High', 1, 0, 'A22', 0, 'Activities.EndWorkflow'),
    (23, 2, 'Low', 1, 0, 'A23', 0, 'Activities.EndWorkflow');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (21, 21, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (22, 22, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0),
    (23, 23, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (24, 21, 'NAME', 'Name', 'Check', 1, 2, 0, 0, 0),
    (25, 22, 'NAME', 'Name', 'High', 1, 2, 0, 0, 0), (26, 23, 'NAME', 'Name', 'Low', 1, 2, 0, 0, 0);
INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES
    (21, 21, 'Level', 'Level', 'high', 1, 2, 0, 0, 3, 0), (21, 22, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0),
    (22, 23, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0), (23, 24, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (2, 21, 'T21', 2, 201, 1, 21, NULL),
    (2, 22, 'T22', 1, 21, 2, 203, NULL),
    (2, 23, 'T23', 2, 203, 1, 22, 'Check.Level = ''high'''),
    (2, 24, 'T24', 2, 203, 1, 23, 'Check.Level = ''low'''),
    (2, 25, 'T25', 1, 22, 2, 204, NULL),
    (2, 26, 'T26', 1, 23, 2, 204, NULL),
    (2, 27, 'T27', 2, 204, 2, 202, NULL);

-- 3: start -> AND split -> Left (Wait), Right -> AND join -> end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (3, 'Parallel', 2, 0, 1, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (3, 301, 2, 'Start', 'S301'), (3, 302, 3, 'End', 'S302'), (3, 303, 4, 'Fork', 'S303'), (3, 304, 8, 'Join', 'S304');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (31, 3, 'Left', 1, 0, 'A31', 0, 'Activities.Wait'),
    (32, 3, 'Right', 1, 0, 'A32', 0, 'Activities.EndWorkflow');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (31, 31, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (32, 32, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0),
    (33, 31, 'NAME', 'Name', 'Left', 1, 2, 0, 0, 0), (34, 32, 'NAME', 'Name', 'Right', 1, 2, 0, 0, 0),
    (35, 31, 'STARTING_FROM', 'Starting from', NULL, 9, 2, 0, 0, 0), (36, 31, 'INTERVAL', 'Interval', '1', 2, 2, 0, 0, 0),
    (37, 31, 'INTERVAL_TYPE', 'Interval type', 'd', 1, 2, 0, 0, 0), (38, 31, 'OFFSET', 'Offset', '0', 2, 2, 0, 0, 0);
INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES
    (31, 31, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0), (32, 32, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (3, 31, 'T31', 2, 301, 2, 303, NULL),
    (3, 32, 'T32', 2, 303, 1, 31, NULL),
    (3, 33, 'T33', 2, 303, 1, 32, NULL),
    (3, 34, 'T34', 1, 31, 2, 304, NULL),
    (3, 35, 'T35', 1, 32, 2, 304, NULL),
    (3, 36, 'T36', 2, 304, 2, 302, NULL);

-- 4: start -> Approve (a human task for two users: ToDo, ActivityType 2 composite, one response needed) -> end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (4, 'Approval', 2, 0, 1, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (4, 401, 2, 'Start', 'S401'), (4, 402, 3, 'End', 'S402');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (41, 4, 'Approve', 2, 0, 'A41', 0, 'Activities.ToDo');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (41, 41, 'NAME', 'Name', 'Approve', 1, 2, 0, 0, 0),
    (42, 41, 'ROLE', 'Role', '<resourceset><resource><id>5</id><name>ann</name><email>ann@example.org</email><type>dms.user</type></resource><resource><id>6</id><name>bob</name><email>bob@example.org</email><type>dms.user</type></resource></resourceset>', 1, 2, 0, 0, 0),
    (43, 41, 'THRESHOLD', 'Threshold', '2', 2, 2, 0, 0, 0),
    (44, 41, 'MAX_RESOURCE_TO_BE_ALLOCATED', 'Resources', '2', 2, 2, 0, 0, 0),
    (45, 41, 'MIN_RESPONSE_TO_RECEIVE', 'Responses', '1', 2, 2, 0, 0, 0),
    (46, 41, 'AUDIT_ACTIVITY', 'Audit', '0', 3, 2, 0, 0, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (4, 41, 'T41', 2, 401, 1, 41, NULL),
    (4, 42, 'T42', 1, 41, 2, 402, NULL);

-- 5: start -> Hold (Wait) -> Done -> end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (5, 'Hold', 2, 0, 1, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (5, 501, 2, 'Start', 'S501'), (5, 502, 3, 'End', 'S502');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (51, 5, 'Hold', 1, 0, 'A51', 0, 'Activities.Wait'),
    (52, 5, 'Done', 1, 0, 'A52', 0, 'Activities.EndWorkflow');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (51, 51, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (52, 51, 'NAME', 'Name', 'Hold', 1, 2, 0, 0, 0),
    (53, 52, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (54, 52, 'NAME', 'Name', 'Done', 1, 2, 0, 0, 0),
    (55, 51, 'STARTING_FROM', 'Starting from', NULL, 9, 2, 0, 0, 0), (56, 51, 'INTERVAL', 'Interval', '1', 2, 2, 0, 0, 0),
    (57, 51, 'INTERVAL_TYPE', 'Interval type', 'd', 1, 2, 0, 0, 0), (58, 51, 'OFFSET', 'Offset', '0', 2, 2, 0, 0, 0);
INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES
    (51, 51, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0), (52, 52, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (5, 51, 'T51', 2, 501, 1, 51, NULL),
    (5, 52, 'T52', 1, 51, 1, 52, NULL),
    (5, 53, 'T53', 1, 52, 2, 502, NULL);

-- 6: start -> Review (a human task for admin, DMS user 1) -> end; parameter 0 is the DMS object the process runs on
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (6, 'Document review', 2, 0, 1, 0);
INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType, LookupTypeCode) VALUES
    (6, 6, 'DmsObject', 'DmsObject', 1, NULL, 1, 1, 0, 0, 0, 'dms.object');
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (6, 601, 2, 'Start', 'S601'), (6, 602, 3, 'End', 'S602');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (61, 6, 'Review', 2, 0, 'A61', 0, 'Activities.ToDo');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (61, 61, 'NAME', 'Name', 'Review', 1, 2, 0, 0, 0),
    (62, 61, 'ROLE', 'Role', '<resourceset><resource><id>1</id><name>admin</name><email></email><type>dms.user</type></resource></resourceset>', 1, 2, 0, 0, 0),
    (63, 61, 'THRESHOLD', 'Threshold', '1', 2, 2, 0, 0, 0),
    (64, 61, 'MAX_RESOURCE_TO_BE_ALLOCATED', 'Resources', '1', 2, 2, 0, 0, 0),
    (65, 61, 'MIN_RESPONSE_TO_RECEIVE', 'Responses', '1', 2, 2, 0, 0, 0),
    (66, 61, 'AUDIT_ACTIVITY', 'Audit', '0', 3, 2, 0, 0, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (6, 61, 'T61', 2, 601, 1, 61, NULL),
    (6, 62, 'T62', 1, 61, 2, 602, NULL);

-- 7: start -> AND split -> Left (Wait), Right -> XOR join (the first path to arrive goes on) -> end
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (7, 'First one', 2, 0, 1, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (7, 701, 2, 'Start', 'S701'), (7, 702, 3, 'End', 'S702'), (7, 703, 4, 'Fork', 'S703'), (7, 704, 10, 'First', 'S704');
INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES
    (71, 7, 'Left', 1, 0, 'A71', 0, 'Activities.Wait'),
    (72, 7, 'Right', 1, 0, 'A72', 0, 'Activities.EndWorkflow');
INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES
    (71, 71, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (72, 72, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0),
    (73, 71, 'NAME', 'Name', 'Left', 1, 2, 0, 0, 0), (74, 72, 'NAME', 'Name', 'Right', 1, 2, 0, 0, 0),
    (75, 71, 'STARTING_FROM', 'Starting from', NULL, 9, 2, 0, 0, 0), (76, 71, 'INTERVAL', 'Interval', '1', 2, 2, 0, 0, 0),
    (77, 71, 'INTERVAL_TYPE', 'Interval type', 'd', 1, 2, 0, 0, 0), (78, 71, 'OFFSET', 'Offset', '0', 2, 2, 0, 0, 0);
INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES
    (71, 71, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0), (72, 72, 'JOBID', 'Job', NULL, 2, 2, 0, 0, 3, 0);
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (7, 71, 'T71', 2, 701, 2, 703, NULL),
    (7, 72, 'T72', 2, 703, 1, 71, NULL),
    (7, 73, 'T73', 2, 703, 1, 72, NULL),
    (7, 74, 'T74', 1, 71, 2, 704, NULL),
    (7, 75, 'T75', 1, 72, 2, 704, NULL),
    (7, 76, 'T76', 2, 704, 2, 702, NULL);

-- 8: start -> end; its parameters are optional (Required off, no default value: Attributes 0)
INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (8, 'Optional', 2, 0, 1, 0);
INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType) VALUES
    (81, 8, 'Price', 'Price', 2, NULL, 0, 1, 0, 0, 0),
    (82, 8, 'Buyer', 'Buyer', 1, NULL, 0, 1, 0, 0, 0);
INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES
    (8, 801, 2, 'Start', 'S801'), (8, 802, 3, 'End', 'S802');
INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES
    (8, 81, 'T81', 2, 801, 2, 802, NULL);
