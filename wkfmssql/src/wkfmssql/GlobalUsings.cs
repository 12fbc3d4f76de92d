global using EnumSortOrder = Renrato.Workflow.Common.SortOrderEnum;
