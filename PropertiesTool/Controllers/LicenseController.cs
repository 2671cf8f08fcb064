/*
 * Decides the current user's rights at startup and publishes them through the static License
 * property. A JSON array of per-user records is downloaded and searched for the given user name,
 * and a complete record sets the rights and dates. A missing record, missing fields or a failed
 * download fall back to a 30-day trial. The trial's expiry is stored as ticks in a current-user
 * registry value, so later starts resume the same trial. Any exception that escapes this path
 * yields an expired license.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.Win32;
using PropertiesTool.Licensing;
using PropertiesTool.Mappers;
using PropertiesTool.Schemes;
using PropertiesTool.Utils.Json;

namespace PropertiesTool.Controllers;

/// <summary>
///     Manages license state, including trial activation and validation.
/// </summary>
public static class LicenseController
{
    private const string LicenseAddress    = "https://licensing.example/d7b98321-7fe7-4124-a079-1e3ece7a0092_Users/Users.json";
    private const string RegistryKeyPath = @"Software\BelnoVel\PropertiesTool";
    private const string TrialKey        = "TrialExpirationDate";

    /// <summary>
    ///     Gets the current license instance.
    /// </summary>
    public static License License { get; private set; }

    /// <summary>
    ///     Initializes the license for the specified user.
    /// </summary>
    /// <param name="userName">The Windows username to validate.</param>
    public static async Task InitializeAsync(string userName)
    {
        try
        {
            await InitializeInternalAsync(userName);
        }
        catch
        {
            // Catches failures outside the inner handlers, such as registry errors, and sets
            // Expired with both dates at the current UTC time, so License is always assigned once
            // this method completes.
            License = new License
            {
                UserRights = UserRights.Expired,
                AssignedDate = DateTime.UtcNow,
                ExpiringDate = DateTime.UtcNow 
            };
        }
    }

    private static async Task InitializeInternalAsync(string userName)
    {
        LicenceSchema schema;

        try
        {
            // Network and deserialization errors both land in the catch below, so an unreachable
            // server gives the user a trial rather than an error.
            var licenses = await ReadLicenseAsync();
            schema = licenses.FirstOrDefault(x => x.UserName == userName);
        }
        catch
        {
            StartTrial();
            return;
        }

        // A null schema (user not in the list), a null module or right, or either date missing all
        // send the user to the trial path.
        if (schema is not { Modules.PaletteGid.UserRight: not null } ||
            schema.Modules.PaletteGid.StartDate is null ||
            schema.Modules.PaletteGid.EndDate is null)
            StartTrial();
        else
        {
            License = new License
            {
                UserRights   = schema.Modules.PaletteGid.EndDate < DateTime.UtcNow.Date ? UserRights.Expired : UserRightsMap.Convert(schema.Modules.PaletteGid.UserRight.Value),
                AssignedDate = schema.Modules.PaletteGid.StartDate.Value,
                ExpiringDate = schema.Modules.PaletteGid.EndDate.Value,
            };
        }
    }

    private static async Task<LicenceSchema[]> ReadLicenseAsync()
    {
        var httpClient    = new HttpClient();
        var licenseStream = await httpClient.GetStreamAsync(LicenseAddress);

        return await ReadStream(licenseStream);
    }

    private static async Task<LicenceSchema[]> ReadStream(Stream licenseStream)
    {
        var options = new JsonSerializerOptions
        {
            Converters =
            {
                new JsonStringEnumConverter(),
                new DataTimeConverter(),
            },
        };

        return await JsonSerializer.DeserializeAsync<LicenceSchema[]>(licenseStream, options);
    }

    private static void StartTrial()
    {
        if (TryValidateTrial(out var expiringDate))
        {
            RestoreTrial(expiringDate);
            return;
        }

        ActivateTrial();
    }

    private static bool TryValidateTrial(out DateTime expiringDate)
    {
        expiringDate = default;

        using var registryKey = Registry.CurrentUser.OpenSubKey(RegistryKeyPath);

        if (registryKey is null) return false;

        if (registryKey.GetValue(TrialKey) is not string date) return false;

        // A value that is present but not a plain digit string still counts as an existing trial.
        // expiringDate stays DateTime.MinValue, which RestoreTrial turns into an Expired license.
        if (!long.TryParse(date, NumberStyles.None, NumberFormatInfo.InvariantInfo, out var ticks))
            return true;

        expiringDate = new DateTime(ticks);

        return true;
    }

    private static void RestoreTrial(DateTime expiringDate)
    {
        License = new License
        {
            UserRights   = expiringDate < DateTime.UtcNow.Date ? UserRights.Expired : UserRights.Trial,
            AssignedDate = DateTime.MinValue == expiringDate ? expiringDate : expiringDate - TimeSpan.FromDays(30),
            ExpiringDate = expiringDate
        };
    }

    private static void ActivateTrial()
    {
        var assignedDate  = DateTime.UtcNow;
        var expiringDate = assignedDate.AddDays(30);

        // The key is written before License is set, so a registry failure here propagates to
        // InitializeAsync and ends as an Expired license.
        WriteTrialKey(expiringDate);

        License = new License
        {
            UserRights   = UserRights.Trial,
            AssignedDate = assignedDate,
            ExpiringDate = expiringDate
        };
    }

    private static void WriteTrialKey(DateTime expiringDate)
    {
        using var registryKey = Registry.CurrentUser.CreateSubKey(RegistryKeyPath);
        registryKey.SetValue(TrialKey, expiringDate.Ticks.ToString(NumberFormatInfo.InvariantInfo));
    }
}
