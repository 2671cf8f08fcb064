using System;

namespace PropertiesTool.Schemes;

/// <summary>
/// One user of the licence server's list, with the modules he*she may use.
/// </summary>
[Serializable]
public class LicenceSchema
{
    public string UserName { get; set; }
    public ModuleSchema Modules { get; set; }
}
