// Stand-in for Rg.Plugins.Popup's PopupNavigation: keeps the stack of open popups, the last one on
// top, for the screen stand-in to show.
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack.AsReadOnly();

        public Task PushAsync(PopupPage page)
        {
            // Parented to the application, as the package does, so resource lookups and
            // Application-level styles reach the popup.
            page.Parent = Application.Current;
            _popupStack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            if (_popupStack.Count == 0)
            {
                return Task.FromException(new InvalidOperationException("No popup in PopupStack"));
            }

            Remove(_popupStack[_popupStack.Count - 1]);
            return Task.CompletedTask;
        }

        internal void Remove(PopupPage page)
        {
            if (!_popupStack.Remove(page))
            {
                return;
            }

            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
