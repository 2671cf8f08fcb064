namespace PropertiesTool.ViewModels.Enums;

/// <summary>
/// Selects the input control used to display and edit a parameter value.
/// </summary>
public enum Template
{
    /// <summary>
    ///     ComboBox template.
    /// </summary>
    /// <remarks>
    ///     This template is used when you want to display a list of options in a ComboBox.
    /// </remarks>
    ComboBox,

    /// <summary>
    ///     TextBox template.
    /// </summary>
    /// <remarks>
    ///     This template is used when you want to display a single line of text.
    /// </remarks>
    TextBox,

    /// <summary>
    ///     CheckBox template.
    /// </summary>
    /// <remarks>
    ///     This template is used when you want to display a checkbox.
    /// </remarks>
    CheckBox
}
