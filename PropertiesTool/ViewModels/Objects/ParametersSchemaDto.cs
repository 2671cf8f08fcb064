using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using PropertiesTool.ViewModels.Enums;

namespace PropertiesTool.ViewModels.Objects;

/// <summary>
/// One row of the palette: a configured parameter with the value read from the selection and the
/// editor that shows it. Two rows of the same parameter are equal.
/// </summary>
public partial class ParametersSchemaDto : ObservableObject
{
    public ParameterInfo ParameterInfo { get; set; } = new();
    public ParameterProperties ParameterProperties { get; set; }
    public SharedParameterInfo SharedParameterInfo { get; set; }
    public ExpectedValues ExpectedValues { get; set; }
    public List<BimUse> BimUses { get; set; }

    [ObservableProperty]
    private string _value;

    [ObservableProperty]
    private bool _hasValue;

    [ObservableProperty]
    private Template _template;

    [ObservableProperty]
    private bool _isReadOnly;

    /// <summary>
    /// Shows the value read from the selected elements.
    /// </summary>
    public void SetDisplayedValue(string value)
    {
        Value = value;
    }

    public override bool Equals(object obj)
    {
        return obj is ParametersSchemaDto other &&
               other.SharedParameterInfo?.ParameterGuid == SharedParameterInfo?.ParameterGuid &&
               other.ParameterInfo?.Name?.En == ParameterInfo?.Name?.En;
    }

    public override int GetHashCode()
    {
        return (SharedParameterInfo?.ParameterGuid, ParameterInfo?.Name?.En).GetHashCode();
    }
}
