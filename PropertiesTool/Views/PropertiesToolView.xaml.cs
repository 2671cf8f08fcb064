using System.Windows.Controls;
using PropertiesTool.ViewModels;

namespace PropertiesTool.Views;

/// <summary>
///     The palette page: the BIM uses, the classification and the parameters of the selection.
/// </summary>
public partial class PropertiesToolView : Page
{
    /// <summary>
    ///     The palette's state, shared with the controllers that fill it.
    /// </summary>
    public static PropertiesToolViewModel PropertiesToolViewModel { get; } = new();

    public PropertiesToolView()
    {
        InitializeComponent();
        DataContext = PropertiesToolViewModel;
    }
}
