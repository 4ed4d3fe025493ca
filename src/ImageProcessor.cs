/*
 * Converts a source bitmap into a 256×192 image that uses a reduced palette and at most two
 * colours per attribute cell, and keeps each cell's ink and paper colours. ProcessImage first
 * reduces the colours with one of six GenerateBitmapColours methods, plain or with error
 * diffusion, for 8, 15 or 64 colours. Attributize then scans the reduced image cell by cell: it
 * counts each cell's colours by 6-bit GRB index, picks an ink and a paper, and remaps every pixel
 * in the cell to the nearer of the two. The chosen pairs are stored in m_attrColours, which
 * FetchAttributeColours returns once ProcessImage has run. While it runs, Attributize reads and
 * temporarily changes cellHeight on the shared settings object.
 */
using System;
using System.Drawing;

namespace ImageConverter
{
    public class ImageProcessor
    {
        /// <summary>
        /// Only the top-left 256×192 pixels of the source are processed. The source bitmap must be
        /// at least this size, or GetPixel throws ArgumentOutOfRangeException.
        /// </summary>
        private const int maxPixelsWide = 256;
        private const int maxPixelsHigh = 192;
        /// <summary>
        /// Size of the per-cell colour count arrays: one slot for each 6-bit index from
        /// GetRGBIndex6Bit, which uses 2 bits each for G, R and B.
        /// </summary>
        private const int maxNumberOfColours = 64;

        /// <summary>
        /// Holds the ink (third index 0) and paper (third index 1) of each attribute cell, sized
        /// [192 / cellHeight, 256 / cellWidth, 2] by Attributize. For example, 8x8 cells give
        /// 24×32×2. It is null until the first ProcessImage call.
        /// </summary>
        private Color[, ,] m_attrColours = null;

        /// <summary>
        /// These are positions in the count arrays after Array.Sort has put them in ascending order
        /// of count: 63 holds the most frequent colour, 62 the next and 61 the third.
        /// </summary>
        private const int firstColourIndex = 63;
        private const int secondColourIndex = 62;
        private const int thirdColourIndex = 61;

        private const int inkIndex = 0;
        private const int paperIndex = 1;

        /// <summary>
        /// The settings object is held by reference. Attributize changes its cellHeight during a
        /// run, so anything else holding the same object sees that change until it is restored.
        /// </summary>
        private ConversionSettings m_settings = null;
        private Bitmap m_originalBitmap = null;

        #region Constructors, Destructors

        /// <summary>
        /// Only keeps the references; no processing happens until ProcessImage is called.
        /// </summary>
        public ImageProcessor(ConversionSettings settings, Bitmap originalBitmap)
        {
            m_settings = settings;
            m_originalBitmap = originalBitmap;
        }

        /// <summary>
        /// The finaliser disposes the source bitmap, so the bitmap passed to the constructor must
        /// not be used after this processor has been collected.
        /// </summary>
        ~ImageProcessor()
        {
            m_originalBitmap.Dispose();
        }
        #endregion
        #region Methods

        /// <summary>
        /// Runs the two stages in order: colour reduction, then attributization. Any
        /// numberOfColours other than 15 or 64 takes the 8-colour path. The intermediate bitmap is
        /// disposed here, and the returned bitmap belongs to the caller.
        /// </summary>
        public Bitmap ProcessImage()
        {            
            Bitmap reducedColourBitmap = null;
            Bitmap attributizedBitmap = null;

            if (m_settings.dithered)
            {
                switch (m_settings.numberOfColours)
                {
                    default: reducedColourBitmap = GenerateBitmapColours8Dithered(); break;
                    case 15: reducedColourBitmap = GenerateBitmapColours15Dithered(); break;
                    case 64: reducedColourBitmap = GenerateBitmapColours64Dithered(); break;
                }                
            }
            else
            {
                switch (m_settings.numberOfColours)
                {
                    default: reducedColourBitmap = GenerateBitmapColours8(); break;
                    case 15: reducedColourBitmap = GenerateBitmapColours15(); break;
                    case 64: reducedColourBitmap = GenerateBitmapColours64(); break;
                }
            }

            // Attributize works on its own copy of this bitmap, so the reduced bitmap can be
            // disposed straight after the call.
            attributizedBitmap = Attributize(reducedColourBitmap);
            reducedColourBitmap.Dispose();

            return attributizedBitmap;
        }

        /// <summary>
        /// Returns the live array, not a copy, so changes made by the caller alter this processor's
        /// data. Returns null if ProcessImage has not run.
        /// </summary>
        public Color[,,] FetchAttributeColours()
        {
            return m_attrColours;
        }

        /// <summary>
        /// Maps each channel to 0 or 170 by its top bit, giving 8 colours. Pixels are read from the
        /// untouched source and written into a copy, so no pixel affects another.
        /// </summary>
        private Bitmap GenerateBitmapColours8()
        {
            Color actualColour;
            Color adjustedColour;

            Bitmap bmp = new Bitmap(m_originalBitmap);

            for (int y = 0; y < maxPixelsHigh; y++)
            {
                for (int x = 0; x < maxPixelsWide; x++)
                {
                    // Get original pixel colour from source bitmap
                    actualColour = m_originalBitmap.GetPixel(x, y);

                    // Calculate new colour
                    adjustedColour = FindNearestColour8(actualColour);

                    // Update output bitmap                    
                    bmp.SetPixel(x, y, adjustedColour);
                }                
            }
            return bmp;
        }

        /// <summary>
        /// Works in two steps per pixel: quantise to the 64-colour grid, then pick the nearest of
        /// 15 colours. Example: (200, 100, 30) becomes (255, 85, 0), and its nearest of the 15 is
        /// (255, 0, 0) at squared distance 7225.
        /// </summary>
        private Bitmap GenerateBitmapColours15()
        {
            Color actualColour;
            Color adjustedColour;
            Color nearestNormalColour;

            Bitmap bmp = new Bitmap(m_originalBitmap);

            for (int y = 0; y < maxPixelsHigh; y++)
            {
                for (int x = 0; x < maxPixelsWide; x++)
                {
                    actualColour = m_originalBitmap.GetPixel(x, y);

                    adjustedColour = FindNearestColour64(actualColour);

                    nearestNormalColour = FindNearestColour15(adjustedColour);                    

                    bmp.SetPixel(x, y, nearestNormalColour);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Keeps the top two bits of each channel, scaled by 85, so every channel becomes 0, 85,
        /// 170 or 255.
        /// </summary>
        private Bitmap GenerateBitmapColours64()
        {
            Color actualColour;
            Color adjustedColour;

            Bitmap bmp = new Bitmap(m_originalBitmap);

            for (int y = 0; y < maxPixelsHigh; y++)
            {
                for (int x = 0; x < maxPixelsWide; x++)
                {
                    actualColour = m_originalBitmap.GetPixel(x, y);

                    adjustedColour = FindNearestColour64(actualColour);
                    
                    bmp.SetPixel(x, y, adjustedColour);
                }                
            }
            return bmp;
        }

        /// <summary>
        /// Visits cells left to right along each row of cells, then moves down. Every change is
        /// written into one working copy, so a later cell can repaint pixels of its left neighbour,
        /// and later cells see those repainted pixels. For each cell it counts colours, sorts them
        /// by frequency and breaks some ties by luminance. It then applies the black/white
        /// constraint selected by cell width, encoding size and colour count, and in one mode
        /// adjusts ink/paper brightness against the left neighbour. Finally it snaps each pixel to
        /// ink or paper.
        /// </summary>
        private Bitmap Attributize(Bitmap reducedColourbmp)
        {
            Color tmpActualColour;
            Color tmpAdjustedColour;

            int[] tmpColourCount;
            int[] tmpColourIndex;

            int tmpIndex;

            int tmpY;
            int tmpPasses;

            int tmpX;

            int tmpAttrRow;
            int tmpAttrCol;

            bool tmpIsInkColumn;

            bool tmpForceBlackWhite;

            // Set starting values
            tmpIndex = m_settings.numberOfColours;

            // Bitmap from which calculations  are done, it is modified as each colour 
            // is calculated so that the next attribute's ink and paper colours take into
            // account all previously processed attribute ink and paper colours.
            Bitmap tmpAttributizedBmp = new Bitmap(reducedColourbmp);

            // Set if an attribute area's colour will be constrained to black/white due to the attribute settings
            tmpForceBlackWhite = false;

            // Sets tmpIndex to choose a black/white constraint mode. It becomes 1 when cells are 4
            // wide and either encodingSize is 1, or encodingSize is 2 with 64 colours. It becomes
            // 2 when cells are 8 wide with encodingSize 1 and 64 colours. All other settings keep
            // tmpIndex at numberOfColours, which skips the constraint block below for 8, 15 and
            // 64.
            if ((m_settings.cellWidth == 4) &&
                ((m_settings.encodingSize == 1) || ((m_settings.encodingSize == 2) && (m_settings.numberOfColours == 64))))
                {
                tmpIndex = 1;
                // Only with 4-wide cells, encodingSize 1 and 64 colours is the ink in even
                // attribute columns also snapped to black or White().
                if ((m_settings.encodingSize == 1) && (m_settings.numberOfColours == 64))
                {
                    tmpForceBlackWhite = true;
                }
                
            }
            else if (((m_settings.cellWidth == 8) && (m_settings.encodingSize == 1) && (m_settings.numberOfColours == 64)))
            {
                tmpIndex = 2;
            }

            // For varying pixel scroll options, each attribute colours for each offset
            // In 8x8 mode we need within each area the colour mapped to point + colour
            // In 8x4 mode we need within each area the colour mapped to point + 2 colours to accomidate
            // a single encoding size but true 4x8 cell size.  Three colours are figured out but two are
            // mixes of the original.
            m_attrColours = new Color[maxPixelsHigh / m_settings.cellHeight, maxPixelsWide / m_settings.cellWidth, 2];

            // Counts the rows of cells already done and serves as the row index into
            // m_attrColours. It stops matching tmpY / cellHeight once cellHeight switches to 2 at
            // pixel row 128.
            tmpPasses = 0;

            // First, calculate attribute colours
            for (tmpY = 0; tmpY < maxPixelsHigh; tmpY += m_settings.cellHeight)
            {
                // With cellHeight 1 and encodingSize 2, pixel rows 0–127 use 1-high cells and rows
                // 128–191 use 2-high cells. The loop step reads cellHeight on every pass, so it
                // makes 128 + 32 = 160 passes, and rows 160–191 of m_attrColours are never
                // written.
                if ((tmpY == 128) && (m_settings.cellHeight == 1) && (m_settings.encodingSize == 2))
                {
                    m_settings.cellHeight = 2;
                }

                // tmpFindBright is reset for each row of cells and recomputed only at 8-pixel
                // boundaries. With 4-wide cells, the second cell of each 8-pixel pair therefore
                // reuses the first cell's decision.
                tmpX = 0;
                bool tmpFindBright = false;

                while (tmpX < maxPixelsWide)
                {
                    // Calculate row and column of current attributes
                    tmpAttrRow = tmpPasses;
                    // Even attribute columns count as ink columns. With 4-wide cells, each 8-pixel
                    // span holds one even and one odd column.
                    tmpAttrCol = tmpX / m_settings.cellWidth;

                    tmpIsInkColumn = (tmpAttrCol % 2 == 0);

                    // Initialise arrays to hold colour indexes and corresponding number of occurences in attribute area
                    // Only need area count for colours retained for this attribute
                    tmpColourCount = new int [maxNumberOfColours];
                    // Each cell starts with all counts at zero and the identity mapping from
                    // position to index. After sorting, tmpColourIndex[p] names the colour with
                    // the p-th smallest count.
                    tmpColourIndex = new int [maxNumberOfColours];

                    for (int tmpColourNumber = 0; tmpColourNumber < maxNumberOfColours; tmpColourNumber ++)
                    {
                        tmpColourIndex[tmpColourNumber] = tmpColourNumber;
                        tmpColourCount[tmpColourNumber] = 0;
                    }

                    // If we have 15/2: 0, 1, and 1/2.  We need to count the colours once we calculate them
                    // as well as set colours in pairs of 8 horizontial by 4 vertical.  This is to accomidate the
                    // ULA over flow issue, which affects this mode.  So the data is encoded in 8 x 4 format,
                    // (larger than 8x8, allowing a full screen of data).

                    if ((m_settings.numberOfColours == 15) && (m_settings.encodingSize == 1) && (tmpX % 8 == 0))
                    {
                        // tmpX is a multiple of 8 here, so tmpStartX equals tmpX. The bright count
                        // always covers 8 pixels, even when cells are 4 wide.
                        int tmpStartX = tmpX - (tmpX % 8);
                        int tmpEndX = tmpStartX + 8;

                        bool tmpFoundBlackColour = false;

                        // Only in 15-colour mode with encodingSize 1: decides whether this
                        // 8-pixel-wide span is treated as bright or dull when its colours are
                        // counted.
                        int tmpBrightColourCount = CountBrightColours(m_settings.numberOfColours,
                                            tmpY, tmpY + m_settings.cellHeight,
                                            tmpStartX, tmpEndX,
                                            ref tmpAttributizedBmp, ref tmpFoundBlackColour);

                        if (tmpFoundBlackColour)
                        {
                            // When the span contains pure black, a single bright pixel is enough
                            // to make it bright.
                            tmpFindBright = (tmpBrightColourCount > 0);
                        }
                        else
                        {
                            // Without black, bright pixels must exceed half the cell's area. For
                            // 8x8 cells that means more than 32 of the 64 pixels counted.
                            tmpFindBright = tmpBrightColourCount > (m_settings.cellHeight * m_settings.cellWidth / 2);
                        }

                    }


                    // Count number of colour instances in attribute area
                    CountAttributeColours(tmpY, tmpY + m_settings.cellHeight,
                                                tmpX, tmpX + m_settings.cellWidth,
                                                ref tmpAttributizedBmp, tmpFindBright, ref tmpColourCount);



                    // Sort colours occurences from most frequent to least
                    Array.Sort(tmpColourCount, tmpColourIndex);


                    // Must ensure that ink and paper are different GRB masks,
                    // otherwise they will be odd/even dither patterns, (undesirable).

                    if (tmpColourCount[secondColourIndex] == 0)
                    {
                        // Only one colour is present in the cell, so the paper defaults to black
                        // (index 0) with a nominal count of 1.
                        tmpColourCount[secondColourIndex] = 1;
                        tmpColourIndex[secondColourIndex] = 0;
                    }
                    else if ((tmpColourCount[firstColourIndex] != tmpColourCount[secondColourIndex]) ||
                             (tmpColourCount[thirdColourIndex] != 0))
                    {
                        // If all three non-black colours are equal, it will pick first two
                        // in search order, (G, R, B, combinations) which could be an odd/even mix, undesirable.
                        //
                        // If two are the same, it will pick the first one but if it is odd/even, it 
                        // will cause an o/e dither, again undesirable.

                        if (tmpColourCount[firstColourIndex] == tmpColourCount[secondColourIndex] &&
                            tmpColourCount[secondColourIndex] == tmpColourCount[thirdColourIndex])
                        {
                            // Select colours most similar, i.e. closest to shade of grey.  
                            SelectMostSimiliarColours(ref tmpColourIndex, ref tmpColourCount);
                        }
                        else if (tmpColourCount[firstColourIndex] == tmpColourCount[secondColourIndex] ||
                                tmpColourCount[secondColourIndex] == tmpColourCount[thirdColourIndex])
                        {
                            // Reached only when the top count is unique and the second and third
                            // counts tie. When the top two tie but the third differs, the sorted
                            // order is kept. The outer test also skips the case of exactly two
                            // colours with equal counts. Array.Sort is not stable, so the order
                            // among equal counts is not the original index order.
                            if ((tmpColourCount[firstColourIndex] != tmpColourCount[secondColourIndex]) && 
                                (tmpColourCount[secondColourIndex] == tmpColourCount[thirdColourIndex]))
                            {
                                // Select second colour with value closest to average of G, R, and B.
                                SelectAverageSecondColour(ref tmpColourIndex, ref tmpColourCount);
                            }
                        }
                    }


                    // Convert the most popular one or two colours to black and/or white
                    if (tmpIndex <= 2)
                    {
                        // Mode 1 always ends with a black paper. If black was the most frequent
                        // colour and another colour exists, that other colour becomes the ink.
                        if (tmpIndex == 1)
                        {
                            if ((tmpColourIndex[firstColourIndex] == 0) && (tmpColourCount[secondColourIndex] != 0))
                            { 
                                tmpColourIndex[firstColourIndex] = tmpColourIndex[secondColourIndex];
                                tmpColourCount[firstColourIndex] = tmpColourCount[secondColourIndex];
                            }

                            tmpColourIndex[secondColourIndex] = 0;
                            tmpColourCount[secondColourIndex] = 1;

                            // In ink columns the ink is then snapped to black or White() by
                            // FindNearestColour, leaving those cells black/white only.
                            if (tmpForceBlackWhite)
                            {
                                if (tmpIsInkColumn)
                                {
                                    
                                    SetClosestBlackWhiteColour(ref tmpColourIndex[firstColourIndex], 2);
                                    tmpColourIndex[secondColourIndex] = 0;
                                    tmpColourCount[secondColourIndex] = 1;
                                }
                            }
                        }
                        else
                        {
                            // Mode 2 arranges the pair so that the paper is index 0 (black) or 42
                            // (White(), which GetColour maps to 170,170,170) and the ink holds the
                            // other colour. Example: black then red are swapped, giving red ink on
                            // black paper. With red then green, green is snapped to black or
                            // White().
                            if (tmpColourCount[secondColourIndex] > 0)
                            {
                                bool tmpSwap;

                                tmpSwap = false;

                                // && binds tighter than ||, so the third test means: first is
                                // black or White(), or second is neither. Checked case by case,
                                // all three branches leave index 0 or 42 at position 62.
                                if ((tmpColourIndex[firstColourIndex] == 0)  && (tmpColourIndex[secondColourIndex] != 42))
                                {
                                    // Bright
                                    tmpSwap = true;
                                }
                                else if ((tmpColourIndex[firstColourIndex] == 42)  && (tmpColourIndex[secondColourIndex] != 0))
                                {
                                    // Dull
                                    tmpSwap = true;
                                }
                                else if ((tmpColourIndex[firstColourIndex] == 0) || (tmpColourIndex[firstColourIndex] == 42) ||
                                         (tmpColourIndex[secondColourIndex] != 0) && (tmpColourIndex[secondColourIndex] != 42))
                                {
                                    // Bright
                                    SetClosestBlackWhiteColour(ref tmpColourIndex[secondColourIndex], m_settings.numberOfColours);
                                }

                                // The counts move with their indices so each index stays paired
                                // with its own count.
                                if (tmpSwap)
                                {
                                    int tmpTemp;
                                    tmpTemp = tmpColourIndex[firstColourIndex];
                                    tmpColourIndex[firstColourIndex] = tmpColourIndex[secondColourIndex];
                                    tmpColourIndex[secondColourIndex] = tmpTemp;

                                    tmpTemp = tmpColourCount[firstColourIndex];
                                    tmpColourCount[firstColourIndex] = tmpColourCount[secondColourIndex];
                                    tmpColourCount[secondColourIndex] = tmpTemp;
                                }
                            }
                            else
                            {
                                // With no second colour, the paper defaults to black.
                                tmpColourIndex[secondColourIndex] = 0;
                                tmpColourCount[secondColourIndex] = 1;
                            }
                        }
                    }

                    // GetColour turns the chosen 6-bit indices back into RGB, using the levels 0,
                    // 85, 170 and 255.
                    Color tmpInkColour = GetColour(tmpColourIndex[firstColourIndex]);
                    Color tmpPaperColour = GetColour(tmpColourIndex[secondColourIndex]);


                    // Constrain the colour of an attribute with respect to its neighbours, to avoid clashes
                    Color tmpInkColourNeighbourLeft = tmpInkColour;
                    Color tmpPaperColourNeighbourLeft = tmpPaperColour;

                    // These are set only when the left neighbour's colour is changed. They trigger
                    // repainting of its pixels and an update of its stored colours below.
                    bool tmpLeftInkClash = false;
                    bool tmpLeftPaperClash = false;

                    // For 15/2 mode only, fix the neighbour problem for 4x8 cells for valid 8x8 output
                    if ((m_settings.numberOfColours == 15) && (m_settings.encodingSize == 2) &&                        
                        (m_settings.cellWidth == 4) && (!tmpIsInkColumn))
                    {                        
                        // Can (always?) assume there is a valid attribute to the left of the current one
                        tmpInkColourNeighbourLeft = m_attrColours[tmpAttrRow, tmpAttrCol - 1, 0];
                        // An odd column always has a left neighbour at tmpAttrCol − 1, and that
                        // neighbour was written earlier in the same row pass, because columns are
                        // visited left to right starting at 0.
                        tmpPaperColourNeighbourLeft = m_attrColours[tmpAttrRow, tmpAttrCol - 1, 1];
                        // IsBrightOrBlack groups black with bright colours, so a mismatch means
                        // one side is dull and the other is bright or black. Ink is moved toward
                        // bright. If this ink is not bright it is brightened (MakeBright leaves
                        // black unchanged); otherwise the left ink is brightened. Example: ink
                        // (170,0,0) next to left ink (0,255,0) becomes (255,0,0).
                        if (IsBrightOrBlack(tmpInkColour) != IsBrightOrBlack(tmpInkColourNeighbourLeft))
                        {
                            // The ULA overflow bug will mean that if the ink colour will cause a clash
                            // with the previous ink colour, we need to change one of them and set the bool flag.

                            if (!IsBright(tmpInkColour))
                            {
                                // Make this one color brighter
                                tmpInkColour = MakeBright(tmpInkColour);
                            }
                            else
                            {
                                // Make previous ink colour brighter
                                tmpInkColourNeighbourLeft = MakeBright(tmpInkColourNeighbourLeft);
                                tmpLeftInkClash = true;
                            }
                        }

                        // Paper is moved toward dull: a bright paper here is dulled, otherwise the
                        // left paper is dulled. Example: paper (0,0,255) next to left paper
                        // (0,0,170) becomes (0,0,170).
                        if (IsBrightOrBlack(tmpPaperColour) != IsBrightOrBlack(tmpPaperColourNeighbourLeft))
                        {
                            // The ULA overflow bug will mean that if the paper colour will cause a clash
                            // with the previous paper colour, we need to change one of them and set the bool flag.

                            if (IsBright(tmpPaperColour))
                            {
                                // Make this one color duller
                                tmpPaperColour = MakeDull(tmpPaperColour);
                            }
                            else
                            {
                                // Make previous paper colour duller
                                tmpPaperColourNeighbourLeft = MakeDull(tmpPaperColourNeighbourLeft);
                                tmpLeftPaperClash = true;
                            }
                        }
                    }

                    // Now, set the colours for each pixel in the attribute area
                    for (int y = tmpY; y < tmpY + m_settings.cellHeight; y++)
                    {

                        for (int x = tmpX; x < tmpX + m_settings.cellWidth; x++)
                        {
                            tmpActualColour = tmpAttributizedBmp.GetPixel(x, y);

                            // Ink is passed as c1 and paper as c2, so ink wins unless paper is
                            // strictly nearer under FindNearestColour's offset rule.
                            tmpAdjustedColour = FindNearestColour(tmpActualColour, tmpInkColour, tmpPaperColour);

                            tmpAttributizedBmp.SetPixel(x, y, tmpAdjustedColour);                            

                        }

                        // Leftward clashes need to make sure overlapping pixels are not part of new region on right.
                        if ((tmpLeftInkClash) || (tmpLeftPaperClash))
                        {
                            // For each pixel row, the left cell's pixels that still equal its
                            // stored ink or paper are repainted with the adjusted colour; pixels
                            // matching neither are left alone. This must run before m_attrColours
                            // is updated below, because the old stored colours are what identify
                            // the pixels.
                            Color tmpLeftAttrInkColour = m_attrColours[tmpAttrRow, tmpAttrCol - 1, 0];
                            Color tmpLeftAttrPaperColour = m_attrColours[tmpAttrRow, tmpAttrCol - 1, 1];

                            // Cannot have overlapping pixels
                            for (int x = tmpX - m_settings.cellWidth; x < tmpX; x++)
                            {
                                Color tmpPixelColour = tmpAttributizedBmp.GetPixel(x,y);

                                if (tmpPixelColour == tmpLeftAttrInkColour)
                                {
                                    tmpAttributizedBmp.SetPixel(x, y, tmpInkColourNeighbourLeft);

                                }
                                else if (tmpPixelColour == tmpLeftAttrPaperColour)
                                {
                                    tmpAttributizedBmp.SetPixel(x, y, tmpPaperColourNeighbourLeft);
                                }
                            }
                        }
                    }

                    // Update the left neighbour attribute's ink and paper colours
                    // due to any clash change
                    if (tmpLeftInkClash)
                    {
                        // Stored only after every pixel row has been repainted. Writing it earlier
                        // would make the matching above look for the new colours.
                        m_attrColours[tmpAttrRow, tmpAttrCol - 1, 0] = tmpInkColourNeighbourLeft;
                    }

                    if (tmpLeftPaperClash)
                    {
                        m_attrColours[tmpAttrRow, tmpAttrCol - 1, 1] = tmpPaperColourNeighbourLeft;
                    }

                    // Record the new attribute's ink and paper colours
                    m_attrColours[tmpAttrRow, tmpAttrCol, 0] = tmpInkColour;
                    m_attrColours[tmpAttrRow, tmpAttrCol, 1] = tmpPaperColour;

                    tmpX += m_settings.cellWidth;

                } // While

                // Advances the m_attrColours row once per row of cells, whatever the cell height.
                tmpPasses ++;

            } // For loop

            // Give the caller back the cell height of 1 that was changed to 2 from row 128 on
            if ((m_settings.cellHeight == 2) && (m_attrColours.GetLength(0) == maxPixelsHigh))
            {
                // The array has 192 rows only when it was sized with cellHeight 1. That tells a
                // height switched to 2 apart from one configured as 2.
                m_settings.cellHeight = 1;
            }

            return tmpAttributizedBmp;
        }

        /// <summary>
        /// Turns each 170 channel into 255 and leaves 0, 85 and 255 unchanged. Example: (170, 0,
        /// 170) becomes (255, 0, 255).
        /// </summary>
        private Color MakeBright(Color colour)
        {
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;

            if (r == 170)
            {
                r = 255;
            }
            if (g == 170)
            {
                g = 255;
            }
            if (b == 170)
            {
                b = 255;
            }
            
            return Color.FromArgb(r, g, b);
        }


        /// <summary>
        /// Inverse of MakeBright: each 255 channel becomes 170. Example: (255, 255, 0) becomes
        /// (170, 170, 0).
        /// </summary>
        private Color MakeDull(Color colour)
        {
            byte r = colour.R;
            byte g = colour.G;
            byte b = colour.B;

            if (r == 255)
            {
                r = 170;
            }
            if (g == 255)
            {
                g = 170;
            }
            if (b == 255)
            {
                b = 170;
            }

            return Color.FromArgb(r, g, b);
        }


        /// <summary>
        /// Counts the pixels in the rectangle that have any channel at 255, and reports through
        /// blackColour whether any pixel is pure black. For colour counts other than 15 it scans
        /// nothing and returns 0 with blackColour false.
        /// </summary>
        private int CountBrightColours(int numberOfColours, int startY, int endY, int startX, int endX, ref Bitmap attributizedBmp, ref bool blackColour)
        {
            int count = 0;

            blackColour = false;

            if (numberOfColours == 15)
            {
                for (int y = startY; y < endY; y++)
                {
                    for (int x = startX; x < endX; x++)
                    {
                        Color c = attributizedBmp.GetPixel(x, y);
                        if (IsBright(c))
                        {
                            count++;
                        }

                        if ((c.R == 0) && (c.G == 0) && (c.B == 0))
                        {
                            blackColour = true;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Any channel at 255 counts as bright, so mixed colours from the 64-colour grid such as
        /// (255, 85, 0) count as well.
        /// </summary>
        private bool IsBright(Color colour)
        {
            return ((colour.R == 255) || (colour.G == 255) || (colour.B == 255));
        }


        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as: bright, or all three channels zero.
        /// </summary>
        private bool IsBrightOrBlack(Color colour)
        {
            return (IsBright(colour) || (colour.R == 0) && (colour.G == 0) && (colour.B == 0));
        }

        /// <summary>
        /// Adds one to colourCount at the 6-bit index of each pixel in the rectangle. In 15-colour,
        /// encodingSize 1 mode, channel levels are first merged to the span's brightness (170 to
        /// 255 when bright, 255 to 170 when dull), so the bright and dull forms of a colour share
        /// one count. Example: in a dull span, pixel (255, 0, 255) becomes (170, 0, 170), which is
        /// index 0 + 8 + 2 = 10.
        /// </summary>
        private void CountAttributeColours(int startY, int endY, int startX, int endX,
            ref Bitmap attributizedBmp, bool brightAttribute, ref int[] colourCount)
        {
            int r;
            int g;
            int b;

            for (int y = startY; y < endY; y++)
            {
                for (int x = startX; x < endX; x++)
                {
                    Color colour = attributizedBmp.GetPixel(x, y);
                    r = colour.R;
                    g = colour.G;
                    b = colour.B;

                    if ((m_settings.numberOfColours == 15) && (m_settings.encodingSize == 1))
                    {
                        if (brightAttribute)
                        {
                            r = colour.R;
                            if (r == 170)
                            {
                                r = 255;
                            }
                            g = colour.G;
                            if (g == 170)
                            {
                                g = 255;
                            }
                            b = colour.B;
                            if (b == 170)
                            {
                                b = 255;
                            }
                        }
                        else
                        {
                            r = colour.R;
                            if (r == 255)
                            {
                                r = 170;
                            }
                            g = colour.G;
                            if (g == 255)
                            {
                                g = 170;
                            }
                            b = colour.B;
                            if (b == 255)
                            {
                                b = 170;
                            }                           
                        }                        
                    }

                    colour = Color.FromArgb(r, g, b);

                    // Only the top two bits of each channel matter for the index, so any colour is
                    // counted, not just palette colours.
                    colourCount[GetRGBIndex6Bit(colour)]++;
                }
            }
        }

        /// <summary>
        /// Called when the three most frequent counts tie. It walks down from position 63 through
        /// every colour sharing the top count and computes each one's integer luminance (587 G +
        /// 299 R + 114 B) / 1000 and their mean. It then puts the colour nearest the mean at 63 and
        /// the runner-up at 62. Example: tied luminances 50, 100, 150 (mean 100) give 100 first and
        /// 50 second. 150 does not replace 50, because only a strictly smaller distance replaces
        /// the runner-up.
        /// </summary>
        private void SelectMostSimiliarColours(ref int[] colourIndex, ref int[] colourCount)
        {
            int low = 195076;   // Higher than 255^2+255^2+255^2
            int lastLow = 195076;
            int lastLowIndex = 0;
            int lastLowPosition = 0;

            int averageGRB = 0;
            int first = 0;
            int firstPosition = 0;
            int last = 0;
            int count = 0;

            // Start by calculating the average GRB of the set of colours
            for (int index = firstColourIndex; index > 0; index --)
            {
                if (colourCount[index] != colourCount[firstColourIndex])
                {
                    break;
                }

                // Compute pseudo greyscale using luminance factors for RGB
                Color colour = GetColour(colourIndex[index]);
                int tmpGRB = ((587 * colour.G) + (299 * colour.R) + (114 * colour.B)) / 1000;    
            
                last += tmpGRB;
                count ++;
            }

            // count is at least 1, because position 63 always matches its own count, so this never
            // divides by zero.
            averageGRB = last / count;


            for (int index = firstColourIndex; index > 0; index --)
            {
                if (colourCount[index] != colourCount[firstColourIndex])
                {
                    break;
                }

                // Compute pseudo greyscale using luminance factors for RGB
                Color colour = GetColour(colourIndex[index]);
                int tmpGRB = ((587 * colour.G) + (299 * colour.R) + (114 * colour.B)) / 1000;
    

                int diff = tmpGRB - averageGRB;
                int diff2 = diff * diff;

                if (diff2 < low)
                {
                    // When a new best is found, the old best becomes the runner-up if it beat the
                    // old runner-up. The first candidate sets only the best, because low and
                    // lastLow start equal.
                    if (low < lastLow)
                    {
                        lastLow = low;
                        lastLowIndex = first;
                        lastLowPosition = firstPosition;
                    }

                    low = diff2;
                    first = colourIndex[index];
                    firstPosition = index;
                }
                else
                {
                    if (diff2 < lastLow)
                    {
                        lastLow = diff2;
                        lastLowIndex = colourIndex[index];
                        lastLowPosition = index;
                    }
                }
            }
                
            colourCount[firstColourIndex] = colourCount[firstPosition];
            colourIndex[firstColourIndex] = first;

            colourCount[secondColourIndex] = colourCount[lastLowPosition];
            colourIndex[secondColourIndex] = lastLowIndex;
        }

        /// <summary>
        /// Called when the second and third counts tie below a unique top count. Among all colours
        /// sharing the second-place count, it puts at position 62 the one whose luminance is
        /// nearest the most frequent colour's. On equal distance, the one found first, nearest
        /// position 62, wins.
        /// </summary>
        private void SelectAverageSecondColour(ref int[] colourIndex, ref int[] colourCount)
        {
            int low = 195076;   // Higher than 255^2+255^2+255^2
            int lastLowIndex = 0;
            int lastLowPosition = 0;

            // The walk stops at the first differing count, so only the tie group at second place
            // is searched and position 63 is never a candidate.
            for (int index = secondColourIndex; index > 0; index --)
            {
                if (colourCount[index] != colourCount[secondColourIndex])
                {
                    break;
                }

                // Compute pseudo greyscale using luminance factors for RGB
                Color colour = GetColour(colourIndex[firstColourIndex]);
                int firstGRB = ((587 * colour.G) + (299 * colour.R) + (114 * colour.B)) / 1000;

                colour = GetColour(colourIndex[index]);
                int tmpGRB = ((587 * colour.G) + (299 * colour.R) + (114 * colour.B)) / 1000;

                int diff = tmpGRB - firstGRB;
                int diff2 = diff * diff;

                if (diff2 < low)
                {
                    low = diff2;
                    lastLowIndex = colourIndex[index];
                    lastLowPosition = index;
                }
            }

            colourCount[secondColourIndex] = colourCount[lastLowPosition];
            colourIndex[secondColourIndex] = lastLowIndex;
        }

        /// <summary>
        /// Replaces a 6-bit index with the index of Black() (0) or White() (42), whichever
        /// FindNearestColour picks. Example: index 21 is (85, 85, 85), which snaps to black at
        /// distance 12288 against 33708.
        /// </summary>
        private void SetClosestBlackWhiteColour(ref int colourIndex, int numberOfColours)
        {
            Color actualColour = GetColour(colourIndex);

            Color newColour = FindNearestColour(actualColour, White(), Black());

            colourIndex = GetRGBIndex6Bit(newColour);
        }



        /// <summary>
        /// Compares squared distances to c1 and c2 after adding aggression to each of their
        /// channels. For grey inputs this moves the black/White() split from 85 to 106 per channel.
        /// c1 wins unless c2 is strictly nearer. On an exact tie, c2 is chosen only if the summed
        /// squares of the channels where the input exceeds the candidate + aggression are larger
        /// for c2. Example with c1 = White() and c2 = Black(): (100,100,100) gives 24843 against
        /// 18723, so black; (120,120,120) gives 15123 against 29403, so white.
        /// </summary>
        private Color FindNearestColour(Color requiredColour, Color c1, Color c2)
        {        
            int aggression = 21;            

            int redDiff1 = requiredColour.R - (c1.R + aggression);
            int greenDiff1 = requiredColour.G - (c1.G + aggression);
            int blueDiff1 = requiredColour.B - (c1.B + aggression);

            float actualGRBDistance1 = (redDiff1 * redDiff1) + (greenDiff1 * greenDiff1) + (blueDiff1 * blueDiff1);

            float actualDist1 = (redDiff1 > 0 ? redDiff1 : 0) * redDiff1 + (greenDiff1 > 0 ? greenDiff1 : 0) * greenDiff1 + (blueDiff1 > 0 ? blueDiff1 : 0) * blueDiff1;

            Color nearestColour = c1;


            int redDiff2 = requiredColour.R - (c2.R + aggression);
            int greenDiff2 = requiredColour.G - (c2.G + aggression);
            int blueDiff2 = requiredColour.B - (c2.B + aggression);

            float actualGRBDist2 = (redDiff2 * redDiff2) + (greenDiff2 * greenDiff2) + (blueDiff2 * blueDiff2);

            float actualDist2 = (redDiff2 > 0 ? redDiff2 : 0) * redDiff2 + (greenDiff2 > 0 ? greenDiff2 : 0) * greenDiff2 + (blueDiff2 > 0 ? blueDiff2 : 0) * blueDiff2;



            if (actualGRBDist2 == actualGRBDistance1)
            {
                if (actualDist2 > actualDist1)
                {
                    nearestColour = c2;
                }
                else
                {
                    nearestColour = c1;
                }
            }
            else if (actualGRBDist2 < actualGRBDistance1)
            {
                nearestColour = c2;
            }

            

            return nearestColour;
        }

        /// <summary>
        /// Example: channel 100 becomes 1 × 85 = 85, and channel 200 becomes 3 × 85 = 255.
        /// </summary>
        private Color FindNearestColour64(Color actualColour)
        {
            int red = GetPixelValue64(actualColour.R);
            int green = GetPixelValue64(actualColour.G);
            int blue = GetPixelValue64(actualColour.B);

            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Tests 15 candidates built from the loop index: bit 2 is green, bit 1 red and bit 0 blue,
        /// at level 170 for indices 0–7 and 255 for 9–15. Index 8 is skipped because it would give
        /// black a second time. The smallest squared distance wins and ties keep the earlier
        /// candidate. Example: (200, 200, 0) maps to (170, 170, 0) at 1800 rather than (255, 255,
        /// 0) at 6050.
        /// </summary>
        private Color FindNearestColour15(Color actualColour)
        {
            Color nearestColour = Black();
            float minDistance = 195076;
            int r;
            int g;
            int b;
            int redDiff;

            int range = 0;

            for (int index = 0; index < 16; index++)
            {
                if (index != 8)
                {
                    range = 0;

                    int colourByte;

                    if (index >= 8)
                    {
                        colourByte = 255;
                    }
                    else
                    {
                        colourByte = 170;
                    }

                    int pseudoGreen = (index & 4) >> 2;
                    int pseudoRed = (index & 2) >> 1;
                    int pseudoBlue = (index & 1) >> 0;

                    pseudoGreen = colourByte * pseudoGreen;
                    pseudoRed = colourByte * pseudoRed;
                    pseudoBlue = colourByte * pseudoBlue;

                    Color tmpColour = Color.FromArgb(pseudoRed, pseudoGreen, pseudoBlue);


                    r = actualColour.R;
                    g = actualColour.G;
                    b = actualColour.B;

                    redDiff = r - (pseudoRed + range);
                    int greenDiff = g - (pseudoGreen + range);
                    int blueDiff = b - (pseudoBlue + range);

                    int distance = redDiff * redDiff + greenDiff * greenDiff + blueDiff * blueDiff;

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestColour = tmpColour;
                    }
                }                
            }

            return nearestColour;
        }

        /// <summary>
        /// Example: channel 200 becomes 170 and channel 100 becomes 0.
        /// </summary>
        private Color FindNearestColour8(Color actualColour)
        {
            int red = GetPixelValue8(actualColour.R);
            int green = GetPixelValue8(actualColour.G);
            int blue = GetPixelValue8(actualColour.B);

            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Packs the top two bits of each channel, in G, R, B order, into 0–63. Example: R 170, G
        /// 255, B 0 gives 3·16 + 2·4 + 0 = 56.
        /// </summary>
        private int GetRGBIndex6Bit(Color c)
        {
            return ((c.G >> 6) << 4) + ((c.R >> 6) << 2) + (c.B >> 6);
        }

        /// <summary>
        /// Inverse of GetRGBIndex6Bit for palette levels: each 2-bit field maps 0, 1, 2, 3 to 0,
        /// 85, 170, 255. Example: 56 gives (R 170, G 255, B 0), and 42 gives (170, 170, 170), the
        /// same colour as White().
        /// </summary>
        private Color GetColour(int index)
        {
            int g = index >> 4;
            if (g == 1)
            {
                g = 85;
            }
            else if (g == 2)
            {
                g = 170;
            }
            else if (g == 3)
            {
                g = 255;
            }


            int r = (index & 0xC) >> 2;

            if (r == 1)
            {
                r = 85;
            }
            else if (r == 2)
            {
                r = 170;
            }
            else if (r == 3)
            {
                r = 255;
            }

            int b = (index) & 0x3;
            if (b == 1)
            {
                b = 85;
            }
            else if (b == 2)
            {
                b = 170;
            }
            else if (b == 3)
            {
                b = 255;
            }

            return Color.FromArgb(255, r, g, b);
        }

        private int GetPixelValue64(int pixelValue)
        {
            return ((pixelValue & 0xC0) >> 6) * 85;
        }

        private int GetPixelValue8(int pixelValue)
        {
            return ((pixelValue & 0x80) >> 7) * 170;
        }

        /// <summary>
        /// The white used for black/white snapping is the dull level 170 on every channel, which is
        /// index 42.
        /// </summary>
        private Color White()
        {
            return Color.FromArgb(170, 170, 170);            
        }

        private Color Black()
        {
            return Color.FromArgb(0, 0, 0);
        }

        /// <summary>
        /// Adds weighting/weightingDivisor of the per-channel error (actual minus chosen) to the
        /// pixel at (xPos, yPos), clamped to 0–255. Positions outside 256×192 are ignored, so edges
        /// need no special case. The multiplication happens before the integer division. Example:
        /// an error of 30 with weight 8/42 adds 240 / 42 = 5.
        /// </summary>
        private void ApplyError(ref Bitmap bmp, int xPos, int yPos, Color actualColour, Color nearestColour, int weighting, int weightingDivisor)
        {
            int r;
            int g;
            int b;

            if (xPos >= 0 && xPos < maxPixelsWide && yPos >= 0 && yPos < maxPixelsHigh)
            {
                int redDiff = actualColour.R - nearestColour.R;
                int greenDiff = actualColour.G - nearestColour.G;
                int blueDiff = actualColour.B - nearestColour.B;

                r = bmp.GetPixel(xPos, yPos).R;
                g = bmp.GetPixel(xPos, yPos).G;
                b = bmp.GetPixel(xPos, yPos).B;

                r = Truncate(r + (weighting * redDiff) / weightingDivisor);
                g = Truncate(g + (weighting * greenDiff) / weightingDivisor);
                b = Truncate(b + (weighting * blueDiff) / weightingDivisor);

                Color newColour = Color.FromArgb(r, g, b);

                bmp.SetPixel(xPos, yPos, newColour);

            }
        }

        /// <summary>
        /// Error goes only to pixels not yet visited (to the right on this row, and into the two
        /// rows below), so each pixel's quantised value is final once set.
        /// </summary>
        private void DisperseError(ref Bitmap bmp, int x, int y, Color actualColour, Color nearestColour)
        {
            // Spread the error of this pixel over the neighbouring pixels to the right and below,
            // the weights add up to the divisor of 42.

            ApplyError(ref bmp, x + 1, y, actualColour, nearestColour, 8, 42);
            ApplyError(ref bmp, x + 2, y, actualColour, nearestColour, 4, 42);

            ApplyError(ref bmp, x - 1, y + 1, actualColour, nearestColour, 4, 42);
            ApplyError(ref bmp, x - 2, y + 1, actualColour, nearestColour, 2, 42);

            ApplyError(ref bmp, x, y + 1, actualColour, nearestColour, 8, 42);

            ApplyError(ref bmp, x + 1, y + 1, actualColour, nearestColour, 4, 42);
            ApplyError(ref bmp, x + 2, y + 1, actualColour, nearestColour, 2, 42);

            ApplyError(ref bmp, x - 2, y + 2, actualColour, nearestColour, 1, 42);
            ApplyError(ref bmp, x - 1, y + 2, actualColour, nearestColour, 2, 42);
            ApplyError(ref bmp, x, y + 2, actualColour, nearestColour, 4, 42);
            ApplyError(ref bmp, x + 1, y + 2, actualColour, nearestColour, 2, 42);
            ApplyError(ref bmp, x + 2, y + 2, actualColour, nearestColour, 1, 42);

        }

        /// <summary>
        /// Keeps values within the 0–255 range that Color.FromArgb accepts; FromArgb throws
        /// ArgumentException outside it.
        /// </summary>
        private int Truncate(int value)
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 255)
            {
                    value = 255;
                }

            return value;            
        }

        /// <summary>
        /// Unlike the plain version, this reads from the working copy. Each pixel therefore already
        /// includes error diffused from earlier pixels before it is quantised, and the error of
        /// that combined value is passed on.
        /// </summary>
        private Bitmap GenerateBitmapColours8Dithered()
        {
            Color actualColour;
            Color nearestNormalColour;

            Bitmap bmp = new Bitmap(m_originalBitmap);

            for (int y = 0; y < maxPixelsHigh; y++)
            {
                for (int x = 0; x < maxPixelsWide; x++)
                {
                    actualColour = bmp.GetPixel(x, y);

                    nearestNormalColour = FindNearestColour8(actualColour);

                    bmp.SetPixel(x, y, nearestNormalColour);

                    // Disperse error
                    DisperseError(ref bmp, x, y, actualColour, nearestNormalColour);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Quantises straight to the 15 colours, without the 64-level step used by the undithered
        /// version.
        /// </summary>
        private Bitmap GenerateBitmapColours15Dithered()
        {
            Color actualColour;
            Color nearestNormalColour;

            Bitmap bmp = new Bitmap(m_originalBitmap);

            for (int y = 0; y < maxPixelsHigh; y++)
            {
                for (int x = 0; x < maxPixelsWide; x++)
                {
                    actualColour = bmp.GetPixel(x, y);

                    nearestNormalColour = FindNearestColour15(actualColour);

                    bmp.SetPixel(x, y, nearestNormalColour);

                    // Disperse error
                    DisperseError(ref bmp, x, y, actualColour, nearestNormalColour);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Same scan as the other dithered methods, but each pixel snaps to the 0/85/170/255 grid,
        /// so the per-channel error is at most 42 (for example 127 becomes 85).
        /// </summary>
        private Bitmap GenerateBitmapColours64Dithered()
        {
            Color actualColour;
            Color nearestNormalColour;

            Bitmap bmp = new Bitmap(m_originalBitmap);

            for (int y = 0; y < maxPixelsHigh; y++)
            {
                for (int x = 0; x < maxPixelsWide; x++)
                {
                    actualColour = bmp.GetPixel(x, y);

                    nearestNormalColour = FindNearestColour64(actualColour);

                    bmp.SetPixel(x, y, nearestNormalColour);
                    
                    // Disperse error
                    DisperseError(ref bmp, x, y, actualColour, nearestNormalColour);
                }
            }
            return bmp;
        }
        #endregion
    }
}
