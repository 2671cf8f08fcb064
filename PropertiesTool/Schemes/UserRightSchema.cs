/*
 * Lists four license roles for configuration schemas, each member tagged with the string name it
 * carries in JSON.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PropertiesTool.Schemes;

[Serializable]
public enum UserRightSchema
{
    [JsonPropertyName("Administartor")] Administrator,
    [JsonPropertyName("BIMManager")] BimManager,
    [JsonPropertyName("BIMModeler")] BimModeler,
    [JsonPropertyName("BIMCoordinator")] BimCoordinator
}
