/*
 * Builds an in-memory byte image of a converted screen and saves it to a file. The image holds
 * display data, one or two blocks of attribute data laid out by cell height and encoding size, and
 * optionally Z80 machine code that copies the data into place and then loops toggling attributes.
 * WriteData in the concrete subclass calls WriteBinaryData, which resets m_bytes and hands off to
 * one Save_ method. Each Save_ method writes a start jump, then the data blocks, then the program
 * body, so every jump target comes from the sizes of the blocks written before it. All bytes go
 * through WriteBinary_Byte, which appends to m_bytes and advances m_byteCount, so later emitted
 * addresses are read from m_byteCount.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ImageConverter
{
    /// <summary>
    /// Base for outputs that hold their content as a flat byte list. Subclasses decide where the
    /// bytes go by overriding WriteData.
    /// </summary>
    public abstract class OutputBinaryData : OutputFile
    {
        /// <summary>
        /// Holds the whole output image in write order. WriteBinaryData replaces it with a new
        /// list, so building the image twice does not add to an earlier result.
        /// </summary>
        protected List<byte> m_bytes = new List<byte>();

        public abstract override void WriteData();

        public OutputBinaryData(string filePath, ConversionSettings settings, DisplayData displayData) : base (filePath, settings, displayData)
        {
            // Sets the load address of the first byte: 0 for a ROM target, otherwise 32768.
            m_startAddrDestination = (m_settings.targetROM ? (ushort)0 : (ushort)32768);
            // The 4 bytes skipped are the DI and JP nn (1 + 1 + 2 bytes) that
            // WriteBinary_DisplayProgramJump puts in front of the display data. Example: a RAM
            // target with a display program gives 32768 + 4 = 32772.
            m_startAddrDisplayFileData = (m_settings.displayProgram ? (ushort)(m_startAddrDestination + 4) : m_startAddrDestination);
            // Attribute data is taken to follow the display data directly. The addresses match the
            // written bytes only when m_displayFileLength equals the 6144 bytes
            // WriteDisplayFileData emits, and only when no padding sits between the blocks, which
            // holds whenever a display program is written. Example: 32772 + 6144 = 38916.
            m_startAddrAttributeFileData = (ushort)(m_startAddrDisplayFileData + m_displayFileLength);
        }

        ~OutputBinaryData()
        {
            m_bytes.Clear();
        }

        /// <summary>
        /// Rebuilds m_bytes from scratch. It does not reset m_byteCount; only
        /// WriteBinary_DisplayProgramJump and the ROM paging body do that.
        /// </summary>
        public void WriteBinaryData ()
        {
                m_bytes = new List<byte>();

                // An encodingSize of 1 takes the single-attribute-file layouts. Any other value
                // takes the two-file layouts.
                if (m_settings.encodingSize == 1)
                {
                    // Any cellHeight other than 1, 2 or 4 is handled as 8.
                    switch (m_settings.cellHeight)
                    {
                        case 1:
                            Save_Nx1_S();
                            break;
                        case 2:
                            Save_Nx2_S();
                            break;
                        case 4:
                            Save_Nx4_S();
                            break;
                        case 8:
                        default:
                            Save_Nx8_S();
                            break;
                    }
                }
                else
                {
                    switch (m_settings.cellHeight)
                    {
                        case 1:
                            Save_Nx1_D();
                            break;
                        case 2:
                            Save_Nx2_D();
                            break;
                        case 4:
                            Save_Nx4_D();
                            break;
                        case 8:
                        default:
                            Save_Nx8_D();
                            break;
                    }
                }
            }

        /// <summary>
        /// One attribute file at 8 lines per row. With a program, the image is the jump, display
        /// data, attribute data, then code.
        /// </summary>
        private void Save_Nx1_S()
        {
            ushort addrDisplayProgram;

            if (m_settings.displayProgram)
            {
                // The program starts after the display data and 6144 bytes of attributes: 3 areas
                // × 8 lines × 8 × 32 bytes, as written by WriteAttributeFileData with linesPerRow
                // 8.
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 6144);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save padding between files.
            if (!m_settings.displayProgram)
            {
                // The padding is written only when there is no program. With a program, the jump
                // target and m_startAddrAttributeFileData both assume that attributes follow the
                // display data directly.
                ushort bytesBetweenFiles = 2048;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file data.
            int linesPerRow = 8;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                // The destination span 24576 to 30719 is 6144 bytes, the same size as the
                // attribute block just written.
                WriteBinary_DisplayProgramBody(24576, 30719);
                WriteBinary_ToggleFlash(24576, 6144);
            }
        }

        /// <summary>
        /// Same layout as Save_Nx1_S, but with 4 lines per row the attribute block is 3 × 4 × 8 ×
        /// 32 = 3072 bytes.
        /// </summary>
        private void Save_Nx2_S()
        {
            ushort addrDisplayProgram;

            if (m_settings.displayProgram)
            {
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 3072);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save padding between files.
            if (!m_settings.displayProgram)
            {
                ushort bytesBetweenFiles = 2048;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file data.
            int linesPerRow = 4;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                // 27647 - 24576 + 1 = 3072, which matches the attribute block size.
                WriteBinary_DisplayProgramBody(24576, 27647);
                WriteBinary_ToggleFlash(24576, 3072);
            }
        }

        /// <summary>
        /// With 2 lines per row the attribute block is 1536 bytes, which is both the jump offset
        /// and the copy length below.
        /// </summary>
        private void Save_Nx4_S()
        {
            ushort addrDisplayProgram;

            if (m_settings.displayProgram)
            {
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 1536);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save padding between files.
            if (!m_settings.displayProgram)
            {
                ushort bytesBetweenFiles = 2048;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file data.
            int linesPerRow = 2;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                WriteBinary_DisplayProgramBody(24576, 26111);
                WriteBinary_ToggleFlash(24576, 1536);
            }
        }

        /// <summary>
        /// With 1 line per row the attribute block is 768 bytes. Unlike the other single layouts,
        /// this one never writes padding between the display and attribute data.
        /// </summary>
        private void Save_Nx8_S()
        {
            ushort addrDisplayProgram;

            if (m_settings.displayProgram)
            {
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 768);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save attribute file data.
            int linesPerRow = 1;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                // The destination 22528 equals 0x5800, so WriteBinary_DisplayProgramBody copies
                // display and attribute data as one combined block. That works only because no
                // padding separates them here.
                WriteBinary_DisplayProgramBody(22528, 23295);
                WriteBinary_ToggleFlash(22528, 768);
            }
        }

        /// <summary>
        /// Writes the display data, then 1024 bytes of area 2 of attribute file 1, then 1024 bytes
        /// of area 2 of file 2, then 4096 bytes of areas 0 and 1 of file 1. After that comes, for a
        /// ROM target, the paging body, which pads to 16384 and resets m_byteCount to 0. The last
        /// block is 4096 bytes of areas 0 and 1 of file 2.
        /// </summary>
        private void Save_Nx1_D()
        {
            ushort addrDisplayProgram;

            // Save display program header.
            if (m_settings.displayProgram)
            {
                if (m_settings.targetROM)
                {
                    // For a ROM target the jump lands right after display + 1024 + 1024 + 4096
                    // bytes, which is where the paging body is written. Example: 4 + 6144 + 6144 =
                    // 12292.
                    addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 6144);
                }
                else
                {
                    // For a RAM target all 10240 attribute bytes (6144 + 4096) come before the
                    // code, so the jump skips all of them.
                    addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 6144 + 4096);
                }
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save attribute files 1 and 2.
            int priorLinesPerRow = 8;
            int linesPerRow = 4;
            int startArea = 2;
            int endArea = 2;
            // Passing priorLinesPerRow 8 keeps the area offset at 64 lines per area while only 4
            // lines per column step are read. Area 2 therefore reads indices 128 + column × 4 + n
            // for n below 4, which is 4 × 8 × 32 = 1024 bytes.
            WriteAttributeFileData_Area(m_displayData.GetAttributeFile1Data(), priorLinesPerRow, linesPerRow, startArea, endArea);
            WriteAttributeFileData_Area(m_displayData.GetAttributeFile2Data(), priorLinesPerRow, linesPerRow, startArea, endArea);

            // Save attribute file data for page 1.
            linesPerRow = 8;
            startArea = 0;
            endArea = 1;
            // Areas 0 and 1 at the full 8 lines per row give 2 × 8 × 8 × 32 = 4096 bytes.
            WriteAttributeFileData_Area(m_displayData.GetAttributeFile1Data(), priorLinesPerRow, linesPerRow, startArea, endArea);

            // Create display program.
            if (m_settings.displayProgram && m_settings.targetROM)
            {
                // The copy length here is display length + 6144, which covers exactly the display
                // data plus the 1024 + 1024 + 4096 attribute bytes written just before.
                WriteBinary_DisplayProgramBody_Paging(22528, 28671);
            }

            // Save attribute file 2 .
            ushort byteCountBefore = m_byteCount;
            // For a ROM target m_byteCount was reset to 0 by the paging body. This block is then
            // counted from offset 0, so byteCountBefore is 0 and byteCountAfter is 4096.
            WriteAttributeFileData_Area(m_displayData.GetAttributeFile2Data(), priorLinesPerRow, linesPerRow, startArea, endArea);

            // Create display program.
            if (m_settings.displayProgram)
            {
                // byteCountAfter is the address right after the second-area attribute data, and
                // the second program body is written there.
                ushort byteCountAfter = m_byteCount;

                if (m_settings.targetROM)
                {                 
                    // The bytes written here copy the 4096 attribute bytes that start at
                    // byteCountBefore to 28672.
                    WriteBinary_DisplayProgram2Body(byteCountAfter, byteCountBefore, 28672, 4096);
                }
                else
                {
                    WriteBinary_DisplayProgramBody(22528, 32767);
                }

                // Passes two blocks of 1024 bytes plus two blocks of 4096 bytes, matching the area
                // sizes written above.
                WriteBinary_ToggleFlashDoubleByte2(22528, 1024, 23552, 1024, 24576, 4096, 28672, 4096);

                if (m_settings.targetROM)
                {
                    // The padding fills up to offset 16317, so the 3-byte JP below occupies 16317
                    // to 16319. 16317 is the 0x3FBD that WriteString_IdentifyBank jumps to. The
                    // bytes already written must fit below 16317.
                    ushort paddingBytes = (ushort)(16317 - m_byteCount);
                    WriteBinary_Padding(paddingBytes);
                    // The jump returns to the second program body that starts at byteCountAfter.
                    WriteBinary_Jump(byteCountAfter);
                }
            }
        }

        /// <summary>
        /// Two attribute files of 3072 bytes each. The program sits after both, which is why the
        /// jump adds 3072 twice.
        /// </summary>
        private void Save_Nx2_D()
        {
            ushort addrDisplayProgram;

            // Save display program header.
            if (m_settings.displayProgram)
            {
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 3072 + 3072);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save padding between files.
            if (!m_settings.displayProgram)
            {
                ushort bytesBetweenFiles = 2048;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file data.
            int linesPerRow = 4;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Save padding between attribute files.
            if (!m_settings.displayProgram)
            {
                // The 1024 padding bytes between attribute files, like the 2048 before them, are
                // written only without a program, so the data offsets used below hold.
                ushort bytesBetweenFiles = 1024;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file 2 data.
            WriteAttributeFileData(m_displayData.GetAttributeFile2Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                // File 2 data starts right after file 1's 3072 bytes, since no padding exists when
                // a program is written.
                ushort addrAttributeFile2 = (ushort)(m_startAddrAttributeFileData + 3072);
                // File 1 goes to 24576–27647 and file 2 to 28672–31743, each 3072 bytes.
                WriteBinary_DisplayProgram(24576, 27647, addrAttributeFile2, 28672, 31743);
                WriteBinary_ToggleFlashDoubleByte(24576, 3072, 28672, 3072);
            }
        }

        /// <summary>
        /// Same shape as Save_Nx2_D, with 1536-byte attribute files and 512 padding bytes between
        /// them when there is no program.
        /// </summary>
        private void Save_Nx4_D()
        {
            ushort addrDisplayProgram;

            // Save display program header.
            if (m_settings.displayProgram)
            {
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 1536 + 1536);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save padding between files.
            if (!m_settings.displayProgram)
            {
                ushort bytesBetweenFiles = 2048;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file data.
            int linesPerRow = 2;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Save padding between attribute files.
            if (!m_settings.displayProgram)
            {
                ushort bytesBetweenFiles = 512;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file 2 data.
            WriteAttributeFileData(m_displayData.GetAttributeFile2Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                ushort addrAttributeFile2 = (ushort)(m_startAddrAttributeFileData + 1536);
                // 26111 - 24576 + 1 and 28159 - 26624 + 1 both equal 1536.
                WriteBinary_DisplayProgram(24576, 26111, addrAttributeFile2, 26624, 28159);
                WriteBinary_ToggleFlashDoubleByte(24576, 1536, 26624, 1536);
            }
        }

        /// <summary>
        /// Same shape as Save_Nx2_D, with 768-byte attribute files and 256 padding bytes between
        /// them when there is no program.
        /// </summary>
        private void Save_Nx8_D()
        {
            ushort addrDisplayProgram;

            // Save display program header.
            if (m_settings.displayProgram)
            {
                addrDisplayProgram = (ushort)(m_startAddrDisplayFileData + m_displayFileLength + 768 + 768);
                WriteBinary_DisplayProgramJump(addrDisplayProgram);
            }

            // Save display file data.
            WriteDisplayFileData();

            // Save attribute file data.
            int linesPerRow = 1;
            WriteAttributeFileData(m_displayData.GetAttributeFile1Data(), linesPerRow);

            // Save padding between attribute files.
            if (!m_settings.displayProgram)
            {
                ushort bytesBetweenFiles = 256;
                WriteBinary_Padding(bytesBetweenFiles);
            }

            // Save attribute file 2 data.
            WriteAttributeFileData(m_displayData.GetAttributeFile2Data(), linesPerRow);

            // Create display program.
            if (m_settings.displayProgram)
            {
                ushort addrAttributeFile2 = (ushort)(m_startAddrAttributeFileData + 768);
                // File 1's destination is 22528 (0x5800), so WriteBinary_DisplayProgram copies
                // display and file 1 data as one block and file 2 separately.
                WriteBinary_DisplayProgram(22528, 23295, addrAttributeFile2, 23552, 24319);
                WriteBinary_ToggleFlashDoubleByte(22528, 768, 23552, 768);
            }
        }

        /// <summary>
        /// Builds the mode byte from separate bit fields that never overlap, so the sum acts as a
        /// bitwise OR: 128 for cellWidth 4, 8 for encodingSize 2, 4 for 64 colours, and 0 to 3 for
        /// cell heights 8, 4, 2, 1.
        /// </summary>
        byte DetermineDisplayMode()
        {
            int byteCellWidth = ((m_settings.cellWidth == 4) ? 128 : 0);
            int byteEncoding = ((m_settings.encodingSize == 2) ? 8 : 0);
            int byteNumColours = ((m_settings.numberOfColours == 64) ? 4 : 0);
            int byteCellHeight;

            switch (m_settings.cellHeight)
            {
                case 1:
                    byteCellHeight = 3;
                    break;
                case 2:
                    byteCellHeight = 2;
                    break;
                case 4:
                    byteCellHeight = 1;
                    break;
                case 8:
                default:
                    byteCellHeight = 0;
                    break;
            }

            // Example: cellWidth 4, encodingSize 2, 64 colours and cellHeight 2 give 128 + 8 + 4 +
            // 2 = 142. Any unlisted cellHeight adds 0.
            return (byte)(byteCellWidth + byteEncoding + byteNumColours + byteCellHeight);
        }

        /// <summary>
        /// Used only for the ROM target of Save_Nx1_D. It ends the first 16384-byte block and
        /// restarts addressing from m_startAddrDestination for the bytes that follow.
        /// </summary>
        private void WriteBinary_DisplayProgramBody_Paging(ushort startAddrAttributeFile, ushort endAddrAttributeFile)
        {
            ushort attributeFile2Length = (ushort)(endAddrAttributeFile - startAddrAttributeFile + 1);
            // The attribute span here is 28671 - 22528 + 1 = 6144, which is the total of the three
            // attribute blocks written before this call.
            ushort copyLength = (ushort)(m_displayFileLength + attributeFile2Length);

            WriteBinary_CopyMemory(this.m_startAddrDisplayFileData, m_startAddrDisplayFile, copyLength);

            WriteBinary_SelectAttributeMode();

            WriteString_IdentifyBank();

            // Fills the rest of the block with 0xFF so the next byte sits at offset 16384. This
            // requires that fewer than 16384 bytes have been written so far.
            ushort padding = (ushort)(16384 - m_byteCount);
            WriteBinary_Padding(padding);

            // Later bytes are addressed from the start again, which lets Save_Nx1_D read
            // byteCountBefore as 0.
            m_byteCount = m_startAddrDestination;
        }

        /// <summary>
        /// Emits one memory copy followed by the border bytes. addrDisplayProgram2 is not read.
        /// </summary>
        private void WriteBinary_DisplayProgram2Body(ushort addrDisplayProgram2, ushort startAddrAttributeFile2Data, ushort addrAttributeFile2, ushort dataLength)
        {
            WriteBinary_CopyMemory(startAddrAttributeFile2Data, addrAttributeFile2, dataLength);

            WriteBinary_SetBorder();
        }

        /// <summary>
        /// Writes the copy instructions that move the written data to its destinations, then the
        /// mode select and border bytes. The loop code that callers write next follows directly
        /// after.
        /// </summary>
        private void WriteBinary_DisplayProgramBody(ushort startAddrAttributeFile, ushort endAddrAttributeFile)
        {
            ushort attributeFileLength = (ushort)(endAddrAttributeFile - startAddrAttributeFile + 1);

            // Two separate copies are used unless the attribute destination is 0x5800. In that
            // case one copy of display + attribute length is written, which requires the attribute
            // data to follow the display data in this image.
            if (startAddrAttributeFile != 0x5800)
            {
                WriteBinary_CopyMemory(m_startAddrDisplayFileData, m_startAddrDisplayFile, m_displayFileLength);
                WriteBinary_CopyMemory(m_startAddrAttributeFileData, startAddrAttributeFile, attributeFileLength);
            }
            else
            {
                // Example for Save_Nx8_S: 6144 + 768 = 6912 bytes copied in one block.
                ushort combinedLength = (ushort)(m_displayFileLength + attributeFileLength);
                WriteBinary_CopyMemory(m_startAddrDisplayFileData, m_startAddrDisplayFile, combinedLength);
            }

            WriteBinary_SelectAttributeMode();

            WriteBinary_SetBorder();
        }

        /// <summary>
        /// Two-file version of WriteBinary_DisplayProgramBody. File 1 is handled the same way, and
        /// file 2 always gets its own copy from its data address.
        /// </summary>
        private void WriteBinary_DisplayProgram(ushort startAddrAttributeFile1, ushort endAddrAttributeFile1, ushort startAddrAttributeFile2Data, ushort startAddrAttributeFile2, ushort endAddrAttributeFile2)
        {
            ushort attributeFile1Length = (ushort)(endAddrAttributeFile1 - startAddrAttributeFile1 + 1);
            ushort attributeFile2Length = (ushort)(endAddrAttributeFile2 - startAddrAttributeFile2 + 1);

            if (startAddrAttributeFile1 != 0x5800)
            {
                WriteBinary_CopyMemory(m_startAddrDisplayFileData, m_startAddrDisplayFile, m_displayFileLength);
                WriteBinary_CopyMemory(m_startAddrAttributeFileData, startAddrAttributeFile1, attributeFile1Length);
            }
            else
            {
                ushort combinedLength = (ushort)(m_displayFileLength + attributeFile1Length);
                WriteBinary_CopyMemory(m_startAddrDisplayFileData, m_startAddrDisplayFile, combinedLength);
            }

            // startAddrAttributeFile2Data is an address in the loaded image, computed by the
            // caller from m_startAddrAttributeFileData.
            WriteBinary_CopyMemory(startAddrAttributeFile2Data, startAddrAttributeFile2, attributeFile2Length);

            WriteBinary_SelectAttributeMode();

            WriteBinary_SetBorder();
        }

        /// <summary>
        /// Emits an endless loop that passes once over attributesFileLength bytes starting at
        /// startAddrAttributesFile on each pass. The bytes after the key wait jump back to its
        /// first instruction.
        /// </summary>
        private void WriteBinary_ToggleFlash(ushort startAddrAttributesFile, ushort attributesFileLength)
        {
            /* LD BC,NN */
            WriteBinary_Byte(0x01);
            WriteBinary_Word(0xFDFE);

            /* Read the port and wait while bit 3 is set */
            WriteBinary_Byte(0xED);
            WriteBinary_Byte(0x78);
            WriteBinary_Byte(0xCB);
            WriteBinary_Byte(0x5F);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF7);

            /* Write attribute file with cell flashing */
            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFileLength);
            WriteBinary_Byte(0x7E);
            WriteBinary_Byte(0xEE);
            WriteBinary_Byte(0x80);
            WriteBinary_Byte(0x77);

            /* Repeat - reduce counter by one and check if terminal count reached */
            WriteBinary_Byte(0x23);
            WriteBinary_Byte(0x0B);
            WriteBinary_Byte(0x78);
            WriteBinary_Byte(0xB1);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF6);

            /* Wait for key release, then jump back to start. */
            WriteBinary_Byte(0xAF);
            WriteBinary_Byte(0xDB);
            WriteBinary_Byte(0xFE);
            WriteBinary_Byte(0x2F);
            WriteBinary_Byte(0xE6);
            WriteBinary_Byte(0x1F);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF8);
            // The routine is 3 + 6 + 10 + 6 + 10 = 35 bytes, so a relative jump of -35 taken from
            // the end lands on the opening LD BC.
            WriteBinary_Byte(0x18);   // Relative Jump Short
            WriteBinary_Byte(0xDD); // Length of -35 (0xDD).
        }

        /// <summary>
        /// Like WriteBinary_ToggleFlash, but it loads one of two attribute ranges, chosen by
        /// testing two bits of the port value read at the start.
        /// </summary>
        private void WriteBinary_ToggleFlashDoubleByte(ushort startAddrAttributesFile1, ushort attributesFile1Length, ushort startAddrAttributesFile2, ushort attributesFile2Length)
        {
            /* LD BC,NN */
            WriteBinary_Byte(0x01);
            WriteBinary_Word(0xDFFE);

            /* Read the port */
            WriteBinary_Byte(0xED);
            WriteBinary_Byte(0x78);
            /* Write attribute file with character flashing */
            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile1);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFile1Length);
            WriteBinary_Byte(0xCB);
            WriteBinary_Byte(0x47);
            WriteBinary_Byte(0x28);
            WriteBinary_Byte(0x0A);

            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile2);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFile2Length);
            WriteBinary_Byte(0xCB);
            WriteBinary_Byte(0x57);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xE7);

            WriteBinary_Byte(0x7E);
            WriteBinary_Byte(0xEE);
            WriteBinary_Byte(0x80);
            WriteBinary_Byte(0x77);

            /* Repeat - reduce counter by one and check if terminal count reached */
            WriteBinary_Byte(0x23);
            WriteBinary_Byte(0x0B);
            WriteBinary_Byte(0x78);
            WriteBinary_Byte(0xB1);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF6);

            /* Wait for key release, then jump back to start. */
            WriteBinary_Byte(0xAF);
            WriteBinary_Byte(0xDB);
            WriteBinary_Byte(0xFE);
            WriteBinary_Byte(0x2F);
            WriteBinary_Byte(0xE6);
            WriteBinary_Byte(0x1F);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF8);
            // This routine is 3 + 2 + 10 + 10 + 4 + 6 + 10 = 45 bytes, so -45 returns to the
            // opening LD BC.
            WriteBinary_Byte(0x18);   // Relative Jump Short
            WriteBinary_Byte(0xD3); // Length of -45 (0xD3).
        }

        /// <summary>
        /// Sets up one dual range and one single range in both register sets, then calls a shared
        /// toggle subroutine once per set. Example: if the routine starts at offset c, the
        /// subroutine sits at c + 59.
        /// </summary>
        private void WriteBinary_ToggleFlashDoubleByte2(ushort startAddrAttributesFile1Dual, ushort attributesFile1DualLength, ushort startAddrAttributesFile2Dual, ushort attributesFile2DualLength, ushort startAddrAttributesFile1Single, ushort attributesFile1SingleLength, ushort startAddrAttributesFile2Single, ushort attributesFile2SingleLength)
        {
            /* LD SP,0 */
            WriteBinary_Byte(0x31);
            // The stack pointer is set only once, before the loop, because the jump back below
            // lands at c + 3, just after this instruction.
            WriteBinary_Word(0x0000);

            /* LD BC,NN */
            WriteBinary_Byte(0x01);
            WriteBinary_Word(0xDFFE);

            /* Read the port */
            WriteBinary_Byte(0xED);
            WriteBinary_Byte(0x78);
            /* Write attribute file with character flashing */
            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile1Dual);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFile1DualLength);
            /* Swap BC and BC' and select other attribute zone. */
            WriteBinary_Byte(0xD9);
            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile1Single);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFile1SingleLength);
            WriteBinary_Byte(0xCB);
            WriteBinary_Byte(0x47);
            WriteBinary_Byte(0x28);
            WriteBinary_Byte(0x11);

            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile2Dual);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFile2DualLength);
            WriteBinary_Byte(0xD9);
            WriteBinary_Byte(0x21);
            WriteBinary_Word(startAddrAttributesFile2Single);
            WriteBinary_Byte(0x01);
            WriteBinary_Word(attributesFile2SingleLength);
            WriteBinary_Byte(0xCB);
            WriteBinary_Byte(0x57);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xD9);
            /* Toggle both attribute zones */
            WriteBinary_Byte(0xCD);
            // m_byteCount is c + 43 here, so the target is c + 59, the toggle subroutine placed
            // after the relative jump.
            WriteBinary_Word((ushort)(m_byteCount + 16));
            WriteBinary_Byte(0xD9);
            WriteBinary_Byte(0xCD);
            // m_byteCount is c + 47 here, so + 12 reaches the same c + 59 as the first call.
            WriteBinary_Word((ushort)(m_byteCount + 12));

            WriteBinary_Byte(0xAF);
            WriteBinary_Byte(0xDB);
            WriteBinary_Byte(0xFE);
            WriteBinary_Byte(0x2F);
            WriteBinary_Byte(0xE6);
            WriteBinary_Byte(0x1F);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF8);
            // Offset 0xC8 is -56. Taken from c + 59, it returns to c + 3, which repeats the loop
            // without reloading SP.
            WriteBinary_Byte(0x18);
            WriteBinary_Byte(0xC8);

            WriteBinary_Byte(0x7E);
            WriteBinary_Byte(0xEE);
            WriteBinary_Byte(0x80);
            WriteBinary_Byte(0x77);

            /* Repeat - reduce counter by one and check if terminal count reached */
            WriteBinary_Byte(0x23);
            WriteBinary_Byte(0x0B);
            WriteBinary_Byte(0x78);
            WriteBinary_Byte(0xB1);
            WriteBinary_Byte(0x20);
            WriteBinary_Byte(0xF6);
            /* Return */
            WriteBinary_Byte(0xC9);
        }

        /// <summary>
        /// Must be the first thing written for a program image: it resets m_byteCount to the load
        /// address, so every address computed afterward matches where the bytes will run.
        /// </summary>
        void WriteBinary_DisplayProgramJump(ushort addrDisplayProgram)
        {
            m_byteCount = m_startAddrDestination;
            WriteBinary_Byte(0xF3);    // DI
            WriteBinary_Byte(0xC3);    // JP nn
            WriteBinary_Word(addrDisplayProgram);
        }

        /// <summary>
        /// Emits an 11-byte block copy of length bytes from sourceAddress to destinationAddress.
        /// Each word operand is written low byte first.
        /// </summary>
        void WriteBinary_CopyMemory (ushort sourceAddress, ushort destinationAddress, ushort length)
        {
            WriteBinary_Byte(0x11); // LD DE, xxxx.
            WriteBinary_Word(destinationAddress);
            WriteBinary_Byte(0x21); // LD HL, xxxx.
            WriteBinary_Word(sourceAddress);
            WriteBinary_Byte(0x01); // LD BC, xxxx.
            WriteBinary_Word(length);
            WriteBinary_Byte(0xED); // LDIR.
            WriteBinary_Byte(0xB0);
        }

        /// <summary>
        /// Emits the mode byte from DetermineDisplayMode as the operand that follows LD BC, 7FDF,
        /// then the two closing bytes. The value is fixed when the image is built.
        /// </summary>
        void WriteBinary_SelectAttributeMode()
        {
            byte displayMode = DetermineDisplayMode();

            WriteBinary_Byte(0x01);   // LD BC, 7FDF
            WriteBinary_Word(0x7FDF);
            WriteBinary_Byte(0x3E);
            WriteBinary_Byte(displayMode); // 0 = Select attributes in 64 (2 colours per 8x8 cell), and full-height 8x8 cells.
            WriteBinary_Byte(0xED);
            WriteBinary_Byte(0x79);
        }

        /// <summary>
        /// Three bytes written at the end of each copy-based program body, before the flash loop.
        /// </summary>
        void WriteBinary_SetBorder()
        {
            WriteBinary_Byte(0xAF);
            WriteBinary_Byte(0xD3);
            WriteBinary_Byte(0XFE);
        }

        /// <summary>
        /// Writes a 3-byte JP to an absolute address.
        /// </summary>
        void WriteBinary_Jump(ushort address)
        {
            WriteBinary_Byte(0xC3);
            WriteBinary_Word(address);
        }

        /// <summary>
        /// Emits 58 bytes. The tail of 34 bytes that begins 24 bytes in is copied to 32768 and
        /// jumped to there. The XOR checksum routine near the end is called once in place and once
        /// from the copy.
        /// </summary>
        void WriteString_IdentifyBank()
        {
            WriteBinary_Byte(0x11);   // Copy 34 bytes to 0x8000
            WriteBinary_Word(32768);
            WriteBinary_Byte(0x21);
            // m_byteCount is c + 4 when this word is written, so the source is c + 24, the first
            // byte after JP 32768.
            WriteBinary_Word((ushort)(m_byteCount + 20));
            WriteBinary_Byte(0x01);
            WriteBinary_Word(34);
            WriteBinary_Byte(0xED);
            WriteBinary_Byte(0xB0);

            WriteBinary_Byte(0x31);   // Set SP to zero.
            WriteBinary_Word(0);

            WriteBinary_Byte(0xCD);
            // m_byteCount is c + 15 here, so the call lands at c + 42, the start of the checksum
            // routine in this block.
            WriteBinary_Word((ushort)(m_byteCount + 27));

            WriteBinary_Byte(0x47);
            WriteBinary_Byte(0x21);
            WriteBinary_Word(16326);
            WriteBinary_Byte(0xC3);
            // The copied code runs at 32768. Its checksum routine is 18 bytes into the 34, which
            // gives the 32786 called below.
            WriteBinary_Word(32768);

            WriteBinary_Byte(0x5E);
            WriteBinary_Byte(0xCD);
            WriteBinary_Word(32786);
            WriteBinary_Byte(0xB8);
            WriteBinary_Byte(0x28);
            WriteBinary_Byte(0x06);

                WriteBinary_Byte(0x2D); WriteBinary_Byte(0x3E); WriteBinary_Byte(0xC0); WriteBinary_Byte(0xBD); WriteBinary_Byte(0x20); WriteBinary_Byte(0xF3); 
            
            WriteBinary_Byte(0x2C);
            WriteBinary_Byte(0x7E);
            WriteBinary_Byte(0xC3);
            // 0x3FBD is 16317, the offset where Save_Nx1_D places its final JP in the second
            // block.
            WriteBinary_Word(0x3FBD);

            WriteBinary_Byte(0xAF);   // XOR checksum of the ROM bytes from 0x3FBF down to 0x0000
            WriteBinary_Byte(0xDD);
            WriteBinary_Byte(0x21);
            WriteBinary_Word(0x3FBF);
            WriteBinary_Byte(0x11);
            WriteBinary_Word(0xFFFF);
            WriteBinary_Byte(0xDD);
            WriteBinary_Byte(0xAE);
            WriteBinary_Byte(0x00);
            WriteBinary_Byte(0xDD);
            WriteBinary_Byte(0x19);
            WriteBinary_Byte(0x38);
            WriteBinary_Byte(0xF9);

            WriteBinary_Byte(0xC9);
        }

        /// <summary>
        /// The only place bytes are added. Keeping the list and m_byteCount in step is what makes
        /// computed addresses match positions in the image.
        /// </summary>
        void WriteBinary_Byte(byte value)
        {
            m_bytes.Add(value);
            m_byteCount++;
        }

        /// <summary>
        /// Writes the word low byte first. Example: 0x7FDF becomes 0xDF then 0x7F.
        /// </summary>
        void WriteBinary_Word(ushort word)
        {
            WriteBinary_Byte((byte)(word & 0xFF));
            WriteBinary_Byte((byte)(word >> 8));
        }

        /// <summary>
        /// Writes 3 × 8 × 8 × 32 = 6144 bytes. Within each area of 64 rows, rows are taken in
        /// interleaved order: 0, 8, 16 … 56, then 1, 9 … 57, and so on.
        /// </summary>
        void WriteDisplayFileData()
        {
            byte[,] displayFileData = m_displayData.GetDisplayFileData();

            for (int thirdRows = 0; thirdRows < 3; thirdRows++)
            {
                for (int rowsPerThird = 0; rowsPerThird < 8; rowsPerThird++)
                {
                    for (int columnsPerRow = 0; columnsPerRow < 8; columnsPerRow++)
                    {
                        // Example: area 1, rowsPerThird 2, columnsPerRow 3 reads row 64 + 24 + 2 =
                        // 90.
                        int index = (thirdRows * (8 * 8)) + (columnsPerRow * 8) + rowsPerThird;
                        for (int column = 0; column < 32; column++)
                        {
                            WriteBinary_Byte(displayFileData[index, column]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills with 0xFF. The count is a ushort, so at most 65535 bytes are written per call.
        /// </summary>
        void WriteBinary_Padding(ushort numberOfBytes)
        {
            for (int index = 0; index < numberOfBytes; index++)
            {
                WriteBinary_Byte(0xFF);
            }
        }

        /// <summary>
        /// Writes all three areas with matching prior and current line counts. This gives 3 ×
        /// linesPerRow × 256 bytes, for example 768 bytes for linesPerRow 1.
        /// </summary>
        void WriteAttributeFileData(byte[,] attributeFileData, int linesPerRow)
        {
            int priorLinesPerRow = linesPerRow;
            int startArea = 0;
            int endArea = 2;
            WriteAttributeFileData_Area(attributeFileData, priorLinesPerRow, linesPerRow, startArea, endArea);
        }

        /// <summary>
        /// Writes areas startArea to endArea inclusive, each with linesPerRow × 8 rows of 32 bytes.
        /// Rows are interleaved so that every column step skips linesPerRow rows.
        /// </summary>
        void WriteAttributeFileData_Area(byte[,] attributeFileData, int priorLinesPerRow, int linesPerRow, int startArea, int endArea)
        {
            for (int thirdRows = startArea; thirdRows <= endArea; thirdRows++)
            {
                for (int eachNRows = 0; eachNRows < linesPerRow; eachNRows++)
                {
                    for (int columnsPerRow = 0; columnsPerRow < 8; columnsPerRow++)
                    {
                        int index = (thirdRows * (8 * priorLinesPerRow)) + (columnsPerRow * linesPerRow) + eachNRows;
                        for (int column = 0; column < 32; column++)
                        {
                            WriteBinary_Byte(attributeFileData[index, column]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Output that writes the built byte image to disk unchanged.
    /// </summary>
    public class SaveBinaryFile : OutputBinaryData
    {
        public SaveBinaryFile(string filePath, ConversionSettings settings, DisplayData displayData) : base(filePath, settings, displayData)
        {
        }

        /// <summary>
        /// Builds the image first, since m_bytes holds nothing for this call until WriteBinaryData
        /// has run.
        /// </summary>
        public override void WriteData ()
        {
            WriteBinaryData();

            // File.Create replaces any existing file, and the using blocks close the writer and
            // stream even if a write throws.
            using (FileStream fileStream = File.Create(this.m_filePath))
            {
                using (BinaryWriter binaryStream = new BinaryWriter(fileStream))
                {
                    foreach (byte element in m_bytes)
                    {
                        binaryStream.Write(element);
                    }
                }
            }
        }
    }
}
