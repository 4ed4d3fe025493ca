/*
 * Reads and writes the last update package through application settings, saving them on every
 * assignment.
 */
using Utilities;

namespace ImageConverter
{
    public class UpdaterDetails : IUpdaterDetails
    {
        public string LastUpdatePackage
        {
            get { return Properties.Settings.Default.LastUpdatePackage; }
            set
            {
                Properties.Settings.Default.LastUpdatePackage = value;
                // Saving immediately keeps the value across restarts.
                Properties.Settings.Default.Save();
            }
        }
    }
}
