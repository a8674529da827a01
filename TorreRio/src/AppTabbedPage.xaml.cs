/*
 * Builds the app's bottom tab bar and checks for a newer app version. Each tab type maps to one
 * NavigationPage, created on first request and kept in a cache, so later lookups, programmatic tab
 * switches and icon changes all reach the same instance. Tabs are added once, on the first
 * appearance; later appearances only repeat the version check, at most once every 15 minutes.
 * Selecting a tab whose root is a BrowserViewerPage calls its InitSetup.
 */
using TorreRio.Controls;
using TorreRio.Core;
using TorreRio.Core.Infrastructure;
using TorreRio.Core.Services;
using TorreRio.Models;
using TorreRio.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppTabbedPage : TabbedPage
    {
        /// <summary>
        /// One NavigationPage per tab type, kept for the page's lifetime, so a tab's navigation
        /// stack survives switching away and back.
        /// </summary>
        private readonly Dictionary<GlobalTabMenuItemType, NavigationPage> _globalpageCache;
        /// <summary>
        /// Starting at MinValue makes the first OnAppearing always pass the 15-minute check.
        /// </summary>
        private DateTime _lastVersionCheck = DateTime.MinValue;

        public AppTabbedPage()
        {
            InitializeComponent();

            _globalpageCache = new Dictionary<GlobalTabMenuItemType, NavigationPage>();

            // On Android, swiping between tabs and animated tab scrolling are turned off, and the
            // tab bar sits at the bottom; on iOS the bar is translucent.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled(this, false);
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSmoothScrollEnabled(this, false);
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement(this, Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.TabbedPage.SetTranslucencyMode(this, Xamarin.Forms.PlatformConfiguration.iOSSpecific.TranslucencyMode.Translucent);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance but does nothing once tabs exist.
            PrepareTabs();

            // Throttles the check: one at 10:00 is recorded, an appearance at 10:10 skips (10
            // minutes), and one at 10:16 checks again.
            if ((DateTime.Now - _lastVersionCheck).TotalMinutes >= 15)
            {
                // Stamped before the awaits, so an appearance during the request does not start a
                // second check.
                _lastVersionCheck = DateTime.Now;

                var sendClient = EngineContext.Current.Resolve<IGalraVexClient>();
                var mobileInfo = await sendClient.GetVersionInfo();
                if (mobileInfo != null)
                {
                    // A missing or unparsable version leaves hasVersion false and shows no prompt;
                    // "1.2.0" against "1.3" counts as newer.
                    var hasVersion = Version.TryParse(mobileInfo.Mobile?.Version, out var lastVersion);
                    var isNewVersion = hasVersion && AppInfo.Version < lastVersion;
                    if (isNewVersion)
                    {
                        var result = await DisplayAlert(
                            "New version",
                            $"A new version {lastVersion} was released on {mobileInfo.Mobile.Released:dd.MM.yyyy}.\r\n\r\nPlease download the update.",
                            "Download",
                            "Cancel");

                        // True only when the user taps "Download".
                        if (result)
                        {
                            await Browser.OpenAsync(mobileInfo.Mobile.Url);
                        }
                    }
                }
            }
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            var currentPage = CurrentPage;

            // Unwraps the tab's NavigationPage to its root, so a BrowserViewerPage is set up even
            // when other pages are pushed above it.
            if (CurrentPage is NavigationPage)
            {
                var navPage = CurrentPage as NavigationPage;
                currentPage = navPage.RootPage;
            }

            if (currentPage is BrowserViewerPage)
            {
                var browserPage = currentPage as BrowserViewerPage;
                // Called each time the tab is selected, not just the first time.
                browserPage.InitSetup();
            }
        }

        private void PrepareTabs()
        {
            // Keeps repeat appearances from adding duplicate tabs.
            if (Children.Any())
            {
                return;
            }

            foreach (var item in GlobalTabMenuModel.Items)
            {
                var page = GetNavigationPage(item.Id);
                if (page != null)
                {
                    page.Title = item.Title;
                    // The icon name depends on the platform the app is running on.
                    page.IconImageSource = item.GetImageName(Device.RuntimePlatform);
                    Children.Add(page);
                }
            }
        }

        public NavigationPage GetNavigationPage(GlobalTabMenuItemType item)
        {
            if (!_globalpageCache.ContainsKey(item))
            {
                Page page = null;

                switch (item)
                {
                    case GlobalTabMenuItemType.OVERVIEW:
                        page = new OverviewPage();
                        break;

                    case GlobalTabMenuItemType.SYNC:
                        page = new SyncPhonePage();
                        break;

                    case GlobalTabMenuItemType.STATS:
                        page = new StatisticsPage();
                        break;

                    case GlobalTabMenuItemType.HELP:
                        page = new OpenBrowserPage(OpenBrowserPage.Mode.HELP);
                        break;

                    case GlobalTabMenuItemType.SETTINGS:
                        page = new SettingsPage();
                        break;
                }

                // Tab types without a case get a placeholder page. It is cached like any other
                // page, so the same placeholder is reused.
                if (page == null)
                {
                    page = new ContentPage
                    {
                        Content = new Label
                        {
                            Text = "Page not found!",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.CenterAndExpand
                        }
                    };

                    NavigationPage.SetTitleView(page, new BarHeaderView());
                }

                _globalpageCache.Add(item, new NavigationPage(page));
            }

            return _globalpageCache[item];
        }

        public void NavigateToPage(GlobalTabMenuItemType item, bool animate = true, params object[] p)
        {
            // The tab switch is queued on the UI thread, so callers on any thread return before
            // CurrentPage actually changes.
            Device.BeginInvokeOnMainThread(() =>
            {
                var navpage = GetNavigationPage(item);
                if (navpage == null)
                {
                    return;
                }

                CurrentPage = navpage;
            });
        }

        public void SetTabIcon(GlobalTabMenuItemType item, string source)
        {
            // Only affects tabs already built; for a tab not yet created, the call is ignored and
            // does not create it.
            if (!_globalpageCache.ContainsKey(item))
            {
                return;
            }

            var navpage = _globalpageCache[item];
            navpage.IconImageSource = source;
        }
    }
}
