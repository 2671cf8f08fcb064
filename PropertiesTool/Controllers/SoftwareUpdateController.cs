/*
 * Finds newer installers by scraping .msi links out of the update server's page. It picks the
 * first link that suits the install location and compares the version in its name with the running
 * assembly's product version. The outcome is kept in State and NewVersion, and the chosen link is
 * remembered for DownloadUpdate. DownloadUpdate must run after a check that found an update, and
 * saves the installer to the temp folder. Any failure while checking reports UpToDate.
 */
#pragma warning disable CA1416

using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autodesk.Revit.UI;
using Nice3point.Revit.Extensions;
using PropertiesTool.Controllers.Enums;
using PropertiesTool.Resources.Localization;
using PropertiesTool.Utils;

namespace PropertiesTool.Controllers;

/// <summary>
///     Handles checking for software updates and downloading them if available.
/// </summary>
public class SoftwareUpdateController
{
    /// <summary>
    /// Set only by CheckUpdates and read by DownloadUpdate.
    /// </summary>
    private string? _downloadUrl;

    private const string ServerUrl  = "https://updates.example/de1cd20a-a1ae-4a53-bc23-3b7fa6cddd18_PropertiesTool";
    /// <summary>
    /// Captures the href of each anchor whose target ends in .msi, in page order.
    /// </summary>
    private const string MsiPattern = "<a\\s+href=\"([^\"]+\\.msi)\"";

    /// <summary>
    /// Takes the dotted number that follows a hyphen. For a link such as Tool-1.4.2.msi the match
    /// is 1.4.2, since the dot before msi is not followed by a digit.
    /// </summary>
    private const string VersionPattern = """(?<=-)\d+(\.\d+)+""";

    /// <summary>
    ///     Gets or sets the current update state.
    /// </summary>
    public SoftwareUpdateState State { get; set; }

    /// <summary>
    ///     Gets or sets the newly available app version.
    /// </summary>
    public string? NewVersion { get; set; }

    /// <summary>
    ///     Gets or sets the date of the latest update check.
    /// </summary>
    public string? LatestCheckDate { get; set; }

    /// <summary>
    ///     Gets or sets the local file path to the downloaded update.
    /// </summary>
    public string? LocalFilePath { get; set; }

    /// <summary>
    ///     Checks the update server for new versions and sets the appropriate update state.
    /// </summary>
    public async Task CheckUpdates()
    {
        try
        {
            var assembly         = Assembly.GetExecutingAssembly();
            var assemblyLocation = assembly.Location;
            var commonFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // A writable install outside ProgramData skips links containing MultiUser in the loop
            // below, so it is offered a link without that marker.
            var writeAccess      = AccessUtils.CheckWriteAccess(assemblyLocation) && !assemblyLocation.StartsWith(commonFolderPath);

            using var httpClient = new HttpClient();

            var response = await httpClient.GetAsync(ServerUrl);
            var html     = await response.Content.ReadAsStringAsync();
            var matches  = Regex.Matches(html, MsiPattern);

            if (matches.Count == 0)
            {
                State = SoftwareUpdateState.UpToDate;
                return;
            }

            Version latestVersion = null;
            var     fileInfo      = FileVersionInfo.GetVersionInfo(assemblyLocation);
            var     localVersion  = new Version(fileInfo.ProductMajorPart, fileInfo.ProductMinorPart, fileInfo.ProductBuildPart);

            foreach (Match match in matches)
            {
                var link = match.Groups[1].Value;

                if (writeAccess && link.Contains("MultiUser")) continue;

                var versionMatch = Regex.Match(link, VersionPattern);

                if (versionMatch.Success) latestVersion = new Version(versionMatch.Value);

                _downloadUrl = ServerUrl.AppendPath(link);
                // Only the first suitable link is considered and later links are never compared,
                // so the page's order decides which version is offered.
                break;
            }

            if (latestVersion is null)
            {
                State = SoftwareUpdateState.UpToDate;
                return;
            }

            // Equal versions, such as server 1.4.2 against local 1.4.2, leave the state UpToDate.
            if (latestVersion <= localVersion)
            {
                State = SoftwareUpdateState.UpToDate;
                return;
            }

            NewVersion = latestVersion.ToString(3);
            State      = SoftwareUpdateState.ReadyToDownload;
        }
        catch
        {
            State = SoftwareUpdateState.UpToDate;
        }
        finally
        {
            // Recorded in local time on success and failure alike.
            LatestCheckDate = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }
    }

    /// <summary>
    ///     Downloads the latest software update to a temporary file.
    /// </summary>
    public async Task DownloadUpdate()
    {
        try
        {
            // The installer keeps the file name from the end of the URL, and FileMode.Create
            // overwrites an older copy with that name. If no check has set _downloadUrl, the path
            // cannot be built and the call ends in ErrorDownloading.
            var fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(_downloadUrl));

            using var httpClient = new HttpClient();
            var       stream     = await httpClient.GetStreamAsync(_downloadUrl);

            using var fileStream = new FileStream(fileName, FileMode.Create);
            await stream.CopyToAsync(fileStream);

            LocalFilePath = fileName;
            State         = SoftwareUpdateState.ReadyToInstall;
        }
        catch
        {
            State = SoftwareUpdateState.ErrorDownloading;
            TaskDialog.Show(Dialogs.ErrorLabel, "An error occurred while downloading the update");
        }
    }
}
