namespace ImageConverter.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up the images in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("ImageConverter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap CopyHS
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("CopyHS"))); }
        }

        internal static global::System.Drawing.Bitmap Information
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Information"))); }
        }

        internal static global::System.Drawing.Bitmap openHS
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("openHS"))); }
        }

        internal static global::System.Drawing.Bitmap PasteHS
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PasteHS"))); }
        }

        internal static global::System.Drawing.Bitmap Properties
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Properties"))); }
        }

        internal static global::System.Drawing.Bitmap saveHS
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("saveHS"))); }
        }
    }
}
