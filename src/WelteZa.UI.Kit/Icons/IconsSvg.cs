namespace WelteZa.UI.Icons
{
    /// <summary>
    /// Resource keys of the menu icons. The icons in IconsSvg.xaml are blank placeholders: the
    /// icon art is not shipped.
    /// </summary>
    public static class IconsSvg
    {
        public const string DealFeedIcon = nameof(DealFeedIcon);
        public const string ClusterIcon = nameof(ClusterIcon);
        public const string MenuCandlesIcon = nameof(MenuCandlesIcon);
        public const string MenuModule_Ax_Icon = nameof(MenuModule_Ax_Icon);
        public const string MenuModule_Ix_Icon = nameof(MenuModule_Ix_Icon);
        public const string MenuModule_AIx_Icon = nameof(MenuModule_AIx_Icon);
        public const string MenuModule_T_Icon = nameof(MenuModule_T_Icon);
    }
}
