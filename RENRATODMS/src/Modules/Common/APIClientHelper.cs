/*
 * Declares shared types for file moves, request tracking and a service refresh command, plus a
 * parameterless callback type for reload notifications.
 */
using System;

namespace Renrato.Dms.Modules.Common
{
    #region Enums
    /// <summary>
    /// Defines the extended file flags that can be passed to the MoveFileEx method to defer a file move until the next reboot or to specify that the move should
    /// be a copy operation if the source and destination are on different disk volumes.
    /// </summary>
    [Flags]
    enum MoveFileFlags
    {
        /// <summary>
        /// No flag is specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// If the destination file already exists, it should be replaced.
        /// </summary>
        ReplaceExisting = 0x00000001,

        /// <summary>
        /// If the file is to be moved to a different volume, the function simulates the move by using the CopyFile and DeleteFile functions.
        /// </summary>
        CopyAllowed = 0x00000002,

        /// <summary>
        /// The system does not move the file until the operating system is restarted. The function stores this information in the registry and will complete the
        /// operation the next time the operating system starts. The calling process must have administrative privileges in order for this function to succeed.
        /// </summary>
        DelayUntilReboot = 0x00000004,

        /// <summary>
        /// The function does not return until the file has actually been moved on disk. Setting this value guarantees that the move is completed even if that requires
        /// copying the file to a different disk volume. This value has no effect if DelayUntilReboot is set.
        /// </summary>
        WriteThrough = 0x00000008,

        /// <summary>
        /// The function should only succeed if the source and destination files exist on the same partition (even to network drives that map to the same mount point).
        /// </summary>
        CreateHardlink = 0x00000010,

        /// <summary>
        /// Tells the system to fail if a file can't be moved because it is transactionally tracked. Do not set if the file won't be opened before the system restarts.
        /// This value can only be used with the DelayUntilReboot flag.
        /// </summary>
        FailIfNotTrackable = 0x00000020
    }

    /// <summary>
    /// Defines the current status of a managed request
    /// </summary>
    public enum RequestState
    {
        /// <summary>
        /// The explicit 0 makes OnHold the default value of any unassigned RequestState. The others
        /// count upward from Pending as 1 to Skip as 5, so integers that are stored or cast depend
        /// on this order.
        /// </summary>
        OnHold = 0,
        Pending,
        Processing,
        Success,
        Error,
        Skip
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Delegate for the reload event
    /// </summary>
    public delegate void ReloadCallback();
    #endregion

    /// <summary>
    /// Visible only inside this assembly; the one member has its number fixed explicitly, so the
    /// value does not depend on declaration order.
    /// </summary>
    internal enum ServiceCustomCommands
    {
        Refresh = 1
    }
}
