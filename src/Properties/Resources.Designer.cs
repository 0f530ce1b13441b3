namespace PriraRo.Properties
{
    /// <summary>
    /// Strongly typed access to the tray icons in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("PriraRo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon stop => (global::System.Drawing.Icon)ResourceManager.GetObject("stop");

        internal static global::System.Drawing.Icon progress => (global::System.Drawing.Icon)ResourceManager.GetObject("progress");

        internal static global::System.Drawing.Icon user => (global::System.Drawing.Icon)ResourceManager.GetObject("user");

        internal static global::System.Drawing.Icon occupancy => (global::System.Drawing.Icon)ResourceManager.GetObject("occupancy");

        internal static global::System.Drawing.Icon logo => (global::System.Drawing.Icon)ResourceManager.GetObject("logo");
    }
}
