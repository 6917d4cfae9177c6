namespace GALNERARemovalTool.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("GALNERARemovalTool.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The cleanup profile XML (Resources/CleanAction.xml).
        /// </summary>
        internal static string CleanAction => ResourceManager.GetString("CleanAction", Culture);
    }
}
