// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown above the app's pages through
// PopupNavigation.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public ScaleAnimation Animation { get; set; }

        /// <summary>
        /// The screen stand-in calls this for a touch outside the popup's content.
        /// </summary>
        public bool SendBackgroundClick()
        {
            return OnBackgroundClicked();
        }

        /// <summary>
        /// Closes this popup; an override that returns without calling the base keeps it open.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            PopupNavigation.Instance.Remove(this);
            return true;
        }
    }
}
