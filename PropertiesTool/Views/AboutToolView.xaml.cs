/*
 * Window that binds to a fresh AboutToolViewModel and closes itself when OnCloseButtonClick runs.
 */
using System.Windows;
using PropertiesTool.ViewModels;

namespace PropertiesTool.Views;

public partial class AboutToolView : Window
{
    public AboutToolView()
    {
        InitializeComponent();
        DataContext = new AboutToolViewModel();
    }

    private void OnCloseButtonClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
