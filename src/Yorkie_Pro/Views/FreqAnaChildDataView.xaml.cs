/*
 * Only builds FreqAnaChildDataView from its XAML; no behaviour is defined here.
 */
using System.Windows.Controls;

namespace Yorkie_Pro.Views
{
    public partial class FreqAnaChildDataView : UserControl
    {
        public FreqAnaChildDataView()
        {
            InitializeComponent();
        }
    }
}
