using System.Windows;
using Yorkie_Pro.ViewModels;
using Yorkie_Pro.Views;

namespace Yorkie_Pro
{
    /// <summary>
    /// Starts with the connection window; when its view model hides it (IsViewVisable false), the
    /// main window opens and the connection window closes.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var connection = new ConnectionViewModel();
            var connectionView = new ConnectionView { DataContext = connection };
            connection.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == nameof(ConnectionViewModel.IsViewVisable) && !connection.IsViewVisable)
                {
                    connection.dispatcherTimer.Stop();
                    // The window exists before its view model, so the toasts find it as their parent.
                    new MainView { DataContext = new MainViewModel() }.Show();
                    connectionView.Close();
                }
            };
            connectionView.Show();
        }
    }
}
