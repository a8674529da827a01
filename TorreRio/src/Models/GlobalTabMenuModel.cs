namespace TorreRio.Models
{
    public enum GlobalTabMenuItemType
    {
        OVERVIEW,
        SYNC,
        STATS,
        HELP,
        SETTINGS
    }

    public static class GlobalTabMenuModel
    {
        /// <summary>
        /// The tabs, in the order AppTabbedPage shows them.
        /// </summary>
        public static MenuItemCollection<GlobalTabMenuItemType> Items { get; } = new MenuItemCollection<GlobalTabMenuItemType>
        {
            new MenuItem<GlobalTabMenuItemType> { Id = GlobalTabMenuItemType.OVERVIEW, Title = "Overview", ImgName = "tab_overview" },
            new MenuItem<GlobalTabMenuItemType> { Id = GlobalTabMenuItemType.SYNC, Title = "Sync", ImgName = "tab_sync" },
            new MenuItem<GlobalTabMenuItemType> { Id = GlobalTabMenuItemType.STATS, Title = "Statistics", ImgName = "tab_stats" },
            new MenuItem<GlobalTabMenuItemType> { Id = GlobalTabMenuItemType.HELP, Title = "Help", ImgName = "tab_help" },
            new MenuItem<GlobalTabMenuItemType> { Id = GlobalTabMenuItemType.SETTINGS, Title = "Settings", ImgName = "tab_settings" }
        };
    }
}
