/*
 * Only builds the MainView window from its XAML; no behaviour here.
 */
using System.Windows;

namespace Yorkie_Pro.Views
{
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
