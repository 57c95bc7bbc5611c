/*
 * Only builds EntityView from its XAML; no behaviour is defined here.
 */
using System.Windows.Controls;

namespace Yorkie_Pro.Views
{
    public partial class EntityView : UserControl
    {
        public EntityView()
        {
            InitializeComponent();
        }
    }
}
