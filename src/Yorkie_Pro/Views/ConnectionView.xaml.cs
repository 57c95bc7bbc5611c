/*
 * Only builds the ConnectionView window from its XAML; no behaviour here.
 */
using System.Windows;

namespace Yorkie_Pro.Views
{
    public partial class ConnectionView : Window
    {
        public ConnectionView()
        {
            InitializeComponent();
        }
    }
}
