/*
 * Abstract base for output writers. The constructor stores the target path, settings and display
 * data, and each subclass writes them out through WriteData.
 */
namespace ImageConverter
{
    public abstract class OutputFile
    {
        #region Constants

        // Pixel data
        protected const ushort m_startAddrDisplayFile = 16384;
        protected const ushort m_endAddrDisplayFile = 22527;
        /// <summary>
        /// The display file spans 16384–22527 inclusive: 6144 bytes, one bit per pixel of a 256×192
        /// image (256 × 192 / 8 = 6144).
        /// </summary>
        protected const ushort m_displayFileLength = 6144;
        #endregion

        #region Data

        // Target file details
        protected string m_filePath;

        // Data
        protected ConversionSettings m_settings;
        protected DisplayData m_displayData;

        /// <summary>
        /// The constructor does not set these addresses or the byte count, so they stay 0 unless a
        /// subclass assigns them.
        /// </summary>
        protected ushort m_startAddrDestination;
        protected ushort m_startAddrDisplayFileData;
        protected ushort m_startAddrAttributeFileData;
        protected ushort m_byteCount;
        #endregion

        #region Constructors
        public OutputFile(string filePath, ConversionSettings settings, DisplayData displayData)
        {
            m_filePath = filePath;
            m_settings = settings;
            m_displayData = displayData;
        }
        #endregion

        #region Methods
        public abstract void WriteData();
        #endregion
    }
}
