namespace ImageConverter
{
    public class DisplayData
    {
        /// <summary>
        /// DisplayData is essentially a wrapper for multiple data arrays.
        /// This data is necessary for generation of an SC2/SCR file.
        /// </summary>
        
        private byte[,] m_displayFileData;
        private byte[,] m_attributeFile1Data;
        private byte[,] m_attributeFile2Data; 

        /// <summary>
        /// Each array is indexed [y, x], 192 pixel rows by 32 byte columns, and starts zero-filled.
        /// </summary>
        public DisplayData()
        {
            // Under normal circumstances, the arrays are the size of the ZX Spectrum's display output
            // However this can vary, e.g. if this data is being used for something other than converting
            // an image to a Spectrum file
            this.m_displayFileData = new byte[192, 32];
            this.m_attributeFile1Data = new byte[192, 32];
            this.m_attributeFile2Data = new byte[192, 32];
        }

        public void SetDisplayFileData(int y, int x, byte value)
        {
            this.m_displayFileData[y, x] = value;
        }

        /// <summary>
        /// Both attribute arrays are set together, so they always stay in step cell by cell.
        /// </summary>
        public void SetAttributeFileData(int y, int x, byte value1, byte value2)
        {
            this.m_attributeFile1Data[y, x] = value1;
            this.m_attributeFile2Data[y, x] = value2;
        }

        /// <summary>
        /// These getters return the live arrays, not copies, so caller writes change this object.
        /// </summary>
        public byte[,] GetAttributeFile1Data()
        {         
            return this.m_attributeFile1Data;
        }

        public byte[,] GetAttributeFile2Data()
        {
            return this.m_attributeFile2Data;
        }

        public byte[,] GetDisplayFileData()
        {
            return m_displayFileData;
        }
    }
}
