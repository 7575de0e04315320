namespace WifiSync.Properties
{
    /// <summary>
    /// 文字列リソース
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
                    resourceMan = new global::System.Resources.ResourceManager("WifiSync.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Add
        {
            get { return ResourceManager.GetString("Add"); }
        }

        internal static string Update
        {
            get { return ResourceManager.GetString("Update"); }
        }

        internal static string Delete
        {
            get { return ResourceManager.GetString("Delete"); }
        }
    }
}
