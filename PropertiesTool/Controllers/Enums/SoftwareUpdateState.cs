namespace PropertiesTool.Controllers.Enums;

/// <summary>
///     Represents the state of a software update.
/// </summary>
public enum SoftwareUpdateState
{
    UpToDate,
    /// <summary>
    /// Failed checks and failed downloads are reported as separate states.
    /// </summary>
    ErrorDownloading,
    ErrorChecking,
    ReadyToDownload,
    ReadyToInstall
}
