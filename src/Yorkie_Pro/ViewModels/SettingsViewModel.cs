/*
 * Child view model for the settings screen; it holds no state or logic.
 */
namespace Yorkie_Pro.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {



        public SettingsViewModel()
        {

        }

    }

}
