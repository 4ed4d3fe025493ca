/*
 * Converts one image file into an output file chosen by the output path's extension, using
 * conversion settings read from an INI file through the Windows profile API. ProcessCmdLine loads
 * the settings with LoadIniFile and lets ImageProcessor produce the converted bitmap and per-cell
 * attribute colours. OutputFileGenerator then turns the bitmap into DisplayData, which a binary,
 * tape or assembler writer saves; for image extensions the converted bitmap is saved directly
 * instead. Any exception along the way becomes a false return value rather than propagating.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Configuration;
using System.Runtime.InteropServices;

namespace ImageConverter
{
	//Format of an output file
	public enum OutputFileFormat
	{
		Binary,
		Tape,
		Assembler,
		Image
	}

	//Delegate used to store files to load sent from the Open file dialog
	public delegate void FileToLoad(string fileName);

	/// <summary>
	/// Runs one conversion without any user interface, for use from a command line.
	/// </summary>
	class ImageConverterHeadless
	{
		/// <summary>
		/// Reads one key from a section of an INI file into a caller-supplied buffer, or copies the
		/// given default when the key is absent.
		/// </summary>
		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

		/// <summary>
		/// Handle command line arg 
		/// in the form fromPath toPath settingsIniPath
		/// From ini path provide at minimum width, height, output format
		/// </summary>
		public bool ProcessCmdLine(string sourceFilePath, string outputFilePath, string conversionSettingsFilePath)
		{
		    // The try covers every step, including INI parsing, so a bad setting, unreadable
		    // source or failed write all end in the same false result.
		    try
		    {
                ConversionSettings processedConversionSettings = LoadIniFile(conversionSettingsFilePath);
                // Lower-casing lets ".PNG" or ".TAP" match the lower-case case labels used below.
                processedConversionSettings.fileExtension = Path.GetExtension(outputFilePath).ToLower();

                Bitmap fileBitmap = new Bitmap(sourceFilePath);

                // The processor is given a second, separately loaded settings object, so only the
                // first one carries the fileExtension set above.
                ImageProcessor imageProcessor = new ImageProcessor(LoadIniFile(conversionSettingsFilePath), fileBitmap);
                Bitmap finalBitmap = imageProcessor.ProcessImage();
                Color[, ,] ulaColours = imageProcessor.FetchAttributeColours();
                // The source bitmap is no longer needed once the processed bitmap and colours have
                // been fetched.
                fileBitmap.Dispose();

                OutputFileGenerator outputFileGenerator = new OutputFileGenerator(finalBitmap, processedConversionSettings, ulaColours);
                // Extensions that IsImageFile does not list go down this branch, so ".jpeg" or
                // ".tif" produce an assembler file, not an image.
                if (!IsImageFile(processedConversionSettings.fileExtension))
                {
                    DisplayData displayData = outputFileGenerator.GetDisplayData();

                    // Create output file
                    OutputFile outFile;
                    // Anything other than .bin, .tap or .tzx, including an unknown extension, is
                    // written as assembler source.
                    switch (processedConversionSettings.fileExtension)
                    {
                        case ".bin":
                            outFile = new SaveBinaryFile(outputFilePath, processedConversionSettings, displayData);
                            break;
                        case ".tap":
                        case ".tzx":
                            outFile = new SaveTapeFile(outputFilePath, processedConversionSettings, displayData);
                            break;
                        default:
                            outFile = new SaveAssemblerFile(outputFilePath, processedConversionSettings, displayData);
                            break;
                    }

                    // Save output file
                    outFile.WriteData();
                }
                else
                {

                    switch (processedConversionSettings.fileExtension)
                    {
                        case ".png":
                            finalBitmap.Save(outputFilePath, ImageFormat.Png);
                            break;
                        case ".bmp":
                            finalBitmap.Save(outputFilePath, ImageFormat.Bmp);
                            break;
                        case ".gif":
                            finalBitmap.Save(outputFilePath, ImageFormat.Gif);
                            break;
                        case ".tiff":
                            finalBitmap.Save(outputFilePath, ImageFormat.Tiff);
                            break;
                        case ".jpg":
                            // JPEG needs the codec object so that an explicit quality parameter
                            // can be passed, unlike the other formats, which use the default
                            // encoder settings.
                            ImageCodecInfo codecInfo = GetEncoder(ImageFormat.Jpeg);
                            EncoderParameters encoderParameters;

                            //	An EncoderParameters object has an array of EncoderParameter
                            //	objects. In this case, there is only one
                            //	EncoderParameter object in the array.
                            encoderParameters = new EncoderParameters(1);

                            //	Save the bitmap as a JPEG file with quality level 100.
                            EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)100);

                            encoderParameters.Param[0] = encoderParameter;
                            finalBitmap.Save(outputFilePath, codecInfo, encoderParameters);
                            break;
                        default:
                            finalBitmap.Save(outputFilePath, ImageFormat.Png);
                            break;
                    }

                }

            } catch (Exception)
            {
                // The exception itself is discarded, so callers learn only that the conversion
                // failed, not why.
                return false;
            }
            return true;
        }


        /// <summary>
        /// Lists the exact extensions, already lower-cased by the caller, that are saved as a
        /// bitmap rather than as converted data.
        /// </summary>
        private bool IsImageFile(string fileExtension)
        {
            switch (fileExtension)
            {
                case ".bmp":
                case ".gif":
                case ".tiff":
                case ".jpg":
                case ".png":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds a ConversionSettings object from the [Settings] section, falling back to a fixed
        /// default for each key that is missing.
        /// </summary>
        private ConversionSettings LoadIniFile(string conversionSettingsFilePath)
        {
            // Read contents of ini file
            int charLen = 1024;
            // One buffer is reused for every key, and each call overwrites its previous contents.
            StringBuilder buffer = new StringBuilder(charLen);

            FileInfo fi = new FileInfo(conversionSettingsFilePath);
            // The profile API looks in the Windows directory when given a bare file name, so the
            // path is expanded to a full one first.
            string FullPath = fi.FullName;

            ConversionSettings conversionSettings = new ConversionSettings();

            GetPrivateProfileString("Settings", "AttributeSize", "8x8", buffer, charLen, FullPath);
            // The width comes first in the value: "4x2" gives cells four pixels wide and two high.
            // Any value not listed, such as "2x2", is treated as 8x8.
            switch (buffer.ToString())
            {
                case "4x1":
                    conversionSettings.cellHeight = 1;
                    conversionSettings.cellWidth = 4;
                    break;
                case "4x2":
                    conversionSettings.cellHeight = 2;
                    conversionSettings.cellWidth = 4;
                    break;
                case "4x4":
                    conversionSettings.cellHeight = 4;
                    conversionSettings.cellWidth = 4;
                    break;
                case "4x8":
                    conversionSettings.cellHeight = 8;
                    conversionSettings.cellWidth = 4;
                    break;
                case "8x1":
                    conversionSettings.cellHeight = 1;
                    conversionSettings.cellWidth = 8;
                    break;
                case "8x2":
                    conversionSettings.cellHeight = 2;
                    conversionSettings.cellWidth = 8;
                    break;
                case "8x4":
                    conversionSettings.cellHeight = 4;
                    conversionSettings.cellWidth = 8;
                    break;
                default: // "8x8"
                    conversionSettings.cellHeight = 8;
                    conversionSettings.cellWidth = 8;
                    break;
            }

            GetPrivateProfileString("Settings", "NumberOfColours", "8", buffer, charLen, FullPath);
            // Only 64 and 15 are recognised; any other text yields 8 colours.
            switch (buffer.ToString())
            {
                case "64":
                    conversionSettings.numberOfColours = 64;
                    break;
                case "15":
                    conversionSettings.numberOfColours = 15;
                    break;
                default:  // "8"
                    conversionSettings.numberOfColours = 8;
                    break;
            }

            GetPrivateProfileString("Settings", "EncodingSize", "1", buffer, charLen, FullPath);
            // Only "2" selects 2; every other value gives 1.
            switch (buffer.ToString())
            {
                case "2":
                    conversionSettings.encodingSize = 2;
                    break;
                default: // "1"
                    conversionSettings.encodingSize = 1;
                    break;
            }

            GetPrivateProfileString("Settings", "Dithered", "false", buffer, charLen, FullPath);
            // Convert.ToBoolean accepts only "true" or "false", ignoring case, and throws on
            // anything else, so a value such as "yes" makes ProcessCmdLine return false.
            conversionSettings.dithered = Convert.ToBoolean(buffer.ToString());

            GetPrivateProfileString("Settings", "DisplayProgram", "false", buffer, charLen, FullPath);
            conversionSettings.displayProgram = Convert.ToBoolean(buffer.ToString());

            GetPrivateProfileString("Settings", "TargetROM", "false", buffer, charLen, FullPath);
            conversionSettings.targetROM = Convert.ToBoolean(buffer.ToString());

            GetPrivateProfileString("Settings", "TabIndent", "false", buffer, charLen, FullPath);
            conversionSettings.tabIndent = Convert.ToBoolean(buffer.ToString());

            GetPrivateProfileString("Settings", "LowerCase", "false", buffer, charLen, FullPath);
            conversionSettings.lowerCase = Convert.ToBoolean(buffer.ToString());

            return conversionSettings;

        }


        /// <summary>
        /// Scans the installed codecs for one whose format GUID matches, and returns null when none
        /// does.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }
    }
}
