/*
 * Generates a Z80 assembler listing for a converted screen image in a SPECTRA attribute mode. The
 * listing holds DEFB blocks for the display file and for one or two attribute files, with optional
 * $FF padding. It can also hold a display program that copies the data into place, selects the
 * mode and toggles flash bits on key presses. WriteData picks one Save_ routine by encoding size
 * and cell height, and that routine calls the emitters in a fixed order on one TextWriter. Every
 * emitter writes through the WriteString helpers, which apply the lower-case and indent settings
 * and advance m_byteCount, a running count of assembled bytes used to size padding to exact
 * addresses. For a ROM target, the 1-line dual-byte mode with the display program is split across
 * two 16K banks.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace ImageConverter
{
    /// <summary>
    /// Builds on OutputFile and uses its m_settings, m_displayData, m_filePath, m_byteCount and
    /// address fields. Besides the constructor, WriteData is the only public method, and each
    /// private method appends text to the writer in the order it is called.
    /// </summary>
    public class SaveAssemblerFile : OutputFile
    {
        /// <summary>
        /// Number of DEFB values on each output line, so the 6144 display bytes give exactly 384
        /// full lines.
        /// </summary>
        protected const int bytesPerLine = 16;

        // Constructor
        public SaveAssemblerFile (String filePath, ConversionSettings settings, DisplayData displayData):
            base (filePath, settings, displayData)
        {
            // A ROM image is assembled from address 0 and a RAM image from $8000. This value also
            // seeds m_byteCount in WriteString_DisplayProgramJump and
            // WriteString_DisplayProgramBody_Paging.
            m_startAddrDestination = (m_settings.targetROM == true) ? (ushort)(0) : (ushort)(0x8000);
            // The 4 skipped bytes are the DI (1 byte) and JP DISPLAY_IMAGE (3 bytes) that
            // WriteString_DisplayProgramJump emits ahead of DFILE_DATA. Without the display
            // program the data starts at the destination itself.
            m_startAddrDisplayFileData = (m_settings.displayProgram == true) ? (ushort)(m_startAddrDestination + 4) : m_startAddrDestination;
            // Attribute data is taken to follow the display file directly. The dual-byte Nx2, Nx4
            // and Nx8 savers add fixed offsets to this address to find the second attribute file's
            // data.
            m_startAddrAttributeFileData = (ushort)(m_startAddrDisplayFileData + m_displayFileLength);
        }

        // Write out data into file
        public override void WriteData ()
        {
            // The using block closes the file even if a Save_ routine throws, and File.CreateText
            // replaces any existing file.
            using (TextWriter tw = File.CreateText (m_filePath))
            {
                // encodingSize 1 selects the single-byte (S) layouts and any other value the
                // dual-byte (D) layouts. In both, an unlisted cellHeight falls back to the 8-line
                // layout, which agrees with DetermineDisplayMode giving height bits 0 for such
                // values.
                if (m_settings.encodingSize == 1)
                {
                    switch (m_settings.cellHeight)
                    {
                        case 1: Save_Nx1_S (tw); break;
                        case 2: Save_Nx2_S (tw); break;
                        case 4: Save_Nx4_S (tw); break;
                        case 8: Save_Nx8_S (tw); break;
                        default: Save_Nx8_S (tw); break;
                   }
                }
                else
                {
                    switch (m_settings.cellHeight)
                    {
                        case 1: Save_Nx1_D (tw); break;
                        case 2: Save_Nx2_D (tw); break;
                        case 4: Save_Nx4_D (tw); break;
                        case 8: Save_Nx8_D (tw); break;
                        default: Save_Nx8_D (tw); break;
                   }
                }
            }
        }
        /// <summary>
        /// Single-byte layout with 8 lines per character row, so the attribute data is 3 * 8 * 8 *
        /// 32 = 6144 ($1800) bytes.
        /// </summary>
        private void Save_Nx1_S (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            // Without the display program, $800 bytes of $FF padding place AFILE_DATA $1800 + $800
            // = $2000 bytes after DFILE_DATA. With the program, the data is copied to its address
            // at run time, so no gap is written.
            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x800;
                WriteString_Padding (tw, numberOfBytes, "PADDING");
            }

            int linesPerRow = 8;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA");

            if (m_settings.displayProgram == true)
            {
                // $6000 + $1800 - 1 = $77FF is the last of the 6144 attribute bytes copied to
                // $6000.
                WriteString_DisplayProgramBody (tw, 0x6000, "AFILE_DATA", 0x77FF, "AFILE_DATA_END");
                WriteString_ToggleFlash (tw, 0x6000, "AFILE_DATA_END - AFILE_DATA");
            }
        }
        /// <summary>
        /// Same sequence as Save_Nx1_S with 4 lines per row: 3 * 4 * 8 * 32 = 3072 ($C00) attribute
        /// bytes, which end at $6000 + $C00 - 1 = $6BFF.
        /// </summary>
        private void Save_Nx2_S (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x800;
                WriteString_Padding (tw, numberOfBytes, "PADDING");
            }

            int linesPerRow = 4;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA");

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramBody (tw, 0x6000, "AFILE_DATA", 0x6BFF, "AFILE_DATA_END");
                WriteString_ToggleFlash (tw, 0x6000, "AFILE_DATA_END - AFILE_DATA");
            }
        }
        /// <summary>
        /// With 2 lines per row the attribute data is 3 * 2 * 8 * 32 = 1536 ($600) bytes, ending at
        /// $65FF when copied to $6000.
        /// </summary>
        private void Save_Nx4_S (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x800;
                WriteString_Padding (tw, numberOfBytes, "PADDING");
            }

            int linesPerRow = 2;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA");

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramBody (tw, 0x6000, "AFILE_DATA", 0x65FF, "AFILE_DATA_END");
                WriteString_ToggleFlash (tw, 0x6000, "AFILE_DATA_END - AFILE_DATA");
            }
        }
        /// <summary>
        /// In the 8-line layout the 768 ($300) attribute bytes go to $5800, straight after the
        /// display file. No padding is written, and WriteString_DisplayProgramBody copies both
        /// blocks with one LDIR.
        /// </summary>
        private void Save_Nx8_S (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            int linesPerRow = 1;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA");

            if (m_settings.displayProgram == true)
            {
                // $5800 + $300 - 1 = $5AFF.
                WriteString_DisplayProgramBody (tw, 0x5800, "AFILE_DATA", 0x5AFF, "AFILE_DATA_END");
                WriteString_ToggleFlash (tw, 0x5800, "AFILE_DATA_END - AFILE_DATA");
            }
        }
        /// <summary>
        /// Dual-byte layout with 1-line cells. Each 6144-row attribute table is split into a dual
        /// area (third 2, 4 lines per row, $400 bytes) and a single area (thirds 0 to 1, 8 lines
        /// per row, $1000 bytes). The flash toggle addresses these areas at $5800/$6000 for file 1
        /// and $5C00/$7000 for file 2. For a ROM target with the program, the listing spans two 16K
        /// banks, with AFILE_DATA2_SINGLE and the toggle code in the second.
        /// </summary>
        private void Save_Nx1_D (TextWriter tw)
        {
            WriteString_Header (tw);

            // These lines are assembler comments, so they do not advance m_byteCount.
            if (m_settings.displayProgram == true && m_settings.targetROM == true)
            {
                WriteString (tw, "; This attribute mode is too large to fit the data and display routine within a single ROM bank,\n");
                WriteString (tw, "; and so the paging mechanism provided by the ZXC2, ZXC3 and ZXC4 ROM cartridges is utilised. The program\n");
                WriteString (tw, "; automatically determines which bank it is being run from, thereby allowing it to appear in any\n");
                WriteString (tw, "; order within a ZX Cartridge Creator compilation.\n");
                WriteString_NewLine (tw);
                WriteString (tw, "; ======================== FIRST BANK ========================\n");
                WriteString_NewLine (tw);
            }

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            {
                // priorLinesPerRow 8 makes each third span 64 source rows, so area 2 starts at row
                // 128. At 4 lines per row one area yields 4 * 8 * 32 = 1024 ($400) bytes.
                int priorLinesPerRow = 8;
                int linesPerRow = 4;
                int startArea = 2;
                int endArea = 2;
                WriteAttributeFileData_Area (tw, m_displayData.GetAttributeFile1Data (), priorLinesPerRow, linesPerRow, startArea, endArea, "AFILE_DATA1_DUAL");
                WriteAttributeFileData_Area (tw, m_displayData.GetAttributeFile2Data (), priorLinesPerRow, linesPerRow, startArea, endArea, "AFILE_DATA2_DUAL");
                // Thirds 0 and 1 at 8 lines per row give 2 * 8 * 8 * 32 = 4096 ($1000) bytes for
                // the first single area.
                linesPerRow = 8; startArea = 0; endArea = 1;
                WriteAttributeFileData_Area (tw, m_displayData.GetAttributeFile1Data (), priorLinesPerRow, linesPerRow, startArea, endArea, "AFILE_DATA1_SINGLE");
            }

            // In the ROM build the first bank ends here: paging code and $FF padding fill it to
            // $4000, so AFILE_DATA2_SINGLE opens the second bank. Otherwise the second single area
            // follows the first with no gap.
            if (m_settings.displayProgram == true && m_settings.targetROM == true)
            {
                WriteString_DisplayProgramBody_Paging (tw);
            }

            {
                int priorLinesPerRow = 8;
                int linesPerRow = 8;
                int startArea = 0;
                int endArea = 1;
                WriteAttributeFileData_Area (tw, m_displayData.GetAttributeFile2Data (), priorLinesPerRow, linesPerRow, startArea, endArea, "AFILE_DATA2_SINGLE");
            }

            if (m_settings.displayProgram == true)
            {
                if (m_settings.targetROM == true)
                {  
                    // Subtracting BANK_OFFSET turns a label counted past the first bank into an
                    // address inside the second bank. $7000 is where its 4096 bytes are copied.
                    WriteString_DisplayProgram2Body (tw, "AFILE_DATA2_SINGLE - BANK_OFFSET", 0x7000, "AFILE_DATA2_SINGLE_END - AFILE_DATA2_SINGLE");
                }
                else
                {
                    // The start is $5800, so WriteString_DisplayProgramBody emits one LDIR from
                    // DFILE_DATA to AFILE_DATA2_SINGLE_END. That covers $1800 + $400 + $400 +
                    // $1000 + $1000 = $4000 bytes written back to back above.
                    WriteString_DisplayProgramBody (tw, 0x5800, "AFILE_DATA1_DUAL", 0x7FFF, "AFILE_DATA2_SINGLE_END");
                }

                WriteString_ToggleFlashDoubleByte2 (tw, 0x5800, "AFILE_DATA1_DUAL_END - AFILE_DATA1_DUAL", 0x5C00, "AFILE_DATA2_DUAL_END - AFILE_DATA2_DUAL", 0x6000, "AFILE_DATA1_SINGLE_END - AFILE_DATA1_SINGLE", 0x7000, "AFILE_DATA2_SINGLE_END - AFILE_DATA2_SINGLE");

                if (m_settings.targetROM == true)
                {
                    // m_byteCount was restarted at 0 for the second bank, so this padding ends
                    // exactly at $3FBD, where WriteString_JumpContinue puts the JP the first bank
                    // reaches after paging. For example, a count of $1234 gives $3FBD - $1234 =
                    // $2D89 padding bytes.
                    ushort numberOfBytes = (ushort)(0x3FBD - m_byteCount);
                    WriteString_Padding_NoNewLine (tw, numberOfBytes, "PADDING3");

                    WriteString_JumpContinue (tw, "DISPLAY_IMAGE_CONT - BANK_OFFSET");
                }
            }
        }
        /// <summary>
        /// Dual-byte layout with 2-line cells: two $C00-byte attribute files, destined for $6000
        /// and $7000.
        /// </summary>
        private void Save_Nx2_D (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            // Without the program the file mirrors the run-time layout: PADDING1 puts AFILE_DATA1
            // $2000 bytes after DFILE_DATA.
            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x800;
                WriteString_Padding (tw, numberOfBytes, "PADDING1");
            }

            int linesPerRow = 4;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA1");

            // $C00 of AFILE_DATA1 plus $400 of padding gives $1000, the gap between $6000 and
            // $7000.
            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x400;
                WriteString_Padding (tw, numberOfBytes, "PADDING2");
            }

            WriteAttributeFileData (tw, m_displayData.GetAttributeFile2Data (), linesPerRow, "AFILE_DATA2");
            
            if (m_settings.displayProgram == true)
            {
                // $C00 is the size of AFILE_DATA1, which is the offset of AFILE_DATA2 when no
                // padding is written.
                ushort startAddrAttributeFile2 = (ushort)(m_startAddrAttributeFileData + 0xC00);
                WriteString_DisplayProgram (tw, 0x6000, 0x6BFF, startAddrAttributeFile2, 0x7000, 0x7BFF);
                WriteString_ToggleFlashDoubleByte (tw, 0x6000, "AFILE_DATA1_END - AFILE_DATA1", 0x7000, "AFILE_DATA2_END - AFILE_DATA2");
            }
        }
        /// <summary>
        /// 2-line cells: $600-byte attribute files for $6000 and $6800. PADDING2 of $200 makes $600
        /// + $200 = $800, the gap between them.
        /// </summary>
        private void Save_Nx4_D (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x800;
                WriteString_Padding (tw, numberOfBytes, "PADDING1");
            }

            int linesPerRow = 2;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA1");

            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x200;
                WriteString_Padding (tw, numberOfBytes, "PADDING2");
            }

            WriteAttributeFileData (tw, m_displayData.GetAttributeFile2Data (), linesPerRow, "AFILE_DATA2");

            if (m_settings.displayProgram == true)
            {
                ushort startAddrAttributeFile2 = (ushort)(m_startAddrAttributeFileData + 0x600);
                WriteString_DisplayProgram (tw, 0x6000, 0x65FF, startAddrAttributeFile2, 0x6800, 0x6DFF);
                WriteString_ToggleFlashDoubleByte (tw, 0x6000, "AFILE_DATA1_END - AFILE_DATA1", 0x6800, "AFILE_DATA2_END - AFILE_DATA2");
            }
        }
        /// <summary>
        /// 8-line cells: $300-byte attribute files for $5800 and $5C00. The first follows the
        /// display file directly, and $100 of padding makes $300 + $100 = $400 the gap to the
        /// second.
        /// </summary>
        private void Save_Nx8_D (TextWriter tw)
        {
            WriteString_Header (tw);

            if (m_settings.displayProgram == true)
            {
                WriteString_DisplayProgramJump (tw);
            }

            WriteDisplayFileData (tw);

            int linesPerRow = 1;
            WriteAttributeFileData (tw, m_displayData.GetAttributeFile1Data (), linesPerRow, "AFILE_DATA1");

            if (m_settings.displayProgram == false)
            {
                ushort numberOfBytes = 0x100;
                WriteString_Padding (tw, numberOfBytes, "PADDING");
            }

            WriteAttributeFileData (tw, m_displayData.GetAttributeFile2Data (), linesPerRow, "AFILE_DATA2");

            if (m_settings.displayProgram == true)
            {
                ushort startAddrAttributeFile2 = (ushort)(m_startAddrAttributeFileData + 0x300);
                WriteString_DisplayProgram (tw, 0x5800, 0x5AFF, startAddrAttributeFile2, 0x5C00, 0x5EFF);
                WriteString_ToggleFlashDoubleByte (tw, 0x5800, "AFILE_DATA1_END - AFILE_DATA1", 0x5C00, "AFILE_DATA2_END - AFILE_DATA2");
            }
        }
        /// <summary>
        /// Builds the mode byte by summing independent bit fields: bit 7 for 4-wide cells, bit 3
        /// for dual-byte encoding, bit 2 for 64 colours and bits 0-1 for height. For example, 4x2
        /// dual with 64 colours gives $80 + $08 + $04 + $02 = $8E.
        /// </summary>
        private byte DetermineDisplayMode ()
        {
            int cellWidthMode = (m_settings.cellWidth == 4) ? 0x80 : 0x00;
            int encodingSizeMode = (m_settings.encodingSize == 2) ? 0x08 : 0x00;
            int numberOfColoursMode = (m_settings.numberOfColours == 64) ? 0x04 : 0x00;
            int cellHeightMode = 0;
            switch (m_settings.cellHeight)
            {
                // The height code is inverted, so 1-line cells give 3 and 8-line cells 0. Any
                // other height leaves 0, the same as 8.
                case 1: cellHeightMode = 0x03; break;
                case 2: cellHeightMode = 0x02; break;
                case 4: cellHeightMode = 0x01; break;
                case 8: cellHeightMode = 0x00; break;
            }
            return (byte)(cellWidthMode + encodingSizeMode + numberOfColoursMode + cellHeightMode);
        }
        /// <summary>
        /// Produces text such as "4x2 DE": width x height, then D for encodingSize 2 or S
        /// otherwise, then E for 64 colours or B otherwise.
        /// </summary>
        private string DetermineDisplayModeDescription ()
        {
            string mode = (m_settings.cellWidth).ToString () + "x" + (m_settings.cellHeight).ToString () + " ";
            mode += (m_settings.encodingSize == 2) ? "D" : "S";
            mode += (m_settings.numberOfColours == 64) ? "E" : "B";
            return mode;
        }
        /// <summary>
        /// Closes the first ROM bank of the split layout. It copies the display file and the first
        /// bank's attribute areas with one LDIR, selects the mode, then emits the bank-finding code
        /// that pages in the next bank.
        /// </summary>
        private void WriteString_DisplayProgramBody_Paging (TextWriter tw)
        {
            WriteString_NewLine (tw);
            WriteString (tw, "DISPLAY_IMAGE:\n");
            // One copy suffices because DFILE_DATA, both dual areas and AFILE_DATA1_SINGLE were
            // written back to back.
            WriteString_CopyMemory (tw, "DFILE_DATA", m_startAddrDisplayFile, "AFILE_DATA1_SINGLE_END - DFILE_DATA");
            WriteString_SelectAttributeMode (tw);
            WriteString_IdentifyBank (tw);

            // Fills the rest of the 16K bank with $FF; for example, a count of $2F00 gives $1100
            // bytes.
            ushort numberOfBytes = (ushort)(0x4000 - m_byteCount);
            WriteString_Padding (tw, numberOfBytes, "PADDING2");
            // Restart the count at the destination, 0 for ROM, so later padding is measured within
            // the second bank.
            m_byteCount = m_startAddrDestination;
            WriteString_NewLine (tw);
            WriteString (tw, "; ======================== SECOND BANK ========================\n");
            WriteString_NewLine (tw);
            // The ORG is only an assembler comment, so labels keep counting upward past the first
            // bank. BANK_OFFSET marks that point and is subtracted wherever a second-bank address
            // is needed.
            WriteString (tw, ";       ORG  $0000\n");
            WriteString_NewLine (tw);
            WriteString (tw, "BANK_OFFSET:\n");
        }
        /// <summary>
        /// Second-bank entry: copies the second single area and sets the border, since the first
        /// bank has already selected the mode.
        /// </summary>
        private void WriteString_DisplayProgram2Body (TextWriter tw, String startAddrAttributeFile2Data, ushort addrAttributeFile2, String dataLength)
        {
            WriteString_NewLine (tw);
            WriteString (tw, "DISPLAY_IMAGE_CONT:\n");
            WriteString_CopyMemory (tw, startAddrAttributeFile2Data, addrAttributeFile2, dataLength);
            WriteString_SetBorder (tw);
        }
        /// <summary>
        /// Copies display and attribute data to their screen addresses, then selects the mode and
        /// sets the border. For $5800 the attributes are taken to follow DFILE_DATA with no gap, so
        /// one LDIR to the end label copies both. Otherwise two copies are made, the attribute
        /// length being end label minus start label.
        /// </summary>
        private void WriteString_DisplayProgramBody (TextWriter tw, ushort startAddrAttributeFile, String startAddrAttributeFileString, ushort endAddrAttributeFile, String endAddrAttributeFileString)
        {
            String attribsFileLength = endAddrAttributeFileString + " - " + startAddrAttributeFileString;
            WriteString_NewLine (tw);
            WriteString (tw, "DISPLAY_IMAGE:\n");

            if (startAddrAttributeFile != 0x5800)
            {
                WriteString_CopyMemory (tw, "DFILE_DATA", m_startAddrDisplayFile, "DFILE_DATA_END - DFILE_DATA");
                WriteString_CopyMemory (tw, startAddrAttributeFileString, startAddrAttributeFile, attribsFileLength);
            }
            else
            {
                String attribsFileLengthWrite = endAddrAttributeFileString + " - DFILE_DATA";
                WriteString_CopyMemory (tw, "DFILE_DATA", m_startAddrDisplayFile, attribsFileLengthWrite);
            }

            WriteString_SelectAttributeMode (tw);
            WriteString_SetBorder (tw);
        }
        /// <summary>
        /// Dual-file version: the first file follows the same $5800 single-copy rule, then
        /// AFILE_DATA2 is copied on its own to startAddrAttributeFile2.
        /// </summary>
        private void WriteString_DisplayProgram (TextWriter tw, ushort startAddrAttributeFile1, ushort endAddrAttributeFile1, ushort startAddrAttributeFile2Data, ushort startAddrAttributeFile2, ushort endAddrAttributeFile2)
        {
            WriteString_NewLine (tw);
            WriteString (tw, "DISPLAY_IMAGE:\n");

            if (startAddrAttributeFile1 != 0x5800)
            {
                WriteString_CopyMemory (tw, "DFILE_DATA", m_startAddrDisplayFile, "DFILE_DATA_END - DFILE_DATA");
                WriteString_CopyMemory (tw, "AFILE_DATA1", startAddrAttributeFile1, "AFILE_DATA1_END - AFILE_DATA1");
            }
            else
            {
                WriteString_CopyMemory (tw, "DFILE_DATA", m_startAddrDisplayFile, "AFILE_DATA1_END - DFILE_DATA");
            }
            WriteString_CopyMemory (tw, "AFILE_DATA2", startAddrAttributeFile2, "AFILE_DATA2_END - AFILE_DATA2");

            WriteString_SelectAttributeMode (tw);
            WriteString_SetBorder (tw);
        }
        /// <summary>
        /// Emits an endless loop. It waits for F on half row $FDFE, XORs bit 7 (the flash bit) of
        /// every attribute byte in the range, waits until all keys are released, and repeats. The
        /// release wait keeps one press from toggling repeatedly.
        /// </summary>
        private void WriteString_ToggleFlash (TextWriter tw, ushort startAddrAttributesFile, String attributesFileLength)
        {
            WriteString (tw, "; Read keyboard half row A to G\n\n");
            WriteString (tw, "READ_KEYBOARD:\n");
            // LD BC,nn is 3 bytes and IN A,(C) is 2; these increments keep m_byteCount equal to
            // the assembled size.
            WriteString_Tab (tw, "LD   BC,$FDFE\n", 3);
            WriteString_Tab (tw, "IN   A,(C)\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Check whether the F key was pressed\n\n");
            // A pressed key reads as 0, so a set bit 3 means F is up and polling repeats.
            WriteString_Tab (tw, "BIT  3,A\n", 2);
            WriteString_Tab (tw, "JR   NZ,READ_KEYBOARD\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Toggle the flash bit in each attribute byte\n\n");
            // The opcode counts 1 byte here and WriteString_Word adds the 2 operand bytes.
            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFileLength + "\n", 3);
            WriteString_NewLine (tw);
            WriteString (tw, "TOGGLE_LOOP:\n");
            WriteString_Tab (tw, "LD   A,(HL)\n", 1);
            WriteString_Tab (tw, "XOR  $80\n", 2);
            WriteString_Tab (tw, "LD   (HL),A\n", 1);
            WriteString_Tab (tw, "INC  HL\n", 1);
            // BC counts down to zero. DEC BC sets no flags, so LD A,B / OR C produces the Z test.
            WriteString_Tab (tw, "DEC  BC\n", 1);
            WriteString_Tab (tw, "LD   A,B\n", 1);
            WriteString_Tab (tw, "OR   C\n", 1);
            WriteString_Tab (tw, "JR   NZ,TOGGLE_LOOP\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Wait until the key has been released\n\n");
            WriteString (tw, "WAIT_NO_KEY:\n");
            // With A = 0 the IN reads all half rows at once. After CPL, any pressed key among the
            // low 5 bits gives a non-zero result.
            WriteString_Tab (tw, "XOR  A\n", 1);
            WriteString_Tab (tw, "IN   A,($FE)\n", 2);
            WriteString_Tab (tw, "CPL\n", 1);
            WriteString_Tab (tw, "AND  $1F\n", 2);
            WriteString_Tab (tw, "JR   NZ,WAIT_NO_KEY\n", 2);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "JR   READ_KEYBOARD\n", 2);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Like WriteString_ToggleFlash, but polls half row $DFFE: P (bit 0) toggles the first
        /// attribute file and I (bit 2) the second.
        /// </summary>
        private void WriteString_ToggleFlashDoubleByte (TextWriter tw, ushort startAddrAttributesFile1, String attributesFile1Length, ushort startAddrAttributesFile2, String attributesFile2Length)
        {
            WriteString (tw, "; Read keyboard half row Y to P\n\n");
            WriteString (tw, "READ_KEYBOARD:\n");
            WriteString_Tab (tw, "LD   BC,$DFFE\n", 3);
            WriteString_Tab (tw, "IN   A,(C)\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Check whether the P key was pressed to toggle the paper attribute bytes\n\n");
            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile1);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFile1Length + "\n", 3);
            WriteString_Tab (tw, "BIT  0,A\n", 2);
            WriteString_Tab (tw, "JR   Z,TOGGLE_LOOP\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Check whether the I key was pressed to toggle the ink attribute bytes\n\n");
            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile2);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFile2Length + "\n", 3);
            WriteString_Tab (tw, "BIT  2,A\n", 2);
            WriteString_Tab (tw, "JR   NZ,READ_KEYBOARD\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Toggle the flash bit in each attribute byte\n\n");
            WriteString (tw, "TOGGLE_LOOP:\n");
            WriteString_Tab (tw, "LD   A,(HL)\n", 1);
            WriteString_Tab (tw, "XOR  $80\n", 2);
            WriteString_Tab (tw, "LD   (HL),A\n", 1);
            WriteString_Tab (tw, "INC  HL\n", 1);
            WriteString_Tab (tw, "DEC  BC\n", 1);
            WriteString_Tab (tw, "LD   A,B\n", 1);
            WriteString_Tab (tw, "OR   C\n", 1);
            WriteString_Tab (tw, "JR   NZ,TOGGLE_LOOP\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Wait until the key has been released\n\n");
            WriteString (tw, "WAIT_NO_KEY:\n");
            WriteString_Tab (tw, "XOR  A\n", 1);
            WriteString_Tab (tw, "IN   A,($FE)\n", 2);
            WriteString_Tab (tw, "CPL\n", 1);
            WriteString_Tab (tw, "AND  $1F\n", 2);
            WriteString_Tab (tw, "JR   NZ,WAIT_NO_KEY\n", 2);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "JR   READ_KEYBOARD\n", 2);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Four-area version for the split 1-line dual layout, where each key toggles a dual and a
        /// single area. The dual range is loaded and moved to the shadow registers with EXX, the
        /// single range goes into the main set, and TOGGLE_FLASH calls TOGGLE_LOOP once for each
        /// set.
        /// </summary>
        private void WriteString_ToggleFlashDoubleByte2 (TextWriter tw, ushort startAddrAttributesFile1Dual, String attributesFile1DualLength, ushort startAddrAttributesFile2Dual, String attributesFile2DualLength, ushort startAddrAttributesFile1Single, String attributesFile1SingleLength, ushort startAddrAttributesFile2Single, String attributesFile2SingleLength)
        {
            // The CALLs need a stack; with SP at 0 the first return address goes to $FFFE-$FFFF.
            WriteString_Tab (tw, "LD   SP,$0000\n", 3);
            WriteString_NewLine (tw);
            WriteString (tw, "; Read keyboard half row Y to P\n\n");
            WriteString (tw, "READ_KEYBOARD:\n");
            WriteString_Tab (tw, "LD   BC,$DFFE\n", 3);
            WriteString_Tab (tw, "IN   A,(C)\n", 2);
            WriteString_NewLine (tw);

            WriteString (tw, "; Check whether the P key was pressed to toggle the paper attribute bytes\n\n");
            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile1Dual);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFile1DualLength + "\n", 3);
            WriteString_Tab (tw, "EXX\n", 1);

            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile1Single);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFile1SingleLength + "\n", 3);
            WriteString_Tab (tw, "BIT  0,A\n", 2);
            WriteString_Tab (tw, "JR   Z,TOGGLE_FLASH\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Check whether the I key was pressed to toggle the ink attribute bytes\n\n");

            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile2Dual);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFile2DualLength + "\n", 3);
            WriteString_Tab (tw, "EXX\n", 1);

            WriteString_Tab (tw, "LD   HL,", 1);
            WriteString_Word (tw, startAddrAttributesFile2Single);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC," + attributesFile2SingleLength + "\n", 3);
            WriteString_Tab (tw, "BIT  2,A\n", 2);
            WriteString_Tab (tw, "JR   NZ,READ_KEYBOARD\n", 2);
            WriteString_NewLine (tw);

            WriteString (tw, "; Toggle the flash bit in each attribute byte\n\n");
            WriteString (tw, "TOGGLE_FLASH:\n");
            // In ROM builds this code sits in the second bank, so the call target has BANK_OFFSET
            // subtracted. That text does not change the 3-byte size, so it is written without
            // counting.
            WriteString_Tab (tw, "CALL TOGGLE_LOOP", 3);
            if (m_settings.targetROM == true)
            {
                WriteString (tw, " - BANK_OFFSET");
            }
            WriteString_NewLine (tw);
            // EXX brings back the dual range stored before the key test, so the second call
            // toggles the other area.
            WriteString_Tab (tw, "EXX\n", 1);
            WriteString_Tab (tw, "CALL TOGGLE_LOOP", 3);
            if (m_settings.targetROM == true)
            {
                WriteString (tw, " - BANK_OFFSET");
            }
            WriteString_NewLine (tw);
            WriteString_NewLine (tw);

            WriteString (tw, "; Wait until the key has been released\n\n");
            WriteString (tw, "WAIT_NO_KEY:\n");
            WriteString_Tab (tw, "XOR  A\n", 1);
            WriteString_Tab (tw, "IN   A,($FE)\n", 2);
            WriteString_Tab (tw, "CPL\n", 1);
            WriteString_Tab (tw, "AND  $1F\n", 2);
            WriteString_Tab (tw, "JR   NZ,WAIT_NO_KEY\n", 2);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "JR   READ_KEYBOARD\n", 2);
            WriteString_NewLine (tw);

            WriteString (tw, "; Toggle the flash bits of an attrribute area\n\n");
            WriteString (tw, "TOGGLE_LOOP:\n");
            WriteString_Tab (tw, "LD   A,(HL)\n", 1);
            WriteString_Tab (tw, "XOR  $80\n", 2);
            WriteString_Tab (tw, "LD   (HL),A\n", 1);
            WriteString_Tab (tw, "INC  HL\n", 1);
            WriteString_Tab (tw, "DEC  BC\n", 1);
            WriteString_Tab (tw, "LD   A,B\n", 1);
            WriteString_Tab (tw, "OR   C\n", 1);
            WriteString_Tab (tw, "JR   NZ,TOGGLE_LOOP\n", 2);
            WriteString_NewLine (tw);
            // Here TOGGLE_LOOP is a subroutine returning to TOGGLE_FLASH, unlike the single-range
            // versions where it falls through.
            WriteString_Tab (tw, "RET\n", 1);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Starts the program: sets the origin, resets m_byteCount to it, and emits DI plus a jump
        /// over the data to DISPLAY_IMAGE, 4 bytes in all.
        /// </summary>
        private void WriteString_DisplayProgramJump (TextWriter tw)
        {
            m_byteCount = m_startAddrDestination;

            WriteString_Tab (tw, "ORG  ");
            // ORG emits no bytes, so the non-counting word writer is used.
            WriteString_Word_NoInc (tw, m_startAddrDestination);
            WriteString_NewLine (tw);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "DI\n", 1);
            WriteString_Tab (tw, "JP   DISPLAY_IMAGE\n", 3);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Emits an LDIR block copying length bytes from sourceAddress to destinationAddress. The
        /// source and length are assembler label expressions, hence strings.
        /// </summary>
        private void WriteString_CopyMemory (TextWriter tw, String sourceAddress, ushort destinationAddress, String length)
        {
            WriteString_Tab (tw, "LD   DE,", 1);
            WriteString_Word (tw, destinationAddress);
            WriteString_NewLine (tw);
            // The label goes through WriteString, which does not count, so the full 3-byte size is
            // added here. LD DE above counts 1 plus 2 in WriteString_Word.
            WriteString_Tab (tw, "LD   HL,", 3);
            WriteString (tw, sourceAddress);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC,", 3);
            WriteString (tw, length);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LDIR\n", 2);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Emits OUT (C),A with BC = $7FDF and A = DetermineDisplayMode's byte, preceded by a
        /// comment naming the mode.
        /// </summary>
        private void WriteString_SelectAttributeMode (TextWriter tw)
        {
            byte mode = DetermineDisplayMode ();
            string modeDescription = DetermineDisplayModeDescription ();
            WriteString (tw, "; Select SPECTRA attribute mode ");
            WriteString (tw, modeDescription);
            WriteString_NewLine (tw);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   BC,", 1);
            WriteString_Word (tw, 0x7FDF);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   A,", 1);
            WriteString_Byte (tw, mode);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "OUT  (C),A\n", 2);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Writes 0 to port $FE, which the emitted comment calls black.
        /// </summary>
        private void WriteString_SetBorder (TextWriter tw)
        {
            WriteString (tw, "; Set the border black\n");
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "XOR  A\n", 1);
            WriteString_Tab (tw, "OUT  ($FE),A\n", 2);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Emits the label L3FBD and a JP to labelText. Save_Nx1_D pads so this JP sits at $3FBD in
        /// the second bank.
        /// </summary>
        private void WriteString_JumpContinue (TextWriter tw, String labelText)
        {
            WriteString_NewLine (tw);
            WriteString (tw, "; Entry point into the second bank\n");
            WriteString_NewLine (tw);
            WriteString (tw, "L3FBD:\n");
            WriteString_Tab (tw, "JP   ", 3);
            WriteString (tw, labelText);
            WriteString_NewLine (tw);
        }
        /// <summary>
        /// Emits code that finds the current ROM bank and pages in the next one. DETERMINE_BANK is
        /// copied to RAM at $8000 so it keeps running while banks change, and the current bank's
        /// XOR checksum is kept in B. Reads from $3FC6 downward page banks in turn, per the emitted
        /// comments, until a checksum matches B or L reaches $C0. The address above the match is
        /// then read, and control jumps to $3FBD.
        /// </summary>
        private void WriteString_IdentifyBank (TextWriter tw)
        {
            WriteString (tw, "; Copy to RAM a routine that will determine the bank currently paged in\n");
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   DE,$8000\n", 3);
            WriteString_Tab (tw, "LD   HL,DETERMINE_BANK\n", 3);
            WriteString_Tab (tw, "LD   BC,DETERMINE_BANK_END - DETERMINE_BANK\n", 3);
            WriteString_Tab (tw, "LDIR\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; Compute a checksum for the bank currently paged in\n");
            WriteString_NewLine (tw);
            // CALL needs a stack; SP 0 puts it at the top of memory.
            WriteString_Tab (tw, "LD   SP,$0000\n", 3);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "CALL CALC_CHECKSUM\n", 3);
            WriteString_Tab (tw, "LD   B,A\n", 1);
            WriteString_NewLine (tw);
            WriteString (tw, "; Run the identification routine that was previously copied into RAM\n");
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   HL,$3FC6\n", 3);
            WriteString_Tab (tw, "JP   $8000\n", 3);
            WriteString_NewLine (tw);
            WriteString (tw, "DETERMINE_BANK:\n");
            WriteString_NewLine (tw);
            WriteString (tw, "; Page in the next bank to test\n");
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   E,(HL)\n", 1);
            WriteString_NewLine (tw);
            WriteString (tw, "; Compute the checksum for the paged in bank\n");
            WriteString_NewLine (tw);
            // CALC_CHECKSUM is called at its copied RAM address, $8000 plus its offset inside the
            // copied block.
            WriteString_Tab (tw, "CALL $8000 + (CALC_CHECKSUM - DETERMINE_BANK)\n", 3);
            WriteString_Tab (tw, "CP   B\n", 1);
            WriteString_Tab (tw, "JR   Z,BANK_LOCATED\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; The bank was not the one originally paged in so loop back to test another\n");
            WriteString_NewLine (tw);
            // Trace: L runs $C6, $C5 and so on, and reaching $C0 ends the search, so at most the
            // six addresses $3FC6 to $3FC1 are tried.
            WriteString_Tab (tw, "DEC  L\n", 1);
            WriteString_Tab (tw, "LD   A,$C0\n", 2);
            WriteString_Tab (tw, "CP   L\n", 1);
            WriteString_Tab (tw, "JR   NZ,DETERMINE_BANK\n", 2);
            WriteString_NewLine (tw);
            WriteString (tw, "; The bank that was originally paged in has been determined, so advance to the one that follows it\n");
            WriteString_NewLine (tw);
            WriteString (tw, "BANK_LOCATED:\n");
            // INC L moves from the matching address to the one above it, whose read pages the
            // following bank.
            WriteString_Tab (tw, "INC  L\n", 1);
            WriteString_NewLine (tw);
            WriteString (tw, "; Page in the following bank, which will contain the rest of the screen image data\n");
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "LD   A,(HL)\n", 1);
            WriteString_NewLine (tw);
            WriteString (tw, "; Continue the display program from within the second bank\n");
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "JP   $3FBD\n", 3);
            WriteString_NewLine (tw);
            WriteString (tw, "; This subroutine computes an XOR checksum of all accessible bytes within the current bank\n");
            WriteString_NewLine (tw);
            WriteString (tw, "CALC_CHECKSUM:\n");
            WriteString_Tab (tw, "XOR  A\n", 1);
            // IX starts at $3FBF and steps down by 1 by adding $FFFF. ADD IX,DE sets carry for
            // every IX except 0, so bytes $3FBF down to $0000 are XORed.
            WriteString_Tab (tw, "LD   IX,$3FBF\n", 4);
            WriteString_Tab (tw, "LD   DE,$FFFF\n", 3);
            WriteString_NewLine (tw);
            WriteString (tw, "CC_LOOP:\n");
            WriteString_Tab (tw, "XOR  (IX+$00)\n", 3);
            WriteString_Tab (tw, "ADD  IX,DE\n", 2);
            WriteString_Tab (tw, "JR   C,CC_LOOP\n", 2);
            WriteString_NewLine (tw);
            WriteString_Tab (tw, "RET\n", 1);
            WriteString_NewLine (tw);
            WriteString (tw, "DETERMINE_BANK_END:\n");
        }

        // Writes out the assembler string to the text file
        private void WriteString (TextWriter tw, String text)
        {
            // Every emitter writes through here or WriteString_Tab, so the lowerCase setting
            // applies to the whole listing, labels included.
            if (m_settings.lowerCase == true)
            {
                text = text.ToLower ();
            }
            tw.Write (text);
        }
        private void WriteString_Tab (TextWriter tw, String text)
        {
            if (m_settings.lowerCase == true)
            {
               text = text.ToLower ();
            }
            // Indent is a tab or 8 spaces, per tabIndent.
            if (m_settings.tabIndent == true)
            {
                tw.Write ('\t');
            }
            else
            {
                tw.Write ("        ");
            }
            tw.Write (text);
        }
        /// <summary>
        /// increment is the byte size of the instruction text written. Adding it keeps padding
        /// computed from m_byteCount landing on exact addresses.
        /// </summary>
        private void WriteString_Tab (TextWriter tw, String text, ushort increment)
        {
            WriteString_Tab (tw, text);
            m_byteCount += increment;
        }
        /// <summary>
        /// Writes $hh, hex case following lowerCase, and counts one emitted byte, for DEFB values
        /// and 8-bit operands alike.
        /// </summary>
        private void WriteString_Byte (TextWriter tw, byte value)
        {
            if (m_settings.lowerCase == true)
            {
                tw.Write (String.Format ("${0:x2}", value));
            }
            else
            {
                tw.Write (String.Format ("${0:X2}", value));
            }
            m_byteCount++;
        }
        private void WriteString_Word_NoInc (TextWriter tw, ushort word)
        {
            if (m_settings.lowerCase == true)
            {
                tw.Write (String.Format ("${0:x4}", word));
            }
            else
            {
                tw.Write (String.Format ("${0:X4}", word));
            }
        }
        /// <summary>
        /// Writes $hhhh and counts 2 bytes, for 16-bit operands.
        /// </summary>
        private void WriteString_Word (TextWriter tw, ushort word)
        {
            WriteString_Word_NoInc (tw, word);
            m_byteCount += 2;
        }
        private void WriteString_NewLine (TextWriter tw)
        {
            tw.Write ("\n");
        }
        private void WriteDisplayFileData (TextWriter tw)
        {
            WriteString (tw, "DFILE_DATA:");
            WriteString_NewLine (tw);

            byte[,] dispFileData = m_displayData.GetDisplayFileData ();

            int bytePos = 0;
            for (int charRow = 0; charRow < 3; charRow++)
            {
                for (int lineIndex = 0; lineIndex < 8; lineIndex++)
                {
                    for (int charCol = 0; charCol < 8; charCol++)
                    {
                        int charRowIndex = charRow * 8 * 8 + charCol * 8 + lineIndex;
                        for (int col = 0; col < 32; col++)
                        {
                            WriteString_FormattedByte (tw, dispFileData [charRowIndex, col], bytesPerLine, ref bytePos);
                        }
                    }
                }
            }
            WriteString_FormattedByte_End (tw, bytesPerLine, bytePos);

            WriteString (tw, "DFILE_DATA_END:");
            WriteString_NewLine (tw);
        }
        private void WriteString_Padding_NoNewLine (TextWriter tw, ushort numberOfBytes, String labelText)
        {
            // Writes numberOfBytes $FF values between labelText: and labelText_END:. With zero
            // bytes, only the two labels appear.
            int bytePos = 0;
            WriteString (tw, labelText);
            WriteString (tw, ":");
            WriteString_NewLine (tw);

            for (ushort index = 0; index < numberOfBytes; index++)
            {
                WriteString_FormattedByte (tw, 0xFF, bytesPerLine, ref bytePos);
            }
            WriteString_FormattedByte_End (tw, bytesPerLine, bytePos);

            WriteString (tw, labelText);
            WriteString (tw, "_END:");
            WriteString_NewLine (tw);
       }
        private void WriteString_Padding (TextWriter tw, ushort numberOfBytes, String labelText)
        {
            // Same as WriteString_Padding_NoNewLine, with a blank line before the label.
            WriteString_NewLine (tw);
            WriteString_Padding_NoNewLine (tw, numberOfBytes, labelText);
        }
        private void WriteAttributeFileData (TextWriter tw, byte[,] attributeFileData, int linesPerRow, String labelText)
        {
            // Equal prior and current lines per row keep each third's source rows contiguous over
            // all three thirds.
            int priorLinesPerRow = linesPerRow;
            int startArea = 0;
            int endArea = 2;
            WriteAttributeFileData_Area (tw, attributeFileData, priorLinesPerRow, linesPerRow, startArea, endArea, labelText);
        }
        /// <summary>
        /// Writes thirds startArea to endArea inclusive, each spanning 8 * priorLinesPerRow source
        /// rows. Within a third, lineNum is the outer loop, and row lineIndex * linesPerRow +
        /// lineNum is taken. With linesPerRow 4 this gives rows 0, 4, ..., 28, then 1, 5, ...,
        /// while linesPerRow 1 gives plain order.
        /// </summary>
        private void WriteAttributeFileData_Area (TextWriter tw, byte[,] attributeFileData, int priorLinesPerRow, int linesPerRow, int startArea, int endArea, String labelText)
        {
            int bytePos = 0;
            WriteString_NewLine (tw);
            WriteString (tw, labelText);
            WriteString (tw, ":");
            WriteString_NewLine (tw);

            for (int charRow = startArea; charRow <= endArea; charRow++)
            {
                for (int lineNum = 0; lineNum < linesPerRow; lineNum++)
                {
                    for (int lineIndex = 0; lineIndex < 8; lineIndex++)
                    {
                        int charRowIndex = charRow * 8 * priorLinesPerRow + lineIndex * linesPerRow + lineNum;
                        for (int col = 0; col < 32; col++)
                        {
                            WriteString_FormattedByte (tw, attributeFileData [charRowIndex, col], bytesPerLine, ref bytePos);
                        }
                    }
                }
            }
            WriteString_FormattedByte_End (tw, bytesPerLine, bytePos);

            WriteString (tw, labelText);
            WriteString (tw, "_END:");
            WriteString_NewLine (tw);
        }
        private void WriteString_FormattedByte (TextWriter tw, byte value, int bytesPerLine, ref int bytePos)
        {
            // Starts a DEFB line when bytePos is 0, otherwise appends a comma. The caller's
            // bytePos carries across calls and returns to 0 after the newline at bytesPerLine.
            if (bytePos == 0)
            {
                WriteString_Tab (tw, "DEFB ");
            }
            else
            {
                WriteString (tw, ", ");
            }
            WriteString_Byte (tw, value);
            bytePos++;

            if (bytePos == bytesPerLine)
            {
                WriteString_NewLine (tw);
                bytePos = 0;
            }
        }
        private void WriteString_FormattedByte_End (TextWriter tw, int bytesPerLine, int bytePos)
        {
            // Ends a partly filled line only. A full line already has its newline, and 0 means no
            // line is open.
            if (bytePos > 0 && bytePos < bytesPerLine)
            {
                WriteString_NewLine (tw);
            }
        }

        // Writes the header block comment
        private void WriteString_Header (TextWriter tw)
        {
            // For example, cellWidth 8, cellHeight 8, single-byte, not 64 colours gives "; SPECTRA
            // Display Mode: 8x8 SB".
            String displayModeDescription = DetermineDisplayModeDescription ();
            WriteString (tw, "; SPECTRA Display Mode: ");
            WriteString (tw, displayModeDescription);
            WriteString_NewLine (tw);
            WriteString_NewLine (tw);
        }
    }
}
