/*
 * Shared engine constants: a default system resource, given both as a resource-set XML string and
 * as separate type, id and name values, plus service names, task field names, process event names
 * and a default date.
 */
using System;

namespace wkfeng
{
    internal static class basAppconstants
    {
        public const string DEFAULT_SYSTEM_RESOURCESET = "<resourceset requested=\"1\" allocated=\"1\"><resource><id>0</id><name>System</name><type>System</type></resource></resourceset>";
        public const string DEFAULT_SYSTEM_RESOURCETYPE = "System";
        public const string DEFAULT_SYSTEM_RESOURCEID = "0";
        public const string DEFAULT_SYSTEM_RESOURCENAME = "System";
        public const string DEFAULT_SYSTEM_RESOURCEEMAILID = "superadmin@docsystem.example";
        public const string DEFAULT_DMS_RESOURCE_MANAGER = "DmsResourceManagerService";
        public const string TASK_SUMMARY = "SUBJECT";
        public const string TASK_DETAIL = "MESSAGE_BODY";
        public const string EVENTHANDLER_SERVICE = "WkfEventHandler";
        /// <summary>
        /// The three event names declared below, joined with commas.
        /// </summary>
        public const string PUBLISHED_EVENTS = "PROCESS_ONSTART,PROCESS_BEFOREEND,PROCESS_AFTEREND";
        public const string PROCESS_ONSTART = "PROCESS_ONSTART";
        public const string PROCESS_BEFOREEND = "PROCESS_BEFOREEND";
        public const string PROCESS_AFTEREND = "PROCESS_AFTEREND";
        /// <summary>
        /// OA date zero.
        /// </summary>
        public static readonly DateTime DEFAULT_DATE = DateTime.FromOADate(0);
    }
}
