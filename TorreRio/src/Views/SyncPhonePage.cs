using System;

namespace TorreRio.Views
{
    /// <summary>
    /// The portal's phone-sync page. AppTabbedPage loads it when its tab is picked, not on each
    /// appearance. BrowserViewerPage's XAML gives it the web view and the header.
    /// </summary>
    public class SyncPhonePage : BrowserViewerPage
    {
        public SyncPhonePage() : base("Sync", new Uri("http://www.galravex.example/phone-sync"))
        {
            InitSetupOnAppearing = false;
        }
    }
}
