using CommunityToolkit.Mvvm.ComponentModel;

namespace PropertiesTool.ViewModels;

/// <summary>
/// DataContext of the About window, which binds nothing.
/// </summary>
public class AboutToolViewModel : ObservableObject
{
}
