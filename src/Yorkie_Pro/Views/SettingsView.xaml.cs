/*
 * Only builds SettingsView from its XAML; no behaviour is defined here.
 */
using System.Windows.Controls;

namespace Yorkie_Pro.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
