using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.Win32;
using System.IO;
using System.Drawing.Imaging;
using Utilities;

namespace ImageConverter
{
    public class frmImageConverter : Form
    {
        private const String SETTINGS_FILE_NAME = "SPECTRA Image Converter.ini";

        /// <summary>
        /// FileDialog.FilterIndex is 1-based. These constants must follow the order of the filters
        /// built in OpenImage, with all image files first.
        /// </summary>
        private const Int32 OPEN_FILE_INDEX_ALL = 1;
        private const Int32 OPEN_FILE_INDEX_PNG = 2;
        private const Int32 OPEN_FILE_INDEX_BMP = 3;
        private const Int32 OPEN_FILE_INDEX_GIF = 4;
        private const Int32 OPEN_FILE_INDEX_TIFF = 5;
        private const Int32 OPEN_FILE_INDEX_JPG = 6;

        /// <summary>
        /// These follow the image filter order in SaveProcessedImage, and SaveIniFile and
        /// LoadIniFile map through them.
        /// </summary>
        private const Int32 SAVE_FILE_INDEX_PNG = 1;
        private const Int32 SAVE_FILE_INDEX_BMP = 2;
        private const Int32 SAVE_FILE_INDEX_GIF = 3;
        private const Int32 SAVE_FILE_INDEX_TIFF = 4;
        private const Int32 SAVE_FILE_INDEX_JPG = 5;

        /// <summary>
        /// These refer to the separate two-entry tape filter, so they share values with the image
        /// constants.
        /// </summary>
        private const Int32 SAVE_FILE_INDEX_TAP = 1;
        private const Int32 SAVE_FILE_INDEX_TZX = 2;

        private bool m_processing;
        private Color[,,] m_attributeColours;
        private String m_lastOpenDirectory;
        private String m_lastSaveDirectory;
        private Int32 m_lastOpenFilterIndex;
        private Int32 m_lastSaveImageFilterIndex;
        private Int32 m_lastSaveTapeFilterIndex;
        private MostRecent m_fileMostRecent;

        public frmImageConverter()
        {
            InitializeComponent();
        }       

        private void frmImageConverter_Load(object sender, EventArgs e)
        {
            // The flag must be false before LoadIniFile, because its control changes call
            // ProcessImage.
            m_processing = false;
            LoadIniFile();
            UpdateChecker.DeleteOldUpdaterFiles(new UpdaterDetails());
        }

        private void ProcessImage()
        {
            // Re-entry guard. It keeps any CheckedChanged handler that fires while a conversion is
            // under way from starting a second conversion on the same images.
            if (m_processing)
            {
                return;
            }

            Refresh();

            // The status text is refreshed before the image check. That way the attribute range
            // follows the selected settings even when no image is loaded, as during LoadIniFile at
            // start-up.
            toolStripStatusAttributesFileUsage.Text = FetchAttributeAddressRange();

            if (picOriginal.Image == null)
            {
                return;
            }

            m_processing = true;

            EnableControls(false);
            ConversionSettings settings = FetchConversionSettings();
            // The processor gets a copy of the original, so picOriginal.Image is not touched by
            // the conversion.
            ImageProcessor imageProcessor = new ImageProcessor(settings, new Bitmap(picOriginal.Image));
            // The old processed image is disposed only after the PictureBox holds the new one, so
            // the control never paints a disposed bitmap.
            Image previousImage = picProcessed.Image;
            picProcessed.Image = imageProcessor.ProcessImage();
            if (previousImage != null)
            {
                previousImage.Dispose();
            }
            // m_attributeColours and picProcessed.Image are always replaced together.
            // SaveProcessedImage passes both to OutputFileGenerator and relies on them coming from
            // the same conversion.
            m_attributeColours = imageProcessor.FetchAttributeColours();
            EnableControls(true);

            m_processing = false;
        }

        /// <summary>
        /// Disabling also shows the wait cursor. Refresh repaints so the disabled state is visible
        /// before the conversion runs on the UI thread.
        /// </summary>
        private void EnableControls(bool enableControls)
        {
            if (enableControls == false)
            {
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }

            tsButtons.Enabled = enableControls;
            menuStrip.Enabled = enableControls;
            grpAttributeSize.Enabled = enableControls;
            grpColours.Enabled = enableControls;
            grpEncodingSize.Enabled = enableControls;
            grpStyle.Enabled = enableControls;
            grpOutputFileFormat.Enabled = enableControls;

            Refresh();
        }

        public String FetchAttributeAddressRange()
        {
            String returnValue;
            Int32 startAddress1;
            Int32 endAddress1;
            Int32 startAddress2;
            Int32 endAddress2;

            DetermineAttributesRange(out startAddress1, out endAddress1, out startAddress2, out endAddress2);

            Int32 attributesSize;

            // A zero second start means a single range. Ends are inclusive, hence the +1: 0x5800
            // to 0x5AFF gives "22528 to 23295 = 768 bytes".
            if (startAddress2 == 0)
            {
                attributesSize = (endAddress1 + 1) - startAddress1;
                returnValue = startAddress1.ToString() + " to " + endAddress1.ToString() + " = "
                    + attributesSize.ToString() + " bytes";
            }
            else
            {
                // Both ranges are summed. For double-byte 8-high cells this gives "22528 to 23295,
                // 23552 to 24319 = 1536 bytes".
                attributesSize = (endAddress1 + 1) - startAddress1 + (endAddress2 + 1) - startAddress2;
                returnValue = startAddress1.ToString() + " to " + endAddress1.ToString() + ", "
                    + startAddress2.ToString() + " to " + endAddress2.ToString() + " = "
                    + attributesSize.ToString() + " bytes";
            }
            
            return returnValue;
        }

        /// <summary>
        /// Returns inclusive byte address ranges for the attribute data. Only the encoding size and
        /// cell height choose the ranges; cell width has no effect. When there is no second range
        /// it is reported as start 0 and end 0, which FetchAttributeAddressRange treats as absent.
        /// </summary>
        private void DetermineAttributesRange(out Int32 startAddress1, out Int32 endAddress1, out Int32 startAddress2, out Int32 endAddress2)
        {
            startAddress2 = 0;
            endAddress2 = 0;

            if (GetEncodingSize() == 1)
            {
                // Single byte encoding, single range of memory.
                switch (GetCellHeight())
                {
                    case 1:
                        // 0x6000 to 0x77FF is 6144 bytes.
                        startAddress1 = 0x6000;
                        endAddress1 = 0x77FF;
                        break;
                    case 2:
                        // 0x6000 to 0x6BFF is 3072 bytes, half of the one-pixel-high case.
                        startAddress1 = 0x6000;
                        endAddress1 = 0x6BFF;
                        break;
                    case 4:
                        // 0x6000 to 0x65FF is 1536 bytes.
                        startAddress1 = 0x6000;
                        endAddress1 = 0x65FF;
                        break;
                    default:
                        // Any other height, in practice 8, gives 22528 to 23295, which is 768
                        // bytes. This matches the text the designer puts in the status bar before
                        // the first update.
                        startAddress1 = 0x5800;
                        endAddress1 = 0x5AFF;
                        break;
                }
            }
            else
            {
                // Double byte encoding, may be up to two ranges of memory.
                switch (GetCellHeight())
                {
                    case 1:
                        // One continuous range from 22528 to 32767, 10240 bytes, instead of two
                        // separate ones.
                        startAddress1 = 0x5800;
                        endAddress1 = 0x7FFF;
                        break;
                    case 2:
                        // Two ranges of 3072 bytes each, 6144 in total, with 0x6C00 to 0x6FFF left
                        // between them.
                        startAddress1 = 0x6000;
                        endAddress1 = 0x6BFF;
                        startAddress2 = 0x7000;
                        endAddress2 = 0x7BFF;
                        break;
                    case 4:
                        // Two ranges of 1536 bytes each, 3072 in total.
                        startAddress1 = 0x6000;
                        endAddress1 = 0x65FF;
                        startAddress2 = 0x6800;
                        endAddress2 = 0x6DFF;
                        break;
                    default:
                        // 22528 to 23295 and 23552 to 24319, 768 bytes each and 1536 in total.
                        startAddress1 = 0x5800;
                        endAddress1 = 0x5AFF;
                        startAddress2 = 0x5C00;
                        endAddress2 = 0x5EFF;
                        break;
                }
            }
        }

        /// <summary>
        /// fileExtension starts empty; only the tape save path sets it.
        /// </summary>
        private ConversionSettings FetchConversionSettings()
        {
            ConversionSettings settings = new ConversionSettings();

            settings.dithered = chkDithered.Checked;
            settings.numberOfColours = GetNumberOfColours();
            settings.displayProgram = chkDisplayProgram.Checked;
            settings.targetROM = chkTargetROM.Checked;
            settings.tabIndent = chkTabIndent.Checked;
            settings.lowerCase = chkLowerCase.Checked;
            settings.encodingSize = GetEncodingSize();
            settings.cellWidth = GetCellWidth();
            settings.cellHeight = GetCellHeight();
            settings.fileExtension = "";

            return settings;
        }

        /// <summary>
        /// CheckedChanged fires both for the button being cleared and for the one being set. Acting
        /// only on the newly checked button stops one switch from converting twice. The other radio
        /// handlers below follow the same rule.
        /// </summary>
        private void radButton8x8_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton8x8.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton8x4_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton8x4.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton8x2_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton8x2.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton8x1_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton8x1.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton4x8_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton4x8.Checked)
            {
                ProcessImage();
            }        
        }

        private void radButton4x4_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton4x4.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton4x2_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton4x2.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton4x1_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton4x1.Checked)
            {
                ProcessImage();
            }
        }

        /// <summary>
        /// Any state other than 8 or 15 counts as 64.
        /// </summary>
        private int GetNumberOfColours()
        {
            if (radButton8.Checked)
            {
                return 8;
            }
            else if (radButton15.Checked)
            {
                return 15;
            }
            else
            {
                return 64;
            }
        }

        /// <summary>
        /// Anything other than Single Byte counts as double-byte encoding, value 2.
        /// </summary>
        private int GetEncodingSize()
        {
            if (radButtonSingleByte.Checked)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Width 4 is the fallback whenever none of the 8-wide buttons is checked.
        /// </summary>
        private int GetCellWidth()
        {
            if (radButton8x8.Checked || radButton8x4.Checked || radButton8x2.Checked || radButton8x1.Checked)
            {
                return 8;
            }
            else
            {
                return 4;
            }
        }

         /// <summary>
         /// Height 1 is the fallback, covering 8x1, 4x1 and the case where no button is checked.
         /// </summary>
         private int GetCellHeight()
        {
            if (radButton8x8.Checked || radButton4x8.Checked)
            {
                return 8;
            }
            else if (radButton8x4.Checked || radButton4x4.Checked)
            {
                return 4;
            }
            else if (radButton8x2.Checked || radButton4x2.Checked)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
        
        private void radButton8_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton8.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton15_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton15.Checked)
            {
                ProcessImage();
            }
        }

        private void radButton64_CheckedChanged(object sender, EventArgs e)
        {
            if (radButton64.Checked)
            {
                ProcessImage();
            }
        }

        private void radButtonSingleByte_CheckedChanged(object sender, EventArgs e)
        {
            if (radButtonSingleByte.Checked)
            {
                ProcessImage();
            }
        }

        private void radButtonDoubleByte_CheckedChanged(object sender, EventArgs e)
        {
            if (radButtonDoubleByte.Checked)
            {
                ProcessImage();
            }
        }

        private void toolStripWebsiteLink_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(@"www.examplemaker.example");
        }

        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            SaveProcessedImage();
        }
        
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveProcessedImage();
        }
        
        /// <summary>
        /// Saving needs picProcessed.Image to be set. The toolbar button is enabled only after an
        /// image has been opened, and the menu item only while picOriginal holds an image.
        /// </summary>
        private void SaveProcessedImage()
        {
            Cursor.Current = Cursors.WaitCursor;

            saveFileDialog.AddExtension = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DereferenceLinks = true;
            saveFileDialog.InitialDirectory = m_lastSaveDirectory;

            if (radButtonBinary.Checked)
            {
                saveFileDialog.Filter = "Binary File (*.bin)|*.bin";
                // With a single filter the only valid index is 1, which equals
                // OPEN_FILE_INDEX_ALL.
                saveFileDialog.FilterIndex = OPEN_FILE_INDEX_ALL;
                saveFileDialog.DefaultExt = ".bin";
            }
            else if (radButtonAssembler.Checked)
            {
                saveFileDialog.Filter = "Assembly Language File (*.asm)|*.asm";
                saveFileDialog.FilterIndex = OPEN_FILE_INDEX_ALL;
                saveFileDialog.DefaultExt = ".asm";
            }
            else if (radButtonTape.Checked)
            {
                saveFileDialog.Filter = "Spectrum Tape File (*.tap)|*.tap|Spectrum Tape File (*.tzx)|*.tzx";
                // The filter order must match SAVE_FILE_INDEX_TAP and SAVE_FILE_INDEX_TZX.
                saveFileDialog.FilterIndex = m_lastSaveTapeFilterIndex;
                saveFileDialog.DefaultExt = ".tap";
            }
            else
            {
                // The order of these filters must match the SAVE_FILE_INDEX_* image constants,
                // because the chosen FilterIndex is mapped through them when saving and in the INI
                // file.
                saveFileDialog.Filter = "Portable Network Graphics (*.png)|*.png" +
                    "|Windows Bitmap (*.bmp)|*.bmp" +
                    "|CompuServe Graphics Interchange (*.gif)|*.gif" +
                    "|Tagged Image File Format (*.tiff)|*.tiff" +
                    "|Joint Photographic Experts Group|*.jpg";
                saveFileDialog.FilterIndex = m_lastSaveImageFilterIndex;
                saveFileDialog.DefaultExt = ".png";
            }

            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.Title = "Save bitmap conversion file";
            // Suggested name built from the current settings. For example, 8x8 cells, single byte,
            // 8 colours and dithered gives "8x8_SB_8_Dithered".
            saveFileDialog.FileName = GetDisplayModeDescription();

            DialogResult dialogResult = saveFileDialog.ShowDialog();

            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            // Showing the dialog can reset Cursor.Current, so the wait cursor is set again for the
            // write.
            Cursor.Current = Cursors.WaitCursor;

            String fileName = saveFileDialog.FileName;
            // The directory is remembered before the write, so it is kept even when the save
            // fails.
            m_lastSaveDirectory = Path.GetDirectoryName(saveFileDialog.FileName);

            try
            {
                ConversionSettings settings = FetchConversionSettings();
                // The output generators work on a copy of the processed bitmap, while the Image
                // branch below saves picProcessed.Image itself.
                OutputFileGenerator outputFile = new OutputFileGenerator(new Bitmap(picProcessed.Image), settings, m_attributeColours);

                if (radButtonImage.Checked == false)
                {
                    DisplayData displayData = outputFile.GetDisplayData();

                    OutputFile convertedFile;
                    if (radButtonBinary.Checked)
                    {
                        convertedFile = new SaveBinaryFile(fileName, settings, displayData);
                    }
                    else if (radButtonTape.Checked)
                    {
                        m_lastSaveTapeFilterIndex = saveFileDialog.FilterIndex;
                        // The tape format comes from the chosen filter, not from any extension
                        // typed in the file name.
                        settings.fileExtension = saveFileDialog.FilterIndex == SAVE_FILE_INDEX_TZX ? ".tzx" : ".tap";
                        convertedFile = new SaveTapeFile(fileName, settings, displayData);
                    }
                    else
                    {
                        convertedFile = new SaveAssemblerFile(fileName, settings, displayData);
                    }

                    convertedFile.WriteData();
                }
                else
                {
                    m_lastSaveImageFilterIndex = saveFileDialog.FilterIndex;

                    switch (saveFileDialog.FilterIndex)
                    {
                        case SAVE_FILE_INDEX_BMP:
                            picProcessed.Image.Save(fileName, ImageFormat.Bmp);
                            break;

                        case SAVE_FILE_INDEX_GIF:
                            picProcessed.Image.Save(fileName, ImageFormat.Gif);
                            break;

                        case SAVE_FILE_INDEX_TIFF:
                            picProcessed.Image.Save(fileName, ImageFormat.Tiff);
                            break;

                        case SAVE_FILE_INDEX_JPG:
                            ImageCodecInfo jpgEncoder = ImageConverterHeadless.GetEncoder(ImageFormat.Jpeg);
                            EncoderParameters myEncoderParameters = new EncoderParameters(1);
                            // JPEG is written at quality 100, the highest value the encoder
                            // accepts.
                            EncoderParameter myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                            myEncoderParameters.Param[0] = myEncoderParameter;
                            picProcessed.Image.Save(fileName, jpgEncoder, myEncoderParameters);
                            break;

                        // Assume remaining option is PNG.
                        default:
                            // Any index not matched above, including SAVE_FILE_INDEX_PNG, saves as
                            // PNG.
                            picProcessed.Image.Save(fileName, ImageFormat.Png);
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure from the generators or from Image.Save ends up here. The chosen
                // directory has already been stored.
                MessageBox.Show("Failed to save bitmap conversion file.\n" + ex.Message + ".", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Builds "&lt;width&gt;x&lt;height&gt;_", then S or D for the encoding, then E for 64
        /// colours, B for 15 or B_8 for 8, then "_Dithered" if set. For example, 4x2 double byte
        /// with 64 colours gives "4x2_DE".
        /// </summary>
        private String GetDisplayModeDescription()
        {
            String description;

            int cellWidth = GetCellWidth();
            int cellHeight = GetCellHeight();

            description = cellWidth.ToString() + "x" + cellHeight.ToString() + "_";

            if (GetEncodingSize() == 2)
            {
                description += "D";
            }
            else
            {
                description += "S";
            }

            if (GetNumberOfColours() == 64)
            {
                description += "E";
            }
            else if (GetNumberOfColours() == 15)
            {
                description += "B";
            }
            else
            {
                description += "B_8";
            }

            if (chkDithered.Checked)
            {
                description += "_Dithered";
            }

            return description;
        }
             
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }
              
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Both images are disposed before SaveIniFile, which reads only control states and fields,
        /// not the images.
        /// </summary>
        private void ImageConverter_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (picOriginal.Image != null)
            {
                picOriginal.Image.Dispose();
            }

            if (picProcessed.Image != null)
            {
                picProcessed.Image.Dispose();
            }

            SaveIniFile();
        }

        private void frmImageConverter_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the message loop when this form closes, which closes any other open forms as
            // well.
            Application.Exit();
        }

        private void chkDithered_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the radio handlers, both states of this box are a real change, so every event
            // reconverts.
            ProcessImage();
        }

        [DllImport("kernel32.dll")]
        private static extern bool WritePrivateProfileString(String lpAppName, String lpKeyName, String lpString, String lpFileName);
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(String lpAppName, String lpKeyName, String lpDefault, StringBuilder lpReturnedString, int nSize, String lpFileName);
        
        private void chkDisplayProgram_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        
        private void radButtonAssembler_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void radButtonImage_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void radButtonBinary_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void radButtonTape_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void chkTargetROM_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void chkTabIndent_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void chkLowerCase_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
        
        /// <summary>
        /// Order matters in this method. Each assignment to Checked raises a CheckedChanged handler
        /// that calls this method again. Every such assignment only clears a box, so the nested
        /// calls stop once nothing is left to clear.
        /// </summary>
        private void UpdateControls()
        {
            chkLowerCase.Enabled = radButtonAssembler.Checked;
            chkTabIndent.Enabled = radButtonAssembler.Checked;

            chkDisplayProgram.Enabled = radButtonImage.Checked == false;
            if (chkDisplayProgram.Enabled == false)
            {
                chkDisplayProgram.Checked = false;
            }

            // chkTargetROM.Enabled still holds the value from the previous call here, because it
            // is only recomputed at the end. A box that was disabled then is cleared, even if it
            // is about to be enabled again.
            if (chkTargetROM.Enabled == false || chkDisplayProgram.Checked == false)
            {
                chkTargetROM.Checked = false;
            }

            if (radButtonAssembler.Checked == false)
            {
                chkLowerCase.Checked = false;
                chkTabIndent.Checked = false;
            }

            // Target ROM is offered only when a display program is requested and the output is not
            // a tape file. Image output has already forced Display Program off above, so Target
            // ROM is never offered there either.
            chkTargetROM.Enabled = chkDisplayProgram.Checked && !radButtonTape.Checked;
        }

        private void processedContextMenu_Opening(object sender, CancelEventArgs e)
        {
            processedContextMenuCopy.Enabled = (picProcessed.Image != null);
            processedContextMenuProperties.Enabled = (picProcessed.Image != null);
        }

        private void processedContextMenuCopy_Click(object sender, EventArgs e)
        {
            // Passing true keeps the data on the clipboard after the application exits.
            Clipboard.SetDataObject(picProcessed.Image, true);
        }

        private void processedContextMenuProperties_Click(object sender, EventArgs e)
        {
            Int32 numberOfColours = CountNumberOfColours(picProcessed);

            MessageBox.Show("Number of colours used = " + numberOfColours, "Properties", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void originalContextMenu_Opening(object sender, CancelEventArgs e)
        {
            originalContextMenuPaste.Enabled = Clipboard.ContainsImage();
            originalContextMenuCopy.Enabled = (picOriginal.Image != null);
            originalContextMenuProperties.Enabled = (picOriginal.Image != null);
        }

        private void originalContextMenuCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetImage(picOriginal.Image);
        }

        private void originalContextMenuPaste_Click(object sender, EventArgs e)
        {
            // Paste is enabled only when Clipboard.ContainsImage is true. The copy is handed to
            // OpenOriginalImage, which disposes it after scaling.
            Bitmap newImage = new Bitmap(Clipboard.GetImage());
            OpenOriginalImage(newImage);
        }

        private void originalContextMenuProperties_Click(object sender, EventArgs e)
        {
            Int32 numberOfColours = CountNumberOfColours(picOriginal);

            MessageBox.Show("Number of colours used = " + numberOfColours, "Properties", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Counts distinct colours with GetPixel over a copy that is disposed afterwards. Loaded
        /// images are 256x192, so this is 49152 reads.
        /// </summary>
        private int CountNumberOfColours(PictureBox pictureBox)
        {
            HashSet<Color> colours = new HashSet<Color>();

            using (Bitmap bitmap = new Bitmap(pictureBox.Image))
            {
                for (Int32 y = 0; y < bitmap.Height; ++y)
                {
                    for (Int32 x = 0; x < bitmap.Width; ++x)
                    {
                        colours.Add(bitmap.GetPixel(x, y));
                    }
                }
            }

            Int32 numberOfColours = colours.Count;

            colours.Clear();
            return numberOfColours;
        }

        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            OpenImage();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenImage();
        }

        private void OpenImage()
        {
            openFileDialog.CheckPathExists = true;
            openFileDialog.Filter = "All Image Files (*.png;*.bmp;*.gif;*.tiff;*.jpg)|*.png;*.bmp;*.gif;*.tiff;*jpg" +
                "|Portable Network Graphics (*.png)|*.png" +
                "|Windows Bitmap (*.bmp)|*.bmp" +
                "|CompuServe Graphics Interchange (*.gif)|*.gif" +
                "|Tagged Image File Format (*.tiff)|*.tiff" +
                "|Joint Photographic Experts Group|*.jpg";
            openFileDialog.DefaultExt = ".png";
            openFileDialog.FilterIndex = m_lastOpenFilterIndex;
            openFileDialog.Multiselect = false;
            openFileDialog.RestoreDirectory = false;
            openFileDialog.ShowReadOnly = false;
            openFileDialog.SupportMultiDottedExtensions = true;
            openFileDialog.Title = "Open image file";
            openFileDialog.InitialDirectory = m_lastOpenDirectory;
            openFileDialog.FileName = "";

            DialogResult dialogResult = openFileDialog.ShowDialog();

            if (dialogResult == DialogResult.Cancel)
            {
                return;
            }

            m_lastOpenDirectory = Path.GetDirectoryName(openFileDialog.FileName);
            m_lastOpenFilterIndex = openFileDialog.FilterIndex;

            OpenOriginalImage(openFileDialog.FileName);
        }

        private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Save in the File menu is enabled only when an original image exists, and this is
            // checked each time the menu opens.
            saveToolStripMenuItem.Enabled = (picOriginal.Image != null);
        }


        /// <summary>
        /// The file is added to the recent list only after it opens. Any exception from reading or
        /// decoding shows a message instead.
        /// </summary>
        private void OpenOriginalImage(String fileName)
        {
            try
            {
                OpenOriginalImage(new Bitmap(fileName));

                m_fileMostRecent.Add(fileName);
            }
            catch
            {
                MessageBox.Show("Failed to open selected file", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes ownership of sourceBitmap and disposes it. The image is stretched to 256x192
        /// whatever its size or aspect ratio. Because it is drawn into a new bitmap, the file
        /// behind sourceBitmap is released once that bitmap is disposed.
        /// </summary>
        private void OpenOriginalImage(Bitmap sourceBitmap)
        {
            Bitmap originalBitmap = new Bitmap(256, 192);

            using (Graphics graphics = Graphics.FromImage(originalBitmap))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(sourceBitmap, 0, 0, 256, 192);
            }

            sourceBitmap.Dispose();

            // Old images are disposed and cleared before being replaced, so neither PictureBox
            // keeps a disposed bitmap.
            if (picOriginal.Image != null)
            {
                picOriginal.Image.Dispose();
                picOriginal.Image = null;
            }

            picOriginal.Image = originalBitmap;
            picOriginal.Refresh();

            // Clearing picProcessed first means ProcessImage finds no previous image to dispose.
            if (picProcessed.Image != null)
            {
                picProcessed.Image.Dispose();
                picProcessed.Image = null;
            }

            ProcessImage();

            saveToolStripButton.Enabled = true;
        }

        /// <summary>
        /// Only the extension of the first dropped file is checked, after lower-casing. The drop
        /// then opens that file alone.
        /// </summary>
        private void ImageConverter_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                String[] fileNames = (String[])e.Data.GetData(DataFormats.FileDrop);
                String fileExtension = Path.GetExtension(fileNames[0]).ToLower();

                if (SupportedImageType(fileExtension))
                {
                    e.Effect = DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void ImageConverter_DragOver(object sender, DragEventArgs e)
        {
            // Reusing DragEnter keeps the effect current while the drag moves over the form.
            ImageConverter_DragEnter(sender, e);
        }

        private void ImageConverter_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false) == false)
            {
                return;
            }

            String[] fileNames = (String[])e.Data.GetData(DataFormats.FileDrop);
            String fileExtension = Path.GetExtension(fileNames[0]).ToLower();

            if (!SupportedImageType(fileExtension))
            {
                return;
            }

            try
            {
                // OpenOriginalImage already reports its own failures. The empty catch only stops
                // anything else from escaping the drop handler.
                OpenOriginalImage(fileNames[0]);                         
            }
            catch { }
        }

        /// <summary>
        /// Also accepts .tif and .jpeg, which the Open dialog filter does not list.
        /// </summary>
        private bool SupportedImageType(string fileExt)
        {
            return (fileExt == ".bmp" ||
                        fileExt == ".gif" ||
                        fileExt == ".png" ||
                        fileExt == ".tiff" ||
                        fileExt == ".tif" ||
                        fileExt == ".jpg" ||
                        fileExt == ".jpeg");
        }

        private void helpToolStripButton_Click(object sender, EventArgs e)
        {
            Form fileFormatInformation = new FileFormatInformation();
            fileFormatInformation.ShowDialog();
        }

        /// <summary>
        /// Filter indices are stored as extension names rather than numbers, and LoadIniFile maps
        /// them back. Unknown indices fall back to "all", ".png" and ".tap".
        /// </summary>
        private void SaveIniFile()
        {
            String pathName = GetUserDataPath();

            // Paths
            WritePrivateProfileString("Paths", "Save", m_lastSaveDirectory.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);
            WritePrivateProfileString("Paths", "Open", m_lastOpenDirectory.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);

            String openType;
            switch (m_lastOpenFilterIndex)
            {
                case OPEN_FILE_INDEX_ALL:
                    openType = "all";
                    break;

                case OPEN_FILE_INDEX_PNG:
                    openType = ".png";
                    break;

                case OPEN_FILE_INDEX_BMP:
                    openType = ".bmp";
                    break;

                case OPEN_FILE_INDEX_GIF:
                    openType = ".gif";
                    break;

                case OPEN_FILE_INDEX_TIFF:
                    openType = ".tiff";
                    break;

                case OPEN_FILE_INDEX_JPG:
                    openType = ".jpg";
                    break;

                default:
                    openType = "all";
                    break;
            }

            WritePrivateProfileString("Paths", "OpenType", openType, pathName + "\\" + SETTINGS_FILE_NAME);

            String saveImageType;
            switch (m_lastSaveImageFilterIndex)
            {
                case SAVE_FILE_INDEX_PNG:
                    saveImageType = ".png";
                    break;

                case SAVE_FILE_INDEX_BMP:
                    saveImageType = ".bmp";
                    break;

                case SAVE_FILE_INDEX_GIF:
                    saveImageType = ".gif";
                    break;

                case SAVE_FILE_INDEX_TIFF:
                    saveImageType = ".tiff";
                    break;

                case SAVE_FILE_INDEX_JPG:
                    saveImageType = ".jpg";
                    break;

                default:
                    saveImageType = ".png";
                    break;
            }

            WritePrivateProfileString("Paths", "SaveImageType", saveImageType, pathName + "\\" + SETTINGS_FILE_NAME);

            String saveTapeType;
            switch (m_lastSaveTapeFilterIndex)
            {
                case SAVE_FILE_INDEX_TAP:
                    saveTapeType = ".tap";
                    break;

                case SAVE_FILE_INDEX_TZX:
                    saveTapeType = ".tzx";
                    break;

                default:
                    saveTapeType = ".tap";
                    break;
            }

            WritePrivateProfileString("Paths", "SaveTapeType", saveTapeType, pathName + "\\" + SETTINGS_FILE_NAME);

            
            // Settings

            String attributeSize;
            if (radButton4x1.Checked)
            {
                attributeSize = "4x1";
            }
            else if (radButton4x2.Checked)
            {
                attributeSize = "4x2";
            }
            else if (radButton4x4.Checked)
            {
                attributeSize = "4x4";
            }
            else if (radButton4x8.Checked)
            {
                attributeSize = "4x8";
            }
            else if (radButton8x1.Checked)
            {
                attributeSize = "8x1";
            }
            else if (radButton8x2.Checked)
            {
                attributeSize = "8x2";
            }
            else if (radButton8x4.Checked)
            {
                attributeSize = "8x4";
            }
            else
            {
                attributeSize = "8x8";
            }

            WritePrivateProfileString("Settings", "AttributeSize", attributeSize, pathName + "\\" + SETTINGS_FILE_NAME);

            String numberOfColours;
            if (radButton64.Checked)
            {
                numberOfColours = "64";
            }
            else if (radButton15.Checked)
            {
                numberOfColours = "15";
            }
            else
            {
                numberOfColours = "8";
            }

            WritePrivateProfileString("Settings", "NumberOfColours", numberOfColours, pathName + "\\" + SETTINGS_FILE_NAME);

            String encodingSize;
            if (radButtonDoubleByte.Checked)
            {
                encodingSize = "2";
            }
            else
            {
                encodingSize = "1";
            }

            WritePrivateProfileString("Settings", "EncodingSize", encodingSize, pathName + "\\" + SETTINGS_FILE_NAME);

            // bool.ToString writes "True" or "False", which Convert.ToBoolean in LoadIniFile reads
            // back regardless of case.
            WritePrivateProfileString("Settings", "Dithered", chkDithered.Checked.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);

            String outputType;
            if (radButtonImage.Checked)
            {
                outputType = "Image";
            }
            else if (radButtonAssembler.Checked)
            {
                outputType = "Assembler";
            }
            else if (radButtonTape.Checked)
            {
                outputType = "Tape";
            }
            else
            {
                outputType = "Binary";
            }

            WritePrivateProfileString("Settings", "OutputType", outputType, pathName + "\\" + SETTINGS_FILE_NAME);
            WritePrivateProfileString("Settings", "DisplayProgram", chkDisplayProgram.Checked.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);
            WritePrivateProfileString("Settings", "TargetROM", chkTargetROM.Checked.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);
            WritePrivateProfileString("Settings", "TabIndent", chkTabIndent.Checked.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);
            WritePrivateProfileString("Settings", "LowerCase", chkLowerCase.Checked.ToString(), pathName + "\\" + SETTINGS_FILE_NAME);

            // The MostRecent list was constructed with this same INI file path.
            m_fileMostRecent.SaveList();
        }

        private void LoadIniFile()
        {
            // Values longer than 1023 characters are cut short by GetPrivateProfileString. The one
            // StringBuilder is reused, and each call overwrites its contents.
            Int32 bufferSize = 1024;
            StringBuilder iniReturnString = new StringBuilder(bufferSize);

            // Setting the radio buttons and check boxes below raises their CheckedChanged
            // handlers. At start-up no image is loaded, so ProcessImage only updates the attribute
            // status text. UpdateControls may also clear boxes that were just loaded; the final
            // UpdateControls call settles the combination.
            String pathName = GetUserDataPath();

            // Settings
            GetPrivateProfileString("Settings", "AttributeSize", "8x8", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            switch (iniReturnString.ToString())
            {
                case "4x1":
                    radButton4x1.Checked = true;
                    break;

                case "4x2":
                    radButton4x2.Checked = true;
                    break;

                case "4x4":
                    radButton4x4.Checked = true;
                    break;

                case "4x8":
                    radButton4x8.Checked = true;
                    break;

                case "8x1":
                    radButton8x1.Checked = true;
                    break;

                case "8x2":
                    radButton8x2.Checked = true;
                    break;

                case "8x4":
                    radButton8x4.Checked = true;
                    break;

                default:
                    radButton8x8.Checked = true;
                    break;
            }

            GetPrivateProfileString("Settings", "NumberOfColours", "8", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            switch (iniReturnString.ToString())
            {
                case "64":
                    radButton64.Checked = true;
                    break;

                case "15":
                    radButton15.Checked = true;
                    break;

                default:
                    radButton8.Checked = true;
                    break;
            }

            GetPrivateProfileString("Settings", "EncodingSize", "1", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            switch (iniReturnString.ToString())
            {
                case "2":
                    radButtonDoubleByte.Checked = true;
                    break;

                default:
                    radButtonSingleByte.Checked = true;
                    break;
            }

            GetPrivateProfileString("Settings", "Dithered", "false", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            // Convert.ToBoolean throws FormatException for any text other than true or false (in
            // any case), so a hand-edited value here stops the load.
            chkDithered.Checked = Convert.ToBoolean(iniReturnString.ToString());

            GetPrivateProfileString("Settings", "OutputType", "Binary", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            switch (iniReturnString.ToString())
            {
                case "Image":
                    radButtonImage.Checked = true;
                    break;

                case "Assembler":
                    radButtonAssembler.Checked = true;
                    break;

                case "Tape":
                    radButtonTape.Checked = true;
                    break;

                default:
                    radButtonBinary.Checked = true;
                    break;
            }

            GetPrivateProfileString("Settings", "DisplayProgram", "false", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            chkDisplayProgram.Checked = Convert.ToBoolean(iniReturnString.ToString());

            GetPrivateProfileString("Settings", "TargetROM", "false", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            chkTargetROM.Checked = Convert.ToBoolean(iniReturnString.ToString());

            GetPrivateProfileString("Settings", "TabIndent", "false", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            chkTabIndent.Checked = Convert.ToBoolean(iniReturnString.ToString());

            GetPrivateProfileString("Settings", "LowerCase", "false", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            chkLowerCase.Checked = Convert.ToBoolean(iniReturnString.ToString());

            // Paths
            GetPrivateProfileString("Paths", "Save", pathName, iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            // A missing path defaults to the user data folder itself.
            m_lastSaveDirectory = iniReturnString.ToString();

            GetPrivateProfileString("Paths", "Open", pathName, iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            m_lastOpenDirectory = iniReturnString.ToString();

            GetPrivateProfileString("Paths", "OpenType", "all", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            String lastOpenType = iniReturnString.ToString();

            GetPrivateProfileString("Paths", "SaveImageType", ".png", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            String lastSaveImageType = iniReturnString.ToString();

            GetPrivateProfileString("Paths", "SaveTapeType", ".tap", iniReturnString, bufferSize, pathName + "\\" + SETTINGS_FILE_NAME);
            String lastSaveTapeType = iniReturnString.ToString();

            switch (lastSaveTapeType)
            {
                case ".tap":
                    m_lastSaveTapeFilterIndex = SAVE_FILE_INDEX_TAP;
                    break;

                case ".tzx":
                    m_lastSaveTapeFilterIndex = SAVE_FILE_INDEX_TZX;
                    break;

                default:
                    m_lastSaveTapeFilterIndex = SAVE_FILE_INDEX_TAP;
                    break;
            }

            switch (lastSaveImageType)
            {
                case ".png":
                    m_lastSaveImageFilterIndex = SAVE_FILE_INDEX_PNG;
                    break;

                case ".bmp":
                    m_lastSaveImageFilterIndex = SAVE_FILE_INDEX_BMP;
                    break;

                case ".gif":
                    m_lastSaveImageFilterIndex = SAVE_FILE_INDEX_GIF;
                    break;

                case ".tiff":
                    m_lastSaveImageFilterIndex = SAVE_FILE_INDEX_TIFF;
                    break;

                case ".jpg":
                    m_lastSaveImageFilterIndex = SAVE_FILE_INDEX_JPG;
                    break;

                default:
                    m_lastSaveImageFilterIndex = SAVE_FILE_INDEX_PNG;
                    break;
            }

            switch (lastOpenType)
            {
                case ".png":
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_PNG;
                    break;

                case ".bmp":
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_BMP;
                    break;

                case ".gif":
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_GIF;
                    break;

                case ".tiff":
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_TIFF;
                    break;

                case ".jpg":
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_JPG;
                    break;

                case "all":
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_ALL;
                    break;

                default:
                    m_lastOpenFilterIndex = OPEN_FILE_INDEX_ALL;
                    break;
            }

            // Created last. OpenOriginalImage is passed as the callback, so choosing a recent file
            // goes through the same load path and error message as the Open dialog.
            m_fileMostRecent = new MostRecent(pathName + "\\" + SETTINGS_FILE_NAME, "Files", recentImageFilesToolStripMenuItem,
               new FileToLoad(OpenOriginalImage));

            // Reapplies the enable and clear rules to the loaded combination. For example, a
            // stored TargetROM of True is cleared when DisplayProgram is False or the output is
            // Tape.
            UpdateControls();
        }

        // Ensure a user specific data path is present
        private string GetUserDataPath()
        { 
            // The folder is created here because the INI file and the recent-files list are
            // written into it.
            String userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            userDataPath = Path.Combine(userDataPath, @"ExampleMaker\SPECTRA Image Converter");

            if (!Directory.Exists(userDataPath))
            {
                Directory.CreateDirectory(userDataPath);
            }

            return userDataPath;
        }

        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateChecker.PerformUpdateCheck(this, new UpdaterDetails());
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmImageConverter));
            this.lblOriginal = new System.Windows.Forms.Label();
            this.lblConverted = new System.Windows.Forms.Label();
            this.grpColours = new System.Windows.Forms.GroupBox();
            this.radButton64 = new System.Windows.Forms.RadioButton();
            this.radButton15 = new System.Windows.Forms.RadioButton();
            this.radButton8 = new System.Windows.Forms.RadioButton();
            this.grpAttributeSize = new System.Windows.Forms.GroupBox();
            this.radButton4x1 = new System.Windows.Forms.RadioButton();
            this.radButton4x2 = new System.Windows.Forms.RadioButton();
            this.radButton4x4 = new System.Windows.Forms.RadioButton();
            this.radButton4x8 = new System.Windows.Forms.RadioButton();
            this.radButton8x1 = new System.Windows.Forms.RadioButton();
            this.radButton8x2 = new System.Windows.Forms.RadioButton();
            this.radButton8x4 = new System.Windows.Forms.RadioButton();
            this.radButton8x8 = new System.Windows.Forms.RadioButton();
            this.btnLoadImage = new System.Windows.Forms.Button();
            this.btnSaveImage = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.grpEncodingSize = new System.Windows.Forms.GroupBox();
            this.radButtonDoubleByte = new System.Windows.Forms.RadioButton();
            this.radButtonSingleByte = new System.Windows.Forms.RadioButton();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.memorySizeStatuStrip = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusDisplayFileLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusDisplayFileUsage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusAttributesFileLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusAttributesFileUsage = new System.Windows.Forms.ToolStripStatusLabel();
            this.grpOutputFileFormat = new System.Windows.Forms.GroupBox();
            this.radButtonImage = new System.Windows.Forms.RadioButton();
            this.chkDisplayProgram = new System.Windows.Forms.CheckBox();
            this.chkLowerCase = new System.Windows.Forms.CheckBox();
            this.chkTabIndent = new System.Windows.Forms.CheckBox();
            this.chkTargetROM = new System.Windows.Forms.CheckBox();
            this.radButtonTape = new System.Windows.Forms.RadioButton();
            this.radButtonAssembler = new System.Windows.Forms.RadioButton();
            this.radButtonBinary = new System.Windows.Forms.RadioButton();
            this.tsButtons = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripWebsiteLink = new System.Windows.Forms.ToolStripLabel();
            this.helpToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.recentImageFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.grpStyle = new System.Windows.Forms.GroupBox();
            this.chkDithered = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.picProcessed = new System.Windows.Forms.PictureBox();
            this.processedContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.processedContextMenuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.processedContextMenuProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this.picOriginal = new System.Windows.Forms.PictureBox();
            this.originalContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.originalContextMenuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.originalContextMenuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.originalContextMenuProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.checkForUpdatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.grpColours.SuspendLayout();
            this.grpAttributeSize.SuspendLayout();
            this.grpEncodingSize.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.grpOutputFileFormat.SuspendLayout();
            this.tsButtons.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.grpStyle.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProcessed)).BeginInit();
            this.processedContextMenu.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picOriginal)).BeginInit();
            this.originalContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblOriginal
            // 
            this.lblOriginal.AutoSize = true;
            this.lblOriginal.Location = new System.Drawing.Point(8, 249);
            this.lblOriginal.Name = "lblOriginal";
            this.lblOriginal.Size = new System.Drawing.Size(74, 13);
            this.lblOriginal.TabIndex = 9;
            this.lblOriginal.Text = "Original Image";
            // 
            // lblConverted
            // 
            this.lblConverted.AutoSize = true;
            this.lblConverted.Location = new System.Drawing.Point(274, 249);
            this.lblConverted.Name = "lblConverted";
            this.lblConverted.Size = new System.Drawing.Size(88, 13);
            this.lblConverted.TabIndex = 10;
            this.lblConverted.Text = "Converted Image";
            // 
            // grpColours
            // 
            this.grpColours.Controls.Add(this.radButton64);
            this.grpColours.Controls.Add(this.radButton15);
            this.grpColours.Controls.Add(this.radButton8);
            this.grpColours.Location = new System.Drawing.Point(149, 274);
            this.grpColours.Name = "grpColours";
            this.grpColours.Size = new System.Drawing.Size(56, 116);
            this.grpColours.TabIndex = 1;
            this.grpColours.TabStop = false;
            this.grpColours.Text = "Colours";
            // 
            // radButton64
            // 
            this.radButton64.AutoSize = true;
            this.radButton64.Location = new System.Drawing.Point(12, 65);
            this.radButton64.Name = "radButton64";
            this.radButton64.Size = new System.Drawing.Size(37, 17);
            this.radButton64.TabIndex = 2;
            this.radButton64.Text = "64";
            this.radButton64.UseVisualStyleBackColor = true;
            this.radButton64.CheckedChanged += new System.EventHandler(this.radButton64_CheckedChanged);
            // 
            // radButton15
            // 
            this.radButton15.AutoSize = true;
            this.radButton15.Location = new System.Drawing.Point(12, 42);
            this.radButton15.Name = "radButton15";
            this.radButton15.Size = new System.Drawing.Size(37, 17);
            this.radButton15.TabIndex = 1;
            this.radButton15.Text = "15";
            this.radButton15.UseVisualStyleBackColor = true;
            this.radButton15.CheckedChanged += new System.EventHandler(this.radButton15_CheckedChanged);
            // 
            // radButton8
            // 
            this.radButton8.AutoSize = true;
            this.radButton8.Checked = true;
            this.radButton8.Location = new System.Drawing.Point(12, 19);
            this.radButton8.Name = "radButton8";
            this.radButton8.Size = new System.Drawing.Size(31, 17);
            this.radButton8.TabIndex = 0;
            this.radButton8.TabStop = true;
            this.radButton8.Text = "8";
            this.radButton8.UseVisualStyleBackColor = true;
            this.radButton8.CheckedChanged += new System.EventHandler(this.radButton8_CheckedChanged);
            // 
            // grpAttributeSize
            // 
            this.grpAttributeSize.Controls.Add(this.radButton4x1);
            this.grpAttributeSize.Controls.Add(this.radButton4x2);
            this.grpAttributeSize.Controls.Add(this.radButton4x4);
            this.grpAttributeSize.Controls.Add(this.radButton4x8);
            this.grpAttributeSize.Controls.Add(this.radButton8x1);
            this.grpAttributeSize.Controls.Add(this.radButton8x2);
            this.grpAttributeSize.Controls.Add(this.radButton8x4);
            this.grpAttributeSize.Controls.Add(this.radButton8x8);
            this.grpAttributeSize.Location = new System.Drawing.Point(11, 274);
            this.grpAttributeSize.Name = "grpAttributeSize";
            this.grpAttributeSize.Size = new System.Drawing.Size(129, 116);
            this.grpAttributeSize.TabIndex = 0;
            this.grpAttributeSize.TabStop = false;
            this.grpAttributeSize.Text = "Attribute Size";
            // 
            // radButton4x1
            // 
            this.radButton4x1.AutoSize = true;
            this.radButton4x1.Location = new System.Drawing.Point(75, 88);
            this.radButton4x1.Name = "radButton4x1";
            this.radButton4x1.Size = new System.Drawing.Size(48, 17);
            this.radButton4x1.TabIndex = 7;
            this.radButton4x1.Text = "4 x 1";
            this.radButton4x1.UseVisualStyleBackColor = true;
            this.radButton4x1.CheckedChanged += new System.EventHandler(this.radButton4x1_CheckedChanged);
            // 
            // radButton4x2
            // 
            this.radButton4x2.AutoSize = true;
            this.radButton4x2.Location = new System.Drawing.Point(75, 65);
            this.radButton4x2.Name = "radButton4x2";
            this.radButton4x2.Size = new System.Drawing.Size(48, 17);
            this.radButton4x2.TabIndex = 6;
            this.radButton4x2.Text = "4 x 2";
            this.radButton4x2.UseVisualStyleBackColor = true;
            this.radButton4x2.CheckedChanged += new System.EventHandler(this.radButton4x2_CheckedChanged);
            // 
            // radButton4x4
            // 
            this.radButton4x4.AutoSize = true;
            this.radButton4x4.Location = new System.Drawing.Point(75, 42);
            this.radButton4x4.Name = "radButton4x4";
            this.radButton4x4.Size = new System.Drawing.Size(48, 17);
            this.radButton4x4.TabIndex = 5;
            this.radButton4x4.Text = "4 x 4";
            this.radButton4x4.UseVisualStyleBackColor = true;
            this.radButton4x4.CheckedChanged += new System.EventHandler(this.radButton4x4_CheckedChanged);
            // 
            // radButton4x8
            // 
            this.radButton4x8.AutoSize = true;
            this.radButton4x8.Location = new System.Drawing.Point(75, 19);
            this.radButton4x8.Name = "radButton4x8";
            this.radButton4x8.Size = new System.Drawing.Size(48, 17);
            this.radButton4x8.TabIndex = 4;
            this.radButton4x8.Text = "4 x 8";
            this.radButton4x8.UseVisualStyleBackColor = true;
            this.radButton4x8.CheckedChanged += new System.EventHandler(this.radButton4x8_CheckedChanged);
            // 
            // radButton8x1
            // 
            this.radButton8x1.AutoSize = true;
            this.radButton8x1.Location = new System.Drawing.Point(12, 88);
            this.radButton8x1.Name = "radButton8x1";
            this.radButton8x1.Size = new System.Drawing.Size(48, 17);
            this.radButton8x1.TabIndex = 3;
            this.radButton8x1.Text = "8 x 1";
            this.radButton8x1.UseVisualStyleBackColor = true;
            this.radButton8x1.CheckedChanged += new System.EventHandler(this.radButton8x1_CheckedChanged);
            // 
            // radButton8x2
            // 
            this.radButton8x2.AutoSize = true;
            this.radButton8x2.Location = new System.Drawing.Point(12, 65);
            this.radButton8x2.Name = "radButton8x2";
            this.radButton8x2.Size = new System.Drawing.Size(48, 17);
            this.radButton8x2.TabIndex = 2;
            this.radButton8x2.Text = "8 x 2";
            this.radButton8x2.UseVisualStyleBackColor = true;
            this.radButton8x2.CheckedChanged += new System.EventHandler(this.radButton8x2_CheckedChanged);
            // 
            // radButton8x4
            // 
            this.radButton8x4.AutoSize = true;
            this.radButton8x4.Location = new System.Drawing.Point(12, 42);
            this.radButton8x4.Name = "radButton8x4";
            this.radButton8x4.Size = new System.Drawing.Size(48, 17);
            this.radButton8x4.TabIndex = 1;
            this.radButton8x4.Text = "8 x 4";
            this.radButton8x4.UseVisualStyleBackColor = true;
            this.radButton8x4.CheckedChanged += new System.EventHandler(this.radButton8x4_CheckedChanged);
            // 
            // radButton8x8
            // 
            this.radButton8x8.AutoSize = true;
            this.radButton8x8.Checked = true;
            this.radButton8x8.Location = new System.Drawing.Point(12, 19);
            this.radButton8x8.Name = "radButton8x8";
            this.radButton8x8.Size = new System.Drawing.Size(48, 17);
            this.radButton8x8.TabIndex = 0;
            this.radButton8x8.TabStop = true;
            this.radButton8x8.Text = "8 x 8";
            this.radButton8x8.UseVisualStyleBackColor = true;
            this.radButton8x8.CheckedChanged += new System.EventHandler(this.radButton8x8_CheckedChanged);
            // 
            // btnLoadImage
            // 
            this.btnLoadImage.Location = new System.Drawing.Point(0, 0);
            this.btnLoadImage.Name = "btnLoadImage";
            this.btnLoadImage.Size = new System.Drawing.Size(75, 23);
            this.btnLoadImage.TabIndex = 28;
            // 
            // btnSaveImage
            // 
            this.btnSaveImage.Location = new System.Drawing.Point(0, 0);
            this.btnSaveImage.Name = "btnSaveImage";
            this.btnSaveImage.Size = new System.Drawing.Size(75, 23);
            this.btnSaveImage.TabIndex = 28;
            // 
            // grpEncodingSize
            // 
            this.grpEncodingSize.Controls.Add(this.radButtonDoubleByte);
            this.grpEncodingSize.Controls.Add(this.radButtonSingleByte);
            this.grpEncodingSize.Location = new System.Drawing.Point(214, 274);
            this.grpEncodingSize.Name = "grpEncodingSize";
            this.grpEncodingSize.Size = new System.Drawing.Size(105, 66);
            this.grpEncodingSize.TabIndex = 2;
            this.grpEncodingSize.TabStop = false;
            this.grpEncodingSize.Text = "Encoding Size";
            // 
            // radButtonDoubleByte
            // 
            this.radButtonDoubleByte.AutoSize = true;
            this.radButtonDoubleByte.Location = new System.Drawing.Point(12, 42);
            this.radButtonDoubleByte.Name = "radButtonDoubleByte";
            this.radButtonDoubleByte.Size = new System.Drawing.Size(83, 17);
            this.radButtonDoubleByte.TabIndex = 1;
            this.radButtonDoubleByte.Text = "Double Byte";
            this.radButtonDoubleByte.UseVisualStyleBackColor = true;
            this.radButtonDoubleByte.CheckedChanged += new System.EventHandler(this.radButtonDoubleByte_CheckedChanged);
            // 
            // radButtonSingleByte
            // 
            this.radButtonSingleByte.AutoSize = true;
            this.radButtonSingleByte.Checked = true;
            this.radButtonSingleByte.Location = new System.Drawing.Point(12, 19);
            this.radButtonSingleByte.Name = "radButtonSingleByte";
            this.radButtonSingleByte.Size = new System.Drawing.Size(78, 17);
            this.radButtonSingleByte.TabIndex = 0;
            this.radButtonSingleByte.TabStop = true;
            this.radButtonSingleByte.Text = "Single Byte";
            this.radButtonSingleByte.UseVisualStyleBackColor = true;
            this.radButtonSingleByte.CheckedChanged += new System.EventHandler(this.radButtonSingleByte_CheckedChanged);
            // 
            // statusStrip
            // 
            this.statusStrip.AutoSize = false;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.memorySizeStatuStrip,
            this.toolStripStatusDisplayFileLabel,
            this.toolStripStatusDisplayFileUsage,
            this.toolStripStatusAttributesFileLabel,
            this.toolStripStatusAttributesFileUsage});
            this.statusStrip.Location = new System.Drawing.Point(0, 402);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(547, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 11;
            // 
            // memorySizeStatuStrip
            // 
            this.memorySizeStatuStrip.Name = "memorySizeStatuStrip";
            this.memorySizeStatuStrip.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusDisplayFileLabel
            // 
            this.toolStripStatusDisplayFileLabel.Name = "toolStripStatusDisplayFileLabel";
            this.toolStripStatusDisplayFileLabel.Size = new System.Drawing.Size(69, 17);
            this.toolStripStatusDisplayFileLabel.Text = "Display File:";
            // 
            // toolStripStatusDisplayFileUsage
            // 
            this.toolStripStatusDisplayFileUsage.Name = "toolStripStatusDisplayFileUsage";
            this.toolStripStatusDisplayFileUsage.Size = new System.Drawing.Size(153, 17);
            this.toolStripStatusDisplayFileUsage.Text = "16384 to 22527 = 6144 bytes";
            // 
            // toolStripStatusAttributesFileLabel
            // 
            this.toolStripStatusAttributesFileLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.toolStripStatusAttributesFileLabel.Name = "toolStripStatusAttributesFileLabel";
            this.toolStripStatusAttributesFileLabel.Size = new System.Drawing.Size(87, 17);
            this.toolStripStatusAttributesFileLabel.Text = "Attributes File:";
            // 
            // toolStripStatusAttributesFileUsage
            // 
            this.toolStripStatusAttributesFileUsage.Name = "toolStripStatusAttributesFileUsage";
            this.toolStripStatusAttributesFileUsage.Size = new System.Drawing.Size(147, 17);
            this.toolStripStatusAttributesFileUsage.Text = "22528 to 23295 = 768 bytes";
            // 
            // grpOutputFileFormat
            // 
            this.grpOutputFileFormat.Controls.Add(this.radButtonImage);
            this.grpOutputFileFormat.Controls.Add(this.chkDisplayProgram);
            this.grpOutputFileFormat.Controls.Add(this.chkLowerCase);
            this.grpOutputFileFormat.Controls.Add(this.chkTabIndent);
            this.grpOutputFileFormat.Controls.Add(this.chkTargetROM);
            this.grpOutputFileFormat.Controls.Add(this.radButtonTape);
            this.grpOutputFileFormat.Controls.Add(this.radButtonAssembler);
            this.grpOutputFileFormat.Controls.Add(this.radButtonBinary);
            this.grpOutputFileFormat.Location = new System.Drawing.Point(328, 274);
            this.grpOutputFileFormat.Name = "grpOutputFileFormat";
            this.grpOutputFileFormat.Size = new System.Drawing.Size(207, 116);
            this.grpOutputFileFormat.TabIndex = 4;
            this.grpOutputFileFormat.TabStop = false;
            this.grpOutputFileFormat.Text = "Output File Format";
            // 
            // radButtonImage
            // 
            this.radButtonImage.AutoSize = true;
            this.radButtonImage.Location = new System.Drawing.Point(12, 88);
            this.radButtonImage.Name = "radButtonImage";
            this.radButtonImage.Size = new System.Drawing.Size(54, 17);
            this.radButtonImage.TabIndex = 7;
            this.radButtonImage.Text = "Image";
            this.radButtonImage.UseVisualStyleBackColor = true;
            this.radButtonImage.CheckedChanged += new System.EventHandler(this.radButtonImage_CheckedChanged);
            // 
            // chkDisplayProgram
            // 
            this.chkDisplayProgram.AutoSize = true;
            this.chkDisplayProgram.Location = new System.Drawing.Point(103, 20);
            this.chkDisplayProgram.Name = "chkDisplayProgram";
            this.chkDisplayProgram.Size = new System.Drawing.Size(102, 17);
            this.chkDisplayProgram.TabIndex = 6;
            this.chkDisplayProgram.Text = "Display Program";
            this.chkDisplayProgram.UseVisualStyleBackColor = true;
            this.chkDisplayProgram.CheckedChanged += new System.EventHandler(this.chkDisplayProgram_CheckedChanged);
            // 
            // chkLowerCase
            // 
            this.chkLowerCase.AutoSize = true;
            this.chkLowerCase.Enabled = false;
            this.chkLowerCase.Location = new System.Drawing.Point(103, 89);
            this.chkLowerCase.Name = "chkLowerCase";
            this.chkLowerCase.Size = new System.Drawing.Size(82, 17);
            this.chkLowerCase.TabIndex = 5;
            this.chkLowerCase.Text = "Lower Case";
            this.chkLowerCase.UseVisualStyleBackColor = true;
            this.chkLowerCase.CheckedChanged += new System.EventHandler(this.chkLowerCase_CheckedChanged);
            // 
            // chkTabIndent
            // 
            this.chkTabIndent.AutoSize = true;
            this.chkTabIndent.Enabled = false;
            this.chkTabIndent.Location = new System.Drawing.Point(103, 66);
            this.chkTabIndent.Name = "chkTabIndent";
            this.chkTabIndent.Size = new System.Drawing.Size(78, 17);
            this.chkTabIndent.TabIndex = 4;
            this.chkTabIndent.Text = "Tab Indent";
            this.chkTabIndent.UseVisualStyleBackColor = true;
            this.chkTabIndent.CheckedChanged += new System.EventHandler(this.chkTabIndent_CheckedChanged);
            // 
            // chkTargetROM
            // 
            this.chkTargetROM.AutoSize = true;
            this.chkTargetROM.Enabled = false;
            this.chkTargetROM.Location = new System.Drawing.Point(103, 43);
            this.chkTargetROM.Name = "chkTargetROM";
            this.chkTargetROM.Size = new System.Drawing.Size(85, 17);
            this.chkTargetROM.TabIndex = 3;
            this.chkTargetROM.Text = "Target ROM";
            this.chkTargetROM.UseVisualStyleBackColor = true;
            this.chkTargetROM.CheckedChanged += new System.EventHandler(this.chkTargetROM_CheckedChanged);
            // 
            // radButtonTape
            // 
            this.radButtonTape.AutoSize = true;
            this.radButtonTape.Location = new System.Drawing.Point(12, 42);
            this.radButtonTape.Name = "radButtonTape";
            this.radButtonTape.Size = new System.Drawing.Size(50, 17);
            this.radButtonTape.TabIndex = 2;
            this.radButtonTape.Text = "Tape";
            this.radButtonTape.UseVisualStyleBackColor = true;
            this.radButtonTape.CheckedChanged += new System.EventHandler(this.radButtonTape_CheckedChanged);
            // 
            // radButtonAssembler
            // 
            this.radButtonAssembler.AutoSize = true;
            this.radButtonAssembler.Location = new System.Drawing.Point(12, 65);
            this.radButtonAssembler.Name = "radButtonAssembler";
            this.radButtonAssembler.Size = new System.Drawing.Size(73, 17);
            this.radButtonAssembler.TabIndex = 1;
            this.radButtonAssembler.Text = "Assembler";
            this.radButtonAssembler.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.radButtonAssembler.UseVisualStyleBackColor = true;
            this.radButtonAssembler.CheckedChanged += new System.EventHandler(this.radButtonAssembler_CheckedChanged);
            // 
            // radButtonBinary
            // 
            this.radButtonBinary.AutoSize = true;
            this.radButtonBinary.Checked = true;
            this.radButtonBinary.Location = new System.Drawing.Point(12, 19);
            this.radButtonBinary.Name = "radButtonBinary";
            this.radButtonBinary.Size = new System.Drawing.Size(54, 17);
            this.radButtonBinary.TabIndex = 0;
            this.radButtonBinary.TabStop = true;
            this.radButtonBinary.Text = "Binary";
            this.radButtonBinary.UseVisualStyleBackColor = true;
            this.radButtonBinary.CheckedChanged += new System.EventHandler(this.radButtonBinary_CheckedChanged);
            // 
            // tsButtons
            // 
            this.tsButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.saveToolStripButton,
            this.toolStripWebsiteLink,
            this.helpToolStripButton});
            this.tsButtons.Location = new System.Drawing.Point(0, 24);
            this.tsButtons.Name = "tsButtons";
            this.tsButtons.Padding = new System.Windows.Forms.Padding(8, 0, 1, 0);
            this.tsButtons.Size = new System.Drawing.Size(547, 25);
            this.tsButtons.TabIndex = 5;
            this.tsButtons.TabStop = true;
            this.tsButtons.Text = "toolStrip1";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.Image = Properties.Resources.openHS;
            this.openToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(56, 22);
            this.openToolStripButton.Text = "Open";
            this.openToolStripButton.ToolTipText = "Open image file for conversion";
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.Enabled = false;
            this.saveToolStripButton.Image = Properties.Resources.saveHS;
            this.saveToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(51, 22);
            this.saveToolStripButton.Text = "Save";
            this.saveToolStripButton.ToolTipText = "Save processed SPECTRA image";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
            // 
            // toolStripWebsiteLink
            // 
            this.toolStripWebsiteLink.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripWebsiteLink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripWebsiteLink.Font = new System.Drawing.Font("Trebuchet MS", 9F);
            this.toolStripWebsiteLink.IsLink = true;
            this.toolStripWebsiteLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.toolStripWebsiteLink.LinkColor = System.Drawing.Color.Navy;
            this.toolStripWebsiteLink.Margin = new System.Windows.Forms.Padding(0, 1, 6, 2);
            this.toolStripWebsiteLink.Name = "toolStripWebsiteLink";
            this.toolStripWebsiteLink.Size = new System.Drawing.Size(141, 22);
            this.toolStripWebsiteLink.Text = "www.examplemaker.example";
            this.toolStripWebsiteLink.Click += new System.EventHandler(this.toolStripWebsiteLink_Click);
            // 
            // helpToolStripButton
            // 
            this.helpToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolStripButton.Image = Properties.Resources.Information;
            this.helpToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.helpToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolStripButton.Name = "helpToolStripButton";
            this.helpToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.helpToolStripButton.ToolTipText = "Display output file format information";
            this.helpToolStripButton.Click += new System.EventHandler(this.helpToolStripButton_Click);
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(547, 24);
            this.menuStrip.TabIndex = 6;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripSeparator1,
            this.recentImageFilesToolStripMenuItem,
            this.toolStripSeparator4,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Image = Properties.Resources.openHS;
            this.openToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Image = Properties.Resources.saveHS;
            this.saveToolStripMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.saveToolStripMenuItem.Text = "&Save...";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(169, 6);
            // 
            // recentImageFilesToolStripMenuItem
            // 
            this.recentImageFilesToolStripMenuItem.Name = "recentImageFilesToolStripMenuItem";
            this.recentImageFilesToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.recentImageFilesToolStripMenuItem.Text = "Recent Image Files";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(169, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkForUpdatesToolStripMenuItem,
            this.toolStripMenuItem1,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.aboutToolStripMenuItem.Text = "&About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // grpStyle
            // 
            this.grpStyle.Controls.Add(this.chkDithered);
            this.grpStyle.Location = new System.Drawing.Point(214, 344);
            this.grpStyle.Name = "grpStyle";
            this.grpStyle.Size = new System.Drawing.Size(104, 46);
            this.grpStyle.TabIndex = 3;
            this.grpStyle.TabStop = false;
            this.grpStyle.Text = "Style";
            // 
            // chkDithered
            // 
            this.chkDithered.AutoSize = true;
            this.chkDithered.Location = new System.Drawing.Point(12, 19);
            this.chkDithered.Name = "chkDithered";
            this.chkDithered.Size = new System.Drawing.Size(66, 17);
            this.chkDithered.TabIndex = 0;
            this.chkDithered.Text = "Dithered";
            this.chkDithered.UseVisualStyleBackColor = true;
            this.chkDithered.CheckedChanged += new System.EventHandler(this.chkDithered_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.picProcessed);
            this.panel1.Location = new System.Drawing.Point(277, 52);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(258, 194);
            this.panel1.TabIndex = 8;
            // 
            // picProcessed
            // 
            this.picProcessed.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.picProcessed.ContextMenuStrip = this.processedContextMenu;
            this.picProcessed.Location = new System.Drawing.Point(0, 0);
            this.picProcessed.Name = "picProcessed";
            this.picProcessed.Size = new System.Drawing.Size(256, 192);
            this.picProcessed.TabIndex = 2;
            this.picProcessed.TabStop = false;
            // 
            // processedContextMenu
            // 
            this.processedContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.processedContextMenuCopy,
            this.toolStripSeparator2,
            this.processedContextMenuProperties});
            this.processedContextMenu.Name = "contextMenu";
            this.processedContextMenu.Size = new System.Drawing.Size(128, 54);
            this.processedContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.processedContextMenu_Opening);
            // 
            // processedContextMenuCopy
            // 
            this.processedContextMenuCopy.Image = Properties.Resources.CopyHS;
            this.processedContextMenuCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.processedContextMenuCopy.Name = "processedContextMenuCopy";
            this.processedContextMenuCopy.Size = new System.Drawing.Size(127, 22);
            this.processedContextMenuCopy.Text = "Copy";
            this.processedContextMenuCopy.Click += new System.EventHandler(this.processedContextMenuCopy_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(124, 6);
            // 
            // processedContextMenuProperties
            // 
            this.processedContextMenuProperties.Image = Properties.Resources.Properties;
            this.processedContextMenuProperties.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.processedContextMenuProperties.Name = "processedContextMenuProperties";
            this.processedContextMenuProperties.Size = new System.Drawing.Size(127, 22);
            this.processedContextMenuProperties.Text = "Properties";
            this.processedContextMenuProperties.Click += new System.EventHandler(this.processedContextMenuProperties_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.picOriginal);
            this.panel2.Location = new System.Drawing.Point(11, 52);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(258, 194);
            this.panel2.TabIndex = 7;
            // 
            // picOriginal
            // 
            this.picOriginal.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.picOriginal.ContextMenuStrip = this.originalContextMenu;
            this.picOriginal.Location = new System.Drawing.Point(0, 0);
            this.picOriginal.Name = "picOriginal";
            this.picOriginal.Size = new System.Drawing.Size(256, 192);
            this.picOriginal.TabIndex = 1;
            this.picOriginal.TabStop = false;
            // 
            // originalContextMenu
            // 
            this.originalContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.originalContextMenuCopy,
            this.originalContextMenuPaste,
            this.toolStripSeparator3,
            this.originalContextMenuProperties});
            this.originalContextMenu.Name = "originalContextMenu";
            this.originalContextMenu.Size = new System.Drawing.Size(128, 76);
            this.originalContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.originalContextMenu_Opening);
            // 
            // originalContextMenuCopy
            // 
            this.originalContextMenuCopy.Image = Properties.Resources.CopyHS;
            this.originalContextMenuCopy.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.originalContextMenuCopy.Name = "originalContextMenuCopy";
            this.originalContextMenuCopy.Size = new System.Drawing.Size(127, 22);
            this.originalContextMenuCopy.Text = "Copy";
            this.originalContextMenuCopy.Click += new System.EventHandler(this.originalContextMenuCopy_Click);
            // 
            // originalContextMenuPaste
            // 
            this.originalContextMenuPaste.Image = Properties.Resources.PasteHS;
            this.originalContextMenuPaste.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.originalContextMenuPaste.Name = "originalContextMenuPaste";
            this.originalContextMenuPaste.Size = new System.Drawing.Size(127, 22);
            this.originalContextMenuPaste.Text = "Paste";
            this.originalContextMenuPaste.Click += new System.EventHandler(this.originalContextMenuPaste_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(124, 6);
            // 
            // originalContextMenuProperties
            // 
            this.originalContextMenuProperties.Image = Properties.Resources.Properties;
            this.originalContextMenuProperties.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.originalContextMenuProperties.Name = "originalContextMenuProperties";
            this.originalContextMenuProperties.Size = new System.Drawing.Size(127, 22);
            this.originalContextMenuProperties.Text = "Properties";
            this.originalContextMenuProperties.Click += new System.EventHandler(this.originalContextMenuProperties_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            // 
            // checkForUpdatesToolStripMenuItem
            // 
            this.checkForUpdatesToolStripMenuItem.Name = "checkForUpdatesToolStripMenuItem";
            this.checkForUpdatesToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.checkForUpdatesToolStripMenuItem.Text = "Check For &Updates...";
            this.checkForUpdatesToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdatesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(179, 6);
            // 
            // frmImageConverter
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 424);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tsButtons);
            this.Controls.Add(this.grpOutputFileFormat);
            this.Controls.Add(this.grpStyle);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.grpEncodingSize);
            this.Controls.Add(this.btnSaveImage);
            this.Controls.Add(this.btnLoadImage);
            this.Controls.Add(this.grpAttributeSize);
            this.Controls.Add(this.grpColours);
            this.Controls.Add(this.lblConverted);
            this.Controls.Add(this.lblOriginal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.MaximizeBox = false;
            this.Name = "frmImageConverter";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SPECTRA Image Converter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageConverter_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmImageConverter_FormClosed);
            this.Load += new System.EventHandler(this.frmImageConverter_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ImageConverter_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ImageConverter_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.ImageConverter_DragOver);
            this.grpColours.ResumeLayout(false);
            this.grpColours.PerformLayout();
            this.grpAttributeSize.ResumeLayout(false);
            this.grpAttributeSize.PerformLayout();
            this.grpEncodingSize.ResumeLayout(false);
            this.grpEncodingSize.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.grpOutputFileFormat.ResumeLayout(false);
            this.grpOutputFileFormat.PerformLayout();
            this.tsButtons.ResumeLayout(false);
            this.tsButtons.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.grpStyle.ResumeLayout(false);
            this.grpStyle.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picProcessed)).EndInit();
            this.processedContextMenu.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picOriginal)).EndInit();
            this.originalContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblOriginal;
        private System.Windows.Forms.Label lblConverted;
        private System.Windows.Forms.GroupBox grpColours;
        private System.Windows.Forms.RadioButton radButton64;
        private System.Windows.Forms.RadioButton radButton15;
        private System.Windows.Forms.RadioButton radButton8;
        private System.Windows.Forms.GroupBox grpAttributeSize;
        private System.Windows.Forms.RadioButton radButton8x8;
        private System.Windows.Forms.RadioButton radButton8x4;
        private System.Windows.Forms.RadioButton radButton4x1;
        private System.Windows.Forms.RadioButton radButton4x2;
        private System.Windows.Forms.RadioButton radButton4x4;
        private System.Windows.Forms.RadioButton radButton4x8;
        private System.Windows.Forms.RadioButton radButton8x1;
        private System.Windows.Forms.RadioButton radButton8x2;
        private System.Windows.Forms.Button btnLoadImage;
        private System.Windows.Forms.Button btnSaveImage;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.GroupBox grpEncodingSize;
        private System.Windows.Forms.RadioButton radButtonDoubleByte;
        private System.Windows.Forms.RadioButton radButtonSingleByte;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel memorySizeStatuStrip;
        private System.Windows.Forms.GroupBox grpOutputFileFormat;
        private System.Windows.Forms.CheckBox chkLowerCase;
        private System.Windows.Forms.CheckBox chkTabIndent;
        private System.Windows.Forms.CheckBox chkTargetROM;
        private System.Windows.Forms.RadioButton radButtonTape;
        private System.Windows.Forms.RadioButton radButtonAssembler;
        private System.Windows.Forms.RadioButton radButtonBinary;
        private System.Windows.Forms.ToolStrip tsButtons;
        private System.Windows.Forms.ToolStripButton openToolStripButton;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripLabel toolStripWebsiteLink;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusDisplayFileLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusAttributesFileLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusDisplayFileUsage;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusAttributesFileUsage;
        private System.Windows.Forms.CheckBox chkDisplayProgram;
        private System.Windows.Forms.GroupBox grpStyle;
        private System.Windows.Forms.CheckBox chkDithered;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox picProcessed;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox picOriginal;
        private System.Windows.Forms.RadioButton radButtonImage;
        private System.Windows.Forms.ContextMenuStrip processedContextMenu;
        private System.Windows.Forms.ToolStripMenuItem processedContextMenuCopy;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem processedContextMenuProperties;
        private System.Windows.Forms.ContextMenuStrip originalContextMenu;
        private System.Windows.Forms.ToolStripMenuItem originalContextMenuCopy;
        private System.Windows.Forms.ToolStripMenuItem originalContextMenuPaste;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem originalContextMenuProperties;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripButton helpToolStripButton;
        private System.Windows.Forms.ToolStripMenuItem recentImageFilesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem checkForUpdatesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    }
}
