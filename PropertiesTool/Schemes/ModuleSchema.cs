/*
 * Serializable JSON wrapper whose single property maps the "paletteGID" key.
 */
using System;
using System.Text.Json.Serialization;

namespace PropertiesTool.Schemes;

[Serializable]
public class ModuleSchema
{
    [JsonPropertyName("paletteGID")]
    public PaletteGidSchema PaletteGid { get; set; }
}
