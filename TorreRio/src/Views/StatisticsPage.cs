using System;

namespace TorreRio.Views
{
    /// <summary>
    /// The portal's statistics page. AppTabbedPage loads it when its tab is picked, not on each
    /// appearance. BrowserViewerPage's XAML gives it the web view and the header.
    /// </summary>
    public class StatisticsPage : BrowserViewerPage
    {
        public StatisticsPage() : base("Statistics", new Uri("http://www.galravex.example/statistics"))
        {
            InitSetupOnAppearing = false;
        }
    }
}
