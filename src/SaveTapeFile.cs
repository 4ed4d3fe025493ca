/*
 * Writes the converted screen as a tape image: an optional two-line BASIC loader, then a CODE
 * block holding m_bytes, each as a header block and a data block with XOR checksums. WriteData
 * builds the tape filename and calls WriteBinaryData before writing, and the loader goes first so
 * it precedes the code it loads. With a .tzx extension the same blocks get a fixed signature at
 * the start and a block ID and pause word before each block.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ImageConverter
{
    public class SaveTapeFile : OutputBinaryData
    {
        // TAP file constants
        protected const byte CHR_ENTER = 13;
        protected const byte CHR_QUOTE= 34;
        protected const byte CHR_CODE = 175;
        protected const byte CHR_VAL = 176;
        protected const byte CHR_USR = 192;
        protected const byte CHR_LOAD = 239;
        protected const byte CHR_RANDOMISE = 249;
        /// <summary>
        /// First byte of every block: 0 marks a header, 255 a data block; the checksum covers it.
        /// </summary>
        protected const byte FILE_HEADER = 0;
        protected const byte FILE_BLOCK = 255;
        /// <summary>
        /// 1 flag + 1 type + 10 name bytes + three 2-byte words + 1 checksum = 19.
        /// </summary>
        protected const byte HEADER_LENGTH = 19;
        protected const byte HEADER_TYPE_PROGRAM = 0;
        protected const byte HEADER_TYPE_NUMBER_ARRAY = 1;
        protected const byte HEADER_TYPE_CHAR_ARRAY = 2;
        protected const byte HEADER_TYPE_CODE = 3;
        protected const int POS_FILE_TYPE = 0;
        protected const int POS_PROGRAM_TYPE = 1;
        protected const int POS_FILENAME_START = 2;
        protected const int POS_FILENAME_END = 11;
        protected const int POS_DATA_LENGTH_LOW = 12;
        protected const int POS_DATA_LENGTH_HIGH = 13;
        protected const int POS_PARAM1_WORD_LOW = 14;
        protected const int POS_PARAM1_WORD_HIGH = 15;
        protected const int POS_PARAM1_BYTE = 15;
        protected const int POS_PARAM2_WORD_LOW = 16;
        protected const int POS_PARAM2_WORD_HIGH = 17;

        // TZX file constants
        protected const byte BLOCK_STANDARD_SPEED_DATA = 16;

        public SaveTapeFile(string filePath, ConversionSettings settings, DisplayData displayData) :
            base(filePath, settings, displayData)
        {
        }

        public override void WriteData()
        {
            // Validate filename
            string fileName = Path.GetFileNameWithoutExtension(m_filePath);
            // Padding to 11 first lets Remove(10) succeed on short names while keeping at most 10
            // characters; e.g. "pic" becomes "pic" plus seven spaces.
            fileName = fileName.PadRight(11, (char)32);
            fileName = fileName.Remove(10);
            // Strips any extension that truncation leaves, e.g. "my.picture" becomes "my".
            fileName = Path.GetFileNameWithoutExtension(fileName);
            fileName = ValidateFileName(ref fileName);

            // Generate binary data given settings
            WriteBinaryData();

            // Write conversion to TAP file
            using (FileStream fs = File.Create(m_filePath))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                // Write TZX header if needed
                this.WriteFileHeader(bw);
                
                // The loader block must precede the code block it loads.
                this.WriteBASICProgram(bw, fileName);
                this.WriteBinaryDataScreenData(bw, fileName);
            }
        }

        private void WriteFileHeader(BinaryWriter bw)
        {
            if (!this.IsTzxFile())
            {
                return;
            }

            // Write TZX header
            bw.Write((byte)0x5A);
            bw.Write((byte)0x58);
            bw.Write((byte)0x54);
            bw.Write((byte)0x61);
            bw.Write((byte)0x70);
            bw.Write((byte)0x65);
            bw.Write((byte)0x21);
            bw.Write((byte)0x1A);
            bw.Write((byte)1);
            bw.Write((byte)1);
        }

        private void WriteBASICProgram(BinaryWriter bw, string fileName)
        {
            if (!m_settings.displayProgram)
            {
                return;
            }

            List<byte> basicProgramBytes = new List<byte>();

            // Write BASIC program bytes
            this.AddLineNumber(basicProgramBytes, 10);
            // Each length counts the bytes after the length word: LOAD "" CODE ENTER is 5, and the
            // second line, RANDOMISE USR VAL, five quoted digits and ENTER, is 11; with 4 bytes of
            // number and length per line the program totals 9 + 15 = 24.
            this.AddWord(basicProgramBytes, 5);
            basicProgramBytes.Add(CHR_LOAD);
            basicProgramBytes.Add(CHR_QUOTE);
            basicProgramBytes.Add(CHR_QUOTE);
            basicProgramBytes.Add(CHR_CODE);
            basicProgramBytes.Add(CHR_ENTER);

            this.AddLineNumber(basicProgramBytes, 20);
            this.AddWord(basicProgramBytes, 11);
            basicProgramBytes.Add(CHR_RANDOMISE);
            basicProgramBytes.Add(CHR_USR);
            basicProgramBytes.Add(CHR_VAL);
            basicProgramBytes.Add(CHR_QUOTE);
            // The address called here, 32768, is the value WriteBinaryDataScreenData puts in the
            // code header's first parameter.
            basicProgramBytes.Add((byte)'3');
            basicProgramBytes.Add((byte)'2');
            basicProgramBytes.Add((byte)'7');
            basicProgramBytes.Add((byte)'6');
            basicProgramBytes.Add((byte)'8');
            basicProgramBytes.Add(CHR_QUOTE);
            basicProgramBytes.Add(CHR_ENTER);

            // Generate header
            ushort programLength = (ushort)basicProgramBytes.Count;
            ushort autoStart = 10; // Start at line 10 of BASIC program after loading
            // Equals the full length because the program holds no variables.
            ushort programLengthNoVars = programLength;

            // Write header
            this.WriteHeader(bw, HEADER_TYPE_PROGRAM, fileName, programLength, autoStart, programLengthNoVars);

            // Write data block - this constitutes the actual BASIC program, not header data
            this.WriteDataBlock(bw, basicProgramBytes);
        }

        private void WriteBinaryDataScreenData(BinaryWriter bw, string fileName)
        {
            // Generate header
            ushort dataBlockLength = (ushort)m_bytes.Count;
            // For a code header the first parameter is the load address, the one the loader's USR
            // call enters.
            ushort param1 = 32768;
            ushort param2 = 32768; 

            // Write header
            this.WriteHeader(bw, HEADER_TYPE_CODE, fileName, dataBlockLength, param1, param2);

            // Write data block - this constitutes the actual screen data, not header data
            this.WriteDataBlock(bw, m_bytes);
        }

        /// <summary>
        /// The TZX prefix and length word go straight to the stream, but the header body is
        /// gathered in a list so its checksum can be computed before writing.
        /// </summary>
        private void WriteHeader(BinaryWriter bw, byte blockType, string fileName, ushort dataBlockLength,
            ushort param1, ushort param2)
        {
            // Generate header
            List<byte> bytes = new List<byte>();

            if (this.IsTzxFile())
            {
                // Write block ID for header
                bw.Write(BLOCK_STANDARD_SPEED_DATA);

                // Write pause after block
                this.WriteWord(bw, 1000);
            }

            // Write length of header block
            this.WriteWord(bw, HEADER_LENGTH);

            // Write file type
            bytes.Add(FILE_HEADER);

            // Write header type
            bytes.Add(blockType);

            // Write filename
            fileName = fileName.PadRight(10, (char)32);
            // Exactly 10 characters after padding, each cast to one byte; ValidateFileName has
            // already limited them to 32..127.
            for (int i = 0; i < 10; i++)
            {
                bytes.Add((byte)fileName[i]);
            }

            // Write data length of next block
            this.AddWord(bytes, dataBlockLength);

            // Write parameter one
            this.AddWord(bytes, param1);

            // Write parameter two
            this.AddWord(bytes, param2);

            // Compute checksum
            byte checksum = this.ComputeChecksum(FILE_HEADER, bytes);

            // Add checksum to bytes
            bytes.Add(checksum);

            // Write all bytes
            foreach(byte b in bytes)
            {
                bw.Write(b);
            }

            bytes.Clear();
        }

        /// <summary>
        /// The length word adds 2 for the flag byte and checksum, e.g. the 24-byte BASIC program
        /// records 26.
        /// </summary>
        private void WriteDataBlock(BinaryWriter bw, List<byte> bytes)
        {
            if (this.IsTzxFile())
            {
                // Write block ID for header
                bw.Write(BLOCK_STANDARD_SPEED_DATA);

                // Write pause after block
                this.WriteWord(bw, 1000);
            }

            // Write data length of block
            this.WriteWord(bw, (ushort)(bytes.Count + 2));

            // Write file type - this is a special data block type
            bw.Write(FILE_BLOCK);

            // Write actual data
            foreach (byte b in bytes)
            {
                bw.Write(b);
            }

            // Compute checksum - note that file type is accounted for
            byte checksum = this.ComputeChecksum(FILE_BLOCK, bytes);

            // Write checksum
            bw.Write(checksum);
        }

        /// <summary>
        /// XOR of the seed and every listed byte; data blocks pass FILE_BLOCK as seed because their
        /// flag isn't in the list.
        /// </summary>
        private byte ComputeChecksum(byte fileType, List<byte> bytes)
        {
            byte checksum = fileType;
            for (int i = 0; i < bytes.Count; i++)
            {
                checksum = (byte)(checksum ^ bytes[i]);
            }
            return checksum;
        }

        /// <summary>
        /// Words go out little-endian through these helpers, e.g. 1000 is written E8 03.
        /// </summary>
        private byte LowByte(ushort word)
        {
            return (byte)(word & 255);
        }

        private byte HighByte(ushort word)
        {
            return (byte)(word >> 8);
        }

        private void WriteWord(BinaryWriter bw, ushort word)
        {
            bw.Write(this.LowByte(word));
            bw.Write(this.HighByte(word));
        }

        private void AddWord(List<byte> bytes, ushort word)
        {
            bytes.Add(this.LowByte(word));
            bytes.Add(this.HighByte(word));
        }

        /// <summary>
        /// BASIC line numbers are stored high byte first, unlike the other words here: 10 becomes
        /// 00 0A.
        /// </summary>
        private void AddLineNumber(List<byte> bytes, ushort word)
        {
            bytes.Add(this.HighByte(word));
            bytes.Add(this.LowByte(word));
        }

        /// <summary>
        /// Characters below 32 or above 126 become '.', and character 169 becomes 127, so every
        /// character fits the single byte WriteHeader casts it to; length is unchanged.
        /// </summary>
        private string ValidateFileName(ref string fileName)
        {
            string newFileName = "";
            for (int i = 0; i < fileName.Length; i++)
            {
                if (fileName[i] == Convert.ToChar(169))
                    newFileName += (char)127;
                else if (fileName[i] < 32 || fileName[i] > 126)
                    newFileName += '.';
                else
                    newFileName += fileName[i];
            }
            return newFileName;
        }

        /// <summary>
        /// Exact, case-sensitive comparison, so ".TZX" gets the plain TAP layout.
        /// </summary>
        private bool IsTzxFile()
        {
            return m_settings.fileExtension == ".tzx";
        }
    }
}
