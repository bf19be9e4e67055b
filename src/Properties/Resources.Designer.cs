namespace MongodbManagementStudio.Properties
{
    /// <summary>
    /// The strings of Resources.resx: the names of the tree's group nodes and the title suffix of
    /// the info tree.
    /// </summary>
    internal class Resources
    {
        static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("MongodbManagementStudio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string DATABASE
        {
            get { return ResourceManager.GetString("DATABASE"); }
        }

        internal static string DETAIL
        {
            get { return ResourceManager.GetString("DETAIL"); }
        }

        internal static string INDEX
        {
            get { return ResourceManager.GetString("INDEX"); }
        }

        internal static string TABLE
        {
            get { return ResourceManager.GetString("TABLE"); }
        }
    }
}
