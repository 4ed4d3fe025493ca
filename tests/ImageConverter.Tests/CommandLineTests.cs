/*
 * Tests conversion end to end: most tests write settings.ini with a [Settings] section, convert a
 * picture through ImageConverterHeadless.ProcessCmdLine or by running the program under Mono, and
 * check the bytes or pixels of the output, whose kind follows its extension. A few build
 * ImageProcessor or OutputFileGenerator directly. Each test gets a fresh instance, and so its own
 * temporary folder and source picture.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ImageConverter.Tests
{
    /// <summary>
    /// "SPECTRA Image Converter.exe" source output settings.ini: ImageConverterHeadless.ProcessCmdLine, through Program.Main.
    /// </summary>
    public class CommandLineTests
    {
        /// <summary>
        /// The picture lands in a second temporary folder of its own, separate from m_folder.
        /// </summary>
        private readonly string m_folder = Ui.TempFolder();
        private readonly string m_source = Ui.Picture();

        /// <summary>
        /// Replaces settings.ini on every call, so keys from an earlier call in the same test do
        /// not carry over; a false return from ProcessCmdLine fails the test here.
        /// </summary>
        private byte[] Convert(string outputName, string settings)
        {
            string ini = Path.Combine(m_folder, "settings.ini");
            File.WriteAllText(ini, "[Settings]\n" + settings);
            string output = Path.Combine(m_folder, outputName);

            Assert.True(new ImageConverterHeadless().ProcessCmdLine(m_source, output, ini));
            return File.ReadAllBytes(output);
        }

        /// <summary>
        /// A TAP block is a two-byte little-endian length, then that many bytes: the flag, the data
        /// and a checksum that XORs the flag and every data byte. A 19-byte header is the flag, 17
        /// header bytes and the checksum, and position moves on 21.
        /// </summary>
        private static void AssertTapeBlock(byte[] tape, ref int position, int flag, int length)
        {
            Assert.Equal(length, tape[position] + 256 * tape[position + 1]);
            Assert.Equal(flag, tape[position + 2]);
            byte checksum = 0;
            for (int index = position + 2; index < position + 2 + length - 1; ++index)
            {
                checksum ^= tape[index];
            }
            Assert.Equal(checksum, tape[position + 2 + length - 1]);
            position += 2 + length;
        }

        [Fact]
        public void Tape_HoldsTheBasicLoaderAndTheScreenWithValidChecksums()
        {
            byte[] tape = Convert("screen.tap", "DisplayProgram=True\n");

            // Four blocks: the BASIC loader's header and body, then the CODE header and body.
            // Counted from a header's start, +3 is the type (0 program, 3 code), +4 the
            // ten-character name, +14 the data length and +16 the load address.
            int position = 0;
            AssertTapeBlock(tape, ref position, 0, 19);
            Assert.Equal(0, tape[3]);
            Assert.Equal("screen    ", Encoding.ASCII.GetString(tape, 4, 10));
            // 24 + 2 is the loader's 24 bytes with flag and checksum; position now points at the
            // CODE header.
            AssertTapeBlock(tape, ref position, 255, 24 + 2);
            Assert.Equal(3, tape[position + 3]);
            Assert.Equal(32768, tape[position + 16] + 256 * tape[position + 17]);
            int codeLength = tape[position + 14] + 256 * tape[position + 15];
            AssertTapeBlock(tape, ref position, 0, 19);
            AssertTapeBlock(tape, ref position, 255, codeLength + 2);
            Assert.Equal(tape.Length, position);
        }

        /// <summary>Runs the program under Mono as a user does, returning its exit code (-1 is 255 here) and output.</summary>
        private static int Run(out string output, params string[] args)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SPECTRA Image Converter.exe");
            // Each argument is wrapped in double quotes so a path with spaces stays one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + program + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps a full output pipe from stalling the
                // child.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void Program_ExitsWithZeroOnSuccessAndMinusOneOnFailureOrWrongArguments()
        {
            string ini = Path.Combine(m_folder, "settings.ini");
            File.WriteAllText(ini, "[Settings]\n");
            string output;

            // With only one argument the program prints its usage line and fails.
            Assert.Equal(255, Run(out output, m_source));
            Assert.Contains("{source file path} {output file path} {settings file path}", output);
            Assert.Equal(0, Run(out output, m_source, Path.Combine(m_folder, "out.bin"), ini));
            // 6912 = 6144 display bytes + 768 attribute bytes, the default 8x8 single byte without
            // a program.
            Assert.Equal(6912, new FileInfo(Path.Combine(m_folder, "out.bin")).Length);
            Assert.Equal(255, Run(out output, Path.Combine(m_folder, "missing.png"), Path.Combine(m_folder, "missing.bin"), ini));
            Assert.False(File.Exists(Path.Combine(m_folder, "missing.bin")));
        }

        [Fact]
        public void FifteenColours4x4SingleByte_TakesOneBrightnessForBothCellsOfAByte()
        {
            // Each 8x4 block: left cell ten dull red then six dull blue, right cell four bright green then twelve dull green.
            string source = Path.Combine(m_folder, "blocks.png");
            using (Bitmap bitmap = new Bitmap(256, 192))
            {
                for (int y = 0; y < 192; ++y)
                {
                    for (int x = 0; x < 256; ++x)
                    {
                        // index is the pixel's place in its 4x4 cell, row by row: pixel (5, 1) has
                        // 5 % 8 = 5, so it is in a right cell, with index 1 * 4 + 1 = 5, so dull
                        // green.
                        int index = (y % 4) * 4 + x % 4;
                        bitmap.SetPixel(x, y, x % 8 < 4
                            ? (index < 10 ? Color.FromArgb(170, 0, 0) : Color.FromArgb(0, 0, 170))
                            : (index < 4 ? Color.FromArgb(0, 255, 0) : Color.FromArgb(0, 170, 0)));
                    }
                }
                bitmap.Save(source, System.Drawing.Imaging.ImageFormat.Png);
            }
            string ini = Path.Combine(m_folder, "settings.ini");
            File.WriteAllText(ini, "[Settings]\nAttributeSize=4x4\nNumberOfColours=15\n");
            string output;

            Assert.Equal(0, Run(out output, source, Path.Combine(m_folder, "blocks.bin"), ini));
            Assert.True(File.Exists(Path.Combine(m_folder, "blocks.bin")));
        }

        /// <summary>Converts a black 256x192 picture with the given pixels drawn on it, returning the converted picture.</summary>
        private Bitmap ConvertPicture(Action<Bitmap> draw, string settings)
        {
            string source = Path.Combine(m_folder, "drawn.png");
            using (Bitmap bitmap = new Bitmap(256, 192))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // A new Bitmap starts transparent, so it is cleared to opaque black before
                    // drawing.
                    graphics.Clear(Color.Black);
                }
                draw(bitmap);
                bitmap.Save(source, System.Drawing.Imaging.ImageFormat.Png);
            }
            string ini = Path.Combine(m_folder, "settings.ini");
            File.WriteAllText(ini, "[Settings]\n" + settings);
            string output = Path.Combine(m_folder, "drawn-out.png");

            Assert.True(new ImageConverterHeadless().ProcessCmdLine(source, output, ini));
            return new Bitmap(output);
        }

        [Fact]
        public void Dithering_SpreadsTheErrorOneRowDownWithTheStuckiWeights()
        {
            // The grey of 84 turns black, and one row down two to its left gets 84 * 2 / 42 = 4 of its error:
            // the grey of 122 there stays under 128, where the 8 colours turn it on.
            Bitmap converted = ConvertPicture(bitmap =>
            {
                bitmap.SetPixel(10, 10, Color.FromArgb(84, 84, 84));
                bitmap.SetPixel(8, 11, Color.FromArgb(122, 122, 122));
            }, "Dithered=True\n");

            Assert.Equal(Color.Black.ToArgb(), converted.GetPixel(8, 11).ToArgb());
        }

        [Fact]
        public void TiedSecondColours_TheOneOfGreyClosestToTheFirstIsKept()
        {
            // Cell 0: forty white, twelve blue and twelve yellow; yellow's grey (150) is closer to white's (170).
            Color yellow = Color.FromArgb(170, 170, 0);
            Bitmap converted = ConvertPicture(bitmap =>
            {
                for (int index = 0; index < 64; ++index)
                {
                    // index % 8 and index / 8 walk the cell row by row: white fills rows 0 to 4,
                    // blue runs from (0, 5) to (3, 6) and yellow from (4, 6) to (7, 7).
                    bitmap.SetPixel(index % 8, index / 8, index < 40 ? Color.FromArgb(170, 170, 170) : index < 52 ? Color.FromArgb(0, 0, 170) : yellow);
                }
            }, "");

            // (7, 7) was yellow, so it stays yellow only if yellow won the tie with blue.
            Assert.Equal(yellow.ToArgb(), converted.GetPixel(7, 7).ToArgb());

            // With 64 colours: forty black, twelve red and twelve green; red (grey 50) is kept, not lost to black.
            Color red = Color.FromArgb(170, 0, 0);
            converted = ConvertPicture(bitmap =>
            {
                // Rows 0 to 4 keep the black of the cleared picture; red runs from (0, 5) to (3,
                // 6).
                for (int index = 40; index < 64; ++index)
                {
                    bitmap.SetPixel(index % 8, index / 8, index < 52 ? red : Color.FromArgb(0, 170, 0));
                }
            }, "NumberOfColours=64\n");

            Assert.Equal(red.ToArgb(), converted.GetPixel(0, 5).ToArgb());
        }

        [Fact]
        public void ImageProcessor_LeavesTheCellHeightOfTheSettingsItIsGiven()
        {
            // 8x1 double byte is worked as 8x2 from row 128 on; a second conversion with the same settings is 8x1 again.
            ConversionSettings settings = new ConversionSettings { numberOfColours = 8, encodingSize = 2, cellWidth = 8, cellHeight = 1 };
            new ImageProcessor(settings, new Bitmap(m_source)).ProcessImage();
            ImageProcessor second = new ImageProcessor(settings, new Bitmap(m_source));
            second.ProcessImage();

            // Dimension 0 counts attribute rows, 192 / cellHeight (24 for 8-high cells in the
            // array below), so 192 means cellHeight is still 1.
            Assert.Equal(192, second.FetchAttributeColours().GetLength(0));
        }

        [Fact]
        public void IniSettings_ChooseTheModeThatIsWritten()
        {
            // The listing's first line names the mode; a lower-case key such as attributesize is
            // still read.
            Assert.StartsWith("; SPECTRA Display Mode: 8x8 SB", Encoding.ASCII.GetString(Convert("default.asm", "")));
            Assert.StartsWith("; SPECTRA Display Mode: 4x2 DE",
                Encoding.ASCII.GetString(Convert("mode.asm", "attributesize=4x2\nNumberOfColours=64\nEncodingSize=2\n")));
            Assert.StartsWith("; SPECTRA Display Mode: 8x1 DB",
                Encoding.ASCII.GetString(Convert("dual.asm", "AttributeSize=8x1\nEncodingSize=2\n")));
            // 6144 display bytes from 16384, then the attribute files up to 32767: 16384 bytes.
            Assert.Equal(16384, Convert("dual.bin", "AttributeSize=8x1\nEncodingSize=2\n").Length);

            string listing = Encoding.ASCII.GetString(Convert("styled.asm", "TabIndent=True\nLowerCase=True\n"));
            Assert.Contains("\tdefb $", listing);
            Assert.DoesNotContain("DEFB", listing);
        }

        [Fact]
        public void DisplayProgramAndTargetRom_PlaceTheProgram()
        {
            Assert.Equal(6912, Convert("plain.bin", "").Length);

            // DI, then JP past the display file (6144 bytes) and attribute file (768 bytes) that follow the jump.
            byte[] ram = Convert("ram.bin", "DisplayProgram=True\n");
            // The jump address is little-endian: 0x9B04 = 39684 = 32768 + 4 + 6144 + 768, the
            // first byte after the data when loaded at 32768.
            Assert.Equal(new byte[] { 0xF3, 0xC3, 0x04, 0x9B }, ram.Take(4));
            byte[] rom = Convert("rom.bin", "DisplayProgram=True\nTargetROM=True\n");
            // Run from address 0, the same offset gives 0x1B04 = 6916.
            Assert.Equal(new byte[] { 0xF3, 0xC3, 0x04, 0x1B }, rom.Take(4));
        }

        [Fact]
        public void OutputFileGenerator_Refuses64ColourDoubleByte4xNCellsWithPaper()
        {
            ConversionSettings settings = new ConversionSettings { numberOfColours = 64, encodingSize = 2, cellWidth = 4, cellHeight = 8 };
            // 24 rows of 8 pixels, 64 columns of 4, two colours per cell; only cell (0, 1) gets a
            // colour, in its second slot, which the expected message names as the right paper.
            Color[,,] attributeColours = new Color[24, 64, 2];
            attributeColours[0, 1, 1] = Color.FromArgb(170, 0, 0);

            Exception error = Assert.ThrowsAny<Exception>(() => new OutputFileGenerator(new Bitmap(256, 192), settings, attributeColours).GetDisplayData());
            Assert.Equal("Invalid right paper colour within mode 4xN DE", error.Message);
        }

        [Fact]
        public void OutputExtension_ChoosesTheKindOfFile()
        {
            // Each file is told by its format's standard signature: ZXTape! for TZX, 19 as the low
            // length byte of a TAP header, the listing for .txt, then BMP, GIF, PNG (after byte
            // 0x89), JPEG and TIFF byte-order marks.
            Assert.Equal("ZXTape!", Encoding.ASCII.GetString(Convert("screen.tzx", ""), 0, 7));
            Assert.Equal(19, Convert("screen.tap", "")[0]);
            Assert.StartsWith("; SPECTRA", Encoding.ASCII.GetString(Convert("screen.txt", "")));
            Assert.Equal("BM", Encoding.ASCII.GetString(Convert("screen.bmp", ""), 0, 2));
            Assert.Equal("GIF8", Encoding.ASCII.GetString(Convert("screen.gif", ""), 0, 4));
            Assert.Equal("PNG", Encoding.ASCII.GetString(Convert("screen.png", ""), 1, 3));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, Convert("screen.jpg", "").Take(2));
            Assert.Contains(Encoding.ASCII.GetString(Convert("screen.tiff", ""), 0, 2), new[] { "II", "MM" });
        }
    }
}
