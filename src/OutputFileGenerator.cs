/*
 * Turns a bitmap whose pixels already use per-cell ink and paper colours into Spectrum-style pixel
 * bytes and attribute bytes held in one DisplayData. GetDisplayData runs two passes. The display
 * pass packs each run of eight pixels into a byte, setting a bit where the pixel equals its cell's
 * ink. The attribute pass walks the cell grid and hands each cell, or pair of 4-wide cells, to one
 * of eight encoders chosen by ConversionSettings. An encoder that meets a colour it can't
 * represent throws, ending the conversion.
 */
using System;
using System.Drawing;

namespace ImageConverter
{
    public class OutputFileGenerator
    {
        /// <summary>
        /// Read only through GetPixel and disposed by the finalizer, so this object owns the bitmap
        /// from construction on.
        /// </summary>
        private Bitmap m_attributizedBitmap;
        private ConversionSettings m_settings;
        /// <summary>
        /// Per-cell colours indexed [cell row, cell column, k], with k 0 for ink and 1 for paper;
        /// the display pass reads only ink, the attribute encoders read both.
        /// </summary>
        private Color[,,] m_attributeColours;
        private DisplayData m_displayData;

        public OutputFileGenerator(Bitmap attributizedBitmap, ConversionSettings settings, Color[,,] attributeColours)
        {
            this.m_attributizedBitmap = attributizedBitmap;
            this.m_settings = settings;
            this.m_attributeColours = attributeColours;
            this.m_displayData = new DisplayData();
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes this object, so the bitmap is held open
        /// until then.
        /// </summary>
        ~OutputFileGenerator()
        {
            // Dispose of bitmap - this is important so that the file can be accessed/used again afterwards
            this.m_attributizedBitmap.Dispose();
        }

        /// <summary>
        /// Each call reruns both passes into the same DisplayData instance and returns that
        /// instance, so earlier results are overwritten, not kept. Neither pass reads the other's
        /// output, so their order doesn't change the result.
        /// </summary>
        public DisplayData GetDisplayData()
        {
            this.GenerateDisplayFileBytes();
            this.GenerateAttributeFileBytes();
            return m_displayData;
        }

        private void GenerateDisplayFileBytes()
        {
            int width = this.m_attributizedBitmap.Width;
            int height = this.m_attributizedBitmap.Height;
            for (int y = 0; y < height; y++)
            {
                int lineValue;
                // With one-pixel-high cells and two-byte attributes, pixel rows from 128 down
                // share attribute rows in pairs, so y 128..191 maps to rows 128..159; e.g. y 131
                // gives 128 + 1 = 129. The attribute pass fills exactly these 160 rows in this
                // case.
                if (y >= 128 && m_settings.cellHeight == 1 && m_settings.encodingSize == 2)
                {
                    lineValue = 128 + ((y - 128) / 2);
                }
                else
                {
                    // Otherwise each cellHeight pixel rows share one attribute row; e.g.
                    // cellHeight 2 maps y 0..191 to rows 0..95, cellHeight 8 to rows 0..23.
                    lineValue = y / m_settings.cellHeight;
                }
                for (int x = 0; x < width; x += 8)
                {
                    byte value = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        // With cellWidth 4 one byte spans two cells, so colour columns run 0..63
                        // across a 256-pixel row; with cellWidth 8 they run 0..31.
                        int columnValue = (x + i) / m_settings.cellWidth;
                        Color attributeColour = this.m_attributeColours[lineValue, columnValue, 0];
                        Color pixelColour = this.m_attributizedBitmap.GetPixel(x + i, y);
                        // Bits shift in left to right, so pixel x ends in bit 7 and pixel x+7 in
                        // bit 0; e.g. ink at only the first and last pixels gives 10000001 = 129.
                        value <<= 1;
                        // Only an exact match with the cell's ink sets the bit; paper or any other
                        // colour leaves it 0.
                        if (pixelColour == attributeColour)
                        {
                            value += 1;
                        }
                    }
                   // Stored at [pixel row, byte column]; a 256×192 bitmap exactly fills
                   // DisplayData's 192×32 grid.
                   this.m_displayData.SetDisplayFileData(y, x / 8, value);
                }
            }
        }

        private void GenerateAttributeFileBytes()
        {
            // Attribute rows per character row: cellHeight 1 gives 8, 2 gives 4, 8 gives 1.
            int linesPerRow = 8 / m_settings.cellHeight;
            // Holds the original count so each third still starts at third × 8 × that count after
            // linesPerRow is cut below.
            int priorLinesPerRow = linesPerRow;
            for (int byteThird = 0; byteThird < 3; byteThird++)
            {
                // Matches the display pass: one-pixel cells with two bytes leave the last third
                // only 32 rows (128..159), so four per character row instead of eight.
                if (m_settings.cellHeight == 1 && m_settings.encodingSize == 2 && byteThird == 2)
                {
                    linesPerRow = 4;
                }
                
                for (int line = 0; line < linesPerRow; line++)
                    for (int byteRow = 0; byteRow < 8; byteRow++)
                    {
                        int lineValue = (byteThird * 8 * priorLinesPerRow) + (byteRow * linesPerRow) + line;
                        // Always 32 attribute columns; with 4-wide cells each column covers the
                        // two cells ConstructAttributeBytes reads.
                        for (int column = 0; column < 32; column++)
                        {
                            byte attrByte1;
                            byte attrByte2;
                            this.ConstructAttributeBytes(lineValue, column, out attrByte1, out attrByte2);

                            this.m_displayData.SetAttributeFileData(lineValue, column, attrByte1, attrByte2);                                                              
                        }
                    }
            }
        }

        /// <summary>
        /// Fetches the colours for one attribute position, then dispatches on colour count, byte
        /// count and cell width to exactly one encoder.
        /// </summary>
        private void ConstructAttributeBytes(int line, int column, out byte attrByte1, out byte attrByte2)
        {
            int columnLeft = 0;
            int columnRight = 0;
            // Defaults for whichever set, single or paired, the cell width below leaves unfilled.
            Color inkLeft = this.Black();
            Color paperLeft = this.Black();
            Color inkRight = this.Black();
            Color paperRight = this.Black();
            Color ink = this.Black();
            Color paper = this.Black();
            if (m_settings.cellWidth == 8)
            {
                ink = m_attributeColours[line, column, 0];
                paper = m_attributeColours[line, column, 1];
            }
            else
            {
                // Any width other than 8 is read as two adjacent cells, left at column*2 and right
                // at column*2+1.
                columnLeft = column * 2;
                columnRight = columnLeft + 1;

                inkLeft = m_attributeColours[line, columnLeft, 0];
                paperLeft = m_attributeColours[line, columnLeft, 1];

                inkRight = m_attributeColours[line, columnRight, 0];
                paperRight = m_attributeColours[line, columnRight, 1];
            }

            // Fewer than 64 colours selects encoders validated by ValidateBasicColour15; exactly
            // 64 selects those using 2 bits per channel.
            if (m_settings.numberOfColours < 64 && m_settings.encodingSize == 1 && m_settings.cellWidth == 8)
            {
                // Basic colours, single byte (SB), 8xN
                attrByte1 = this.ConstructAttrByte_8xN_SB(ink, paper);
                // Single-byte modes leave the second byte zero.
                attrByte2 = 0;
                return;
            }

            if (m_settings.numberOfColours < 64 && m_settings.encodingSize == 1 && m_settings.cellWidth == 4)
            {
                // Basic colours, single byte (SB), 4xN
                attrByte1 = this.ConstructAttrByte_4xN_SB(inkLeft, paperLeft, inkRight, paperRight);
                attrByte2 = 0;
                return;
            }

            if (m_settings.numberOfColours < 64 && m_settings.encodingSize == 2 && m_settings.cellWidth == 8)
            {
                // Basic colours, double byte (DB), 8xN
                this.ConstructAttrBytes_8xN_DB(ink, paper, out attrByte1, out attrByte2);
                return;
            }

            if (m_settings.numberOfColours < 64 && m_settings.encodingSize == 2 && m_settings.cellWidth == 4)
            {
                // Basic colours, double byte (DB), 4xN
                this.ConstructAttrBytes_4xN_DB(inkLeft, paperLeft, inkRight, paperRight, out attrByte1, out attrByte2);
                return;
            }

            if (m_settings.numberOfColours == 64 && m_settings.encodingSize == 1 && m_settings.cellWidth == 8)
            {
                // 64 colours, single byte (SE), 8xN
                attrByte1 = this.ConstructAttrByte_8xN_SE(ink, paper);
                attrByte2 = 0;
                return;
            }

            if (m_settings.numberOfColours == 64 && m_settings.encodingSize == 1 && m_settings.cellWidth == 4)
            {
                // 64 colours, single byte (SE), 4xN
                attrByte1 = this.ConstructAttrByte_4xN_SE(inkLeft, inkRight);
                attrByte2 = 0;
                return;
            }

            if (m_settings.numberOfColours == 64 && m_settings.encodingSize == 2 && m_settings.cellWidth == 8)
            {
                // 64 colours, double byte (DE), 8xN
                this.ConstructAttrBytes_8xN_DE(ink, paper, out attrByte1, out attrByte2);
                return;
            }

            // 64 colours, double byte (DE), 4xN
            this.ConstructAttrBytes_4xN_DE(inkLeft, paperLeft, inkRight, paperRight, out attrByte1, out attrByte2);
        }

        /// <summary>
        /// Accepts only channel values 0, 85, 170 or 255, the four levels the top two bits select,
        /// giving 4×4×4 = 64 colours.
        /// </summary>
        private bool ValidateBasicColour64(Color colour)
        {
            return (colour.G == 0 || colour.G == 85 || colour.G == 170 || colour.G == 255) &&
                (colour.R == 0 || colour.R == 85 || colour.R == 170 || colour.R == 255) &&
                (colour.B == 0 || colour.B == 85 || colour.B == 170 || colour.B == 255);
        }

        /// <summary>
        /// Accepts channels of 0, 170 or 255 but never 255 beside 170, so a colour is either
        /// all-normal (0/170) or all-bright (0/255): 8 + 8 combinations, black shared, makes 15.
        /// </summary>
        private bool ValidateBasicColour15(Color colour)
        {
            if (colour.G == 0 || colour.G == 170 || colour.G == 255)
            {
                if (colour.R == 0 || colour.R == 170 || colour.R == 255)
                {
                    if (colour.B == 0 || colour.B == 170 || colour.B == 255)
                    {
                        // colour is a valid BASIC colour.
                        if (colour.G == 255 && (colour.R == 170 || colour.B == 170))
                        {
                            return false;
                        }

                        if (colour.R == 255 && (colour.G == 170 || colour.B == 170))
                        {
                            return false;
                        }

                        if (colour.B == 255 && (colour.G == 170 || colour.R == 170))
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }

            return false;

        }

        private bool ValidateBasicColour8(Color colour)
        {
            return (colour.G == 0 || colour.G == 170) &&
                (colour.R == 0 || colour.R == 170) &&
                (colour.B == 0 || colour.B == 170);
        }

        /// <summary>
        /// Layout: bit 6 bright, bits 5-3 paper green/red/blue, bits 2-0 ink green/red/blue; bit 7
        /// stays clear.
        /// </summary>
        private byte ConstructAttrByte_8xN_SB(Color ink, Color paper)
        {
            // SB = Single Byte
            // 8xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check basic colours: no error checking needed for brightness
            if (!this.ValidateBasicColour15(ink))
            {
                throw new Exception("Invalid ink colour within mode 8xN SB");
            }

            if (!this.ValidateBasicColour15(paper))
            {
                throw new Exception("Invalid paper colour within mode 8xN SB");
            }

            // Set if either colour is bright; the agreement check below ensures one bright bit
            // fits both.
            int bright = (this.IsBright(ink) || this.IsBright(paper)) ? 64 : 0;
            // Testing >= 170 treats normal and bright levels alike, since brightness lives only in
            // bit 6.
            int p_green = (paper.G >= 170 ? 32 : 0);
            int p_red = (paper.R >= 170 ? 16 : 0);
            int p_blue = (paper.B >= 170 ? 8 : 0);
            int i_green = (ink.G >= 170 ? 4 : 0);
            int i_red = (ink.R >= 170 ? 2 : 0);
            int i_blue = (ink.B >= 170 ? 1 : 0);

            bool brightInk = IsBright(ink);
            bool brightPaper = IsBright(paper);

            // Black has no bright form, so a black partner takes the other colour's brightness;
            // e.g. bright red ink (255,0,0) on black passes and gives 64 + 2 = 66, while bright
            // red on normal blue (0,0,170) throws.
            if (brightInk && this.IsBlack(paper))
            {
                brightPaper = true;
            }
            else if (brightPaper && this.IsBlack(ink))
            {
                brightInk = true;
            }

            if (brightInk != brightPaper)
            {
                throw new Exception("Ink and paper brightness disagree within mode 8xN SB");
            }

            int attrByte = bright + p_green + p_red + p_blue + i_green + i_red + i_blue;

            return (byte)attrByte;
        }

        /// <summary>
        /// Bit 6 is set for grey-170 paper and clear for black; bits 5-0 hold the ink's 6-bit
        /// index. E.g. ink (85,170,255) gives 2×16 + 1×4 + 3 = 39, or 103 on grey paper.
        /// </summary>
        private byte ConstructAttrByte_8xN_SE(Color ink, Color paper)
        {
            // SE = Single Byte
            // 8xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check paper is white or black: including error checking needed for brightness
            if (!this.IsWhite(paper) && !this.IsBlack(paper))
            {
                throw new Exception("Invalid paper colour within mode 8xN SE");
            }

            // For colour ink: check colours correct - RGB 2 bit depth (no error checking needed for brightness)
            if (!this.ValidateBasicColour64(ink))
            {
                throw new Exception("Invalid ink colour within mode 8xN SE");
            }

            int white = this.IsBlack(paper) ? 0 : 64;
            int ink64 = GetRGBIndex6Bit(ink);

            int attrByte = white + ink64;

            return (byte)attrByte;
        }

        /// <summary>
        /// Both papers must be black, so only the inks are stored: bit 6 bright, bits 5-3 left ink
        /// green/red/blue, bits 2-0 right ink; any non-zero channel counts as on.
        /// </summary>
        private byte ConstructAttrByte_4xN_SB(Color inkLeft, Color paperLeft, Color inkRight, Color paperRight)
        {
            // SB = Single Byte
            // 4xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check basic colours: no error checking needed for brightness
            if (!this.ValidateBasicColour15(inkLeft))
            {
                throw new Exception("Invalid left ink colour within mode 4xN SB");
            }

            if (!this.ValidateBasicColour15(inkRight))
            {
                throw new Exception("Invalid right ink colour within mode 4xN SB");
            }

            // Must have black colour background
            if (!this.IsBlack(paperLeft))
            {
                throw new Exception("Invalid right paper colour within mode 4xN SB");
            }

            if (!this.IsBlack(paperRight))
            {
                throw new Exception("Invalid right paper colour within mode 4xN SB");
            }

            // Convert bits to flags for 4xN attribute byte format
            int bright = (this.IsBright(inkLeft) || this.IsBright(inkRight)) ? 64 : 0;
            int l_green = (inkLeft.G > 0 ? 32 : 0);
            int l_red = (inkLeft.R > 0 ? 16 : 0);
            int l_blue = (inkLeft.B > 0 ? 8 : 0);
            int r_green = (inkRight.G > 0 ? 4 : 0);
            int r_red = (inkRight.R > 0 ? 2 : 0);
            int r_blue = (inkRight.B > 0 ? 1 : 0);

            // Check brightness
            bool brightLeft = IsBright(inkLeft);
            bool brightRight = IsBright(inkRight);

            // As in 8xN SB, a black ink adopts the other ink's brightness; e.g. left bright green
            // (0,255,0) beside black gives 64 + 32 = 96.
            if (brightLeft && IsBlack(inkRight))
            {
                brightRight = true;
            }
            else if (brightRight && IsBlack(inkLeft))
            {
                brightLeft = true;
            }

            if (brightLeft != brightRight)
            {
                throw new Exception ("Left and right brightness disagree within mode 4xN SB");
            }

            // Check paper the same
            if (paperLeft != paperRight)
            {
                throw new Exception("Left and right paper colour disagree within mode 4xN SB");
            } 

            int attrByte = bright + l_green + l_red + l_blue + r_green + r_red + r_blue;
            return (byte)attrByte;
        }

        /// <summary>
        /// The left ink shrinks to one bit (bit 6: grey 170 set, black clear) while the right ink
        /// keeps its full 6-bit index in bits 5-0; papers aren't read here.
        /// </summary>
        private byte ConstructAttrByte_4xN_SE(Color inkLeft, Color inkRight)
        {
            // SE = Single Byte
            // 4xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check left ink is white or black (no error checking needed for brightness)
            if (!this.IsWhite(inkLeft) && !this.IsBlack(inkLeft))
            {
                throw new Exception("Invalid left ink colour within mode 4xN SE");
            }

            // For colour ink: check colours correct - RGB 2 bit depth (for right ink only - no error checking needed for brightness)
            if (!this.ValidateBasicColour64(inkRight))
            {
                throw new Exception("Invalid right ink colour within mode 4xN SE");
            }

            int whiteLeft = this.IsBlack(inkLeft) ? 0 : 64;
            int inkRight64 = GetRGBIndex6Bit(inkRight);
            int attrByte = whiteLeft + inkRight64;

            return (byte)attrByte;
        }

        /// <summary>
        /// One byte per colour, each with its own bright bit 6 plus 3-bit index, so ink and paper
        /// brightness needn't agree; e.g. bright cyan ink (0,255,255) gives 64 + 4 + 1 = 69.
        /// </summary>
        private void ConstructAttrBytes_8xN_DB(Color ink, Color paper, out byte attrByte1, out byte attrByte2)
        {
            // DB = Double Byte
            // 8xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check basic colours: no error checking needed for brightness
            if (!this.ValidateBasicColour15(ink))
            {
                throw new Exception("Invalid ink colour within mode 8xN DB");
            }

            if (!this.ValidateBasicColour15(paper))
            {
                throw new Exception("Invalid paper colour within mode 8xN DB");
            }

            int iBright = (this.IsBright(ink)) ? 64 : 0;
            int pBright = (this.IsBright(paper)) ? 64 : 0;

            // Convert bits to flags for byte 1 of mode 8xN DB attribute format
            attrByte1 = (byte)(iBright + GetRGBIndex3Bit(ink));

            // Convert bits to flags for byte 2 of mode 8xN DB attribute format
            attrByte2 = (byte)(pBright + GetRGBIndex3Bit(paper));
        }

        /// <summary>
        /// Byte 1 packs both inks and byte 2 both papers, each as bright in bit 6, left index in
        /// bits 5-3, right in bits 2-0; e.g. left red (170,0,0) and right yellow (170,170,0) inks
        /// give (2 &lt;&lt; 3) + 6 = 22.
        /// </summary>
        private void ConstructAttrBytes_4xN_DB(Color inkLeft, Color paperLeft, Color inkRight, Color paperRight, out byte attrByte1, out byte attrByte2)
        {
            // DB = Double Byte
            // 4xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check basic colours: no error checking needed for brightness
            if (!this.ValidateBasicColour15(inkLeft))
            {
                throw new Exception("Invalid left ink colour within mode 4xN DB");
            }

            if (!this.ValidateBasicColour15(inkRight))
            {
                throw new Exception("Invalid right ink colour within mode 4xN DB");
            }

            if (!this.ValidateBasicColour15(paperLeft))
            {
                throw new Exception("Invalid right paper colour within mode 4xN DB");
            }

            if (!this.ValidateBasicColour15(paperRight))
            {
                throw new Exception("Invalid right paper colour within mode 4xN DB");
            }

            bool brightInkLeft = IsBright(inkLeft);
            bool brightInkRight = IsBright(inkRight);
            bool brightPaperLeft = IsBright(paperLeft);
            bool brightPaperRight = IsBright(paperRight);

            // Each left/right pair shares one bright bit, so it must agree, with black adopting
            // its partner's brightness.
            if (brightInkLeft && IsBlack(inkRight))
            {
                brightInkRight = true;
            }
            else if (brightInkRight && IsBlack(inkLeft))
            {
                brightInkLeft = true;
            }

            if (brightPaperLeft && IsBlack(paperRight))
            {
                brightPaperRight = true;
            }
            else if (brightPaperRight && IsBlack(paperLeft))
            {
                brightPaperLeft = true;
            }

            if (brightInkLeft != brightInkRight)
            {
                throw new Exception("Left and right brightness disagree within mode 4xN DB");
            }

            if (brightPaperLeft != brightPaperRight)
            {
                throw new Exception("Left and right paper colour disagree within mode 4xN DB");
            }

            byte attrLeft1 = (byte)this.GetRGBIndex3Bit(inkLeft);
            byte attrRight1 = (byte)this.GetRGBIndex3Bit(inkRight);
            byte attrLeft2 = (byte)this.GetRGBIndex3Bit(paperLeft);
            byte attrRight2 = (byte)this.GetRGBIndex3Bit(paperRight);

            int bright1 = (brightInkLeft || brightInkRight) ? 64 : 0;
            int bright2 = (brightPaperLeft || brightPaperRight) ? 64 : 0;

            attrByte1 = (byte)(bright1 + (attrLeft1 << 3) + attrRight1);
            attrByte2 = (byte)(bright2 + (attrLeft2 << 3) + attrRight2);
        }

       /// <summary>
       /// No bright bits: each byte is just a 6-bit index, ink in byte 1 and paper in byte 2.
       /// </summary>
       private void ConstructAttrBytes_8xN_DE(Color ink, Color paper, out byte attrByte1, out byte attrByte2)
        {
            // DE = Double Byte
            // 8xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check basic colours 64 bits
            if (!this.ValidateBasicColour64(ink))
            {
                throw new Exception("Invalid ink colour within mode 8xN DE");
            }

            if (!this.ValidateBasicColour64(paper))
            {
                throw new Exception("Invalid paper colour within mode 8xN DE");
            }

            attrByte1 = (byte)GetRGBIndex6Bit(ink);
            attrByte2 = (byte)GetRGBIndex6Bit(paper);
        }

        /// <summary>
        /// Papers must be black; byte 1 takes the right ink's 6-bit index and byte 2 the left
        /// ink's, in that order.
        /// </summary>
        private void ConstructAttrBytes_4xN_DE(Color inkLeft, Color paperLeft, Color inkRight, Color paperRight, out byte attrByte1, out byte attrByte2)
        {
            // DE = Double Byte
            // 4xN file format, for example Mode 8 File Format - First 512 lines of display file

            // Check black colour background 
            if (!this.IsBlack(paperLeft))
            {
                throw new Exception("Invalid left paper colour within mode 4xN DE");
            }
            if (!this.IsBlack(paperRight))
            {
                throw new Exception("Invalid right paper colour within mode 4xN DE");
            }

            // Check basic colours 64 bits
            if (!this.ValidateBasicColour64(inkLeft))
            {
                throw new Exception("Invalid left ink colour within mode 4xN DE");
            }

            if (!this.ValidateBasicColour64(inkRight))
            {
                throw new Exception("Invalid right ink colour within mode 4xN DE");
            }

            attrByte1 = (byte)GetRGBIndex6Bit(inkRight);
            attrByte2 = (byte)GetRGBIndex6Bit(inkLeft);
        }

        /// <summary>
        /// Any channel at 255 marks a colour bright, so (255,0,0) is bright and (170,170,170) is
        /// not.
        /// </summary>
        private bool IsBright(Color color)
        {
            // Brightness means the presence raw RGB of 255
            return (color.R == 255 || color.G == 255 || color.B == 255);
        }

        /// <summary>
        /// Only exact grey 170 counts, so (255,255,255) fails and the SE encoders reject it as
        /// paper or left ink.
        /// </summary>
        private bool IsWhite(Color colour)
        {
            // White means RGB is a greyscale colour with raw RGB of 170
            return (colour.R == 170 && colour.G == 170 && colour.B == 170);
        }

        private bool IsBlack(Color colour)
        {
            // Black means RGB is a greyscale colour with raw RGB of 0
            return (colour.R == 0 && colour.G == 0 && colour.B == 0);
        }

        /// <summary>
        /// Keeps each channel's top two bits (0, 85, 170, 255 become 0..3) and packs green in bits
        /// 5-4, red 3-2, blue 1-0; e.g. (170,255,0) gives 3×16 + 2×4 = 56.
        /// </summary>
        private int GetRGBIndex6Bit(Color c)
        {
            // RGB['G6']['R6']['B6']
            return ((c.G >> 6) << 4) + ((c.R >> 6) << 2) + (c.B >> 6);
        }

        /// <summary>
        /// Keeps one bit per channel, set for 128 or more, so 170 and 255 both read as on; green
        /// goes to bit 2, red bit 1, blue bit 0, e.g. (0,255,255) gives 5.
        /// </summary>
        private int GetRGBIndex3Bit(Color c)
        {
            return ((c.G >> 7) << 2) + ((c.R >> 7) << 1) + (c.B >> 7);
        }

        /// <summary>
        /// Opaque black, alpha 255.
        /// </summary>
        private Color Black()
        {
            return Color.FromArgb(0, 0, 0);
        }     
    }
}
