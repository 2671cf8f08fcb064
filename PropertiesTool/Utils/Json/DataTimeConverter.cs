/*
 * Reads any date text that DateTime.Parse accepts in the invariant culture, but writes only the
 * date as yyyy-MM-dd, so a time part does not survive a write.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PropertiesTool.Utils.Json;

/// <summary>
/// Reads and writes the licence dates as invariant text.
/// </summary>
public class DataTimeConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null makes GetString return null, and Parse then throws.
        return DateTime.Parse(reader.GetString()!, CultureInfo.InvariantCulture);
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }
}
