/*
 * Only builds MainScreenChildDataView from its XAML; no behaviour is defined here.
 */
using System.Windows.Controls;

namespace Yorkie_Pro.Views
{
    public partial class MainScreenChildDataView : UserControl
    {
        public MainScreenChildDataView()
        {
            InitializeComponent();
        }
    }
}
