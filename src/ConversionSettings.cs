/*
 * Plain field bag read by the encoder (cell size, colour count, attribute byte count) and the tape
 * writer (loader flag, file extension).
 */
namespace ImageConverter
{
    public class ConversionSettings
    {
        public bool dithered;
        public int numberOfColours;
        public bool displayProgram;
        public bool targetROM;
        public bool lowerCase;
        public bool tabIndent;
        public int encodingSize;
        public int cellHeight;
        public int cellWidth;
        public string fileExtension;

        public ConversionSettings()
        {
        }
    }
}
