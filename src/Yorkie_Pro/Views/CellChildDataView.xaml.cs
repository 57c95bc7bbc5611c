/*
 * Only builds CellChildDataView from its XAML; no behaviour is defined here.
 */
using System.Windows.Controls;

namespace Yorkie_Pro.Views
{
    public partial class CellChildDataView : UserControl
    {
        public CellChildDataView()
        {
            InitializeComponent();
        }
    }
}
