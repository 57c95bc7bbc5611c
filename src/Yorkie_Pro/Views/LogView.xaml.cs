using System.Windows.Controls;
using System.Windows.Input;
using Yorkie_Pro.ViewModels;

namespace Yorkie_Pro.Views
{
    public partial class LogView : UserControl
    {
        public LogView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the double-clicked log through the view model's row command.
        /// </summary>
        private void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((LogViewModel)DataContext).RowActionCommnad.Execute(((DataGridRow)sender).Item);
        }
    }
}
