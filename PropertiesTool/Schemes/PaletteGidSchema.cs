/*
 * JSON shape of the palette entry: an optional user right plus optional start and end dates, left
 * null when absent.
 */
using System;
using System.Text.Json.Serialization;

namespace PropertiesTool.Schemes;

[Serializable]
public class PaletteGidSchema
{
    [JsonPropertyName("userRight")]
    public UserRightSchema? UserRight { get; set; }
    
    [JsonPropertyName("startDate")]
    public DateTime? StartDate { get; set; }
    
    [JsonPropertyName("endDate")]
    public DateTime? EndDate { get; set; }
}
