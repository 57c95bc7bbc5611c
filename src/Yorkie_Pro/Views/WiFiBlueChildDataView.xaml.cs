/*
 * Only builds WiFiBlueChildDataView from its XAML; no behaviour is defined here.
 */
using System.Windows.Controls;

namespace Yorkie_Pro.Views
{
    public partial class WiFiBlueChildDataView : UserControl
    {
        public WiFiBlueChildDataView()
        {
            InitializeComponent();
        }
    }
}
