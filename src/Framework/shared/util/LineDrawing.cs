/// <summary>
/// Rasterising helpers that emit pixels through ITexDrawer instead of writing to a texture.
/// </summary>
public static class LineDrawing
{
    public interface ITexDrawer
    {
        /// <summary>
        /// intensity is BaseColor plus a weighting. How that maps to a colour is left to the
        /// implementer.
        /// </summary>
        void DrawPixel(int X0, int Y0, int intensity);
    }
    #region 2D line function
    // where NumLevels and IntensityBits are properties of the graphics device

    /// <summary>
    /// Draws an anti-aliased line through the given drawer.
    /// </summary>
    /// <param name="tex">The texture that the line will be drawn onto</param>
    /// <param name="X0">The starting x coordinate of the line</param>
    /// <param name="Y0">The starting y coordinate of the line</param>
    /// <param name="X1">The ending x coordinate of the line</param>
    /// <param name="Y1">The ending y coordinate of the line</param>
    /// <param name="BaseColor">The colour of the start of the line in the form
    /// of the top colour (greyscale) of the layers of colour being alpha blended together.
    /// In a range of 0 to ushort.MaxValue</param>
    /// <param name="NumLevels">The total intensity levels for the lines colouration
    /// , measured from 0 to ushort.MaxValue</param>
    /// <param name="IntensityBits">How long each level is held, in log base 2</param>
    public static void DrawWuLine(ITexDrawer tex, int X0, int Y0, int X1, int Y1, short BaseColor, short NumLevels, ushort IntensityBits)
    {
        // ErrorAcc is a 16-bit fixed-point fraction of a pixel. It must stay ushort, because
        // wrapping past 0xFFFF is what signals a step on the minor axis.
        ushort IntensityShift, ErrorAdj, ErrorAcc;
        ushort ErrorAccTemp, Weighting, WeightingComplementMask;
        int DeltaX, DeltaY, Temp, XDir;

        /* Make sure the line runs top to bottom */
        if (Y0 > Y1)
        {
            // Both endpoints are swapped together so Y always increases. After this, only the X
            // direction varies.
            Temp = Y0;
            Y0 = Y1;
            Y1 = Temp;
            Temp = X0;
            X0 = X1;
            X1 = Temp;
        }
        /* Draw the initial pixel, which is always exactly intersected by
           the line and so needs no weighting */
        tex.DrawPixel(X0, Y0, (int)BaseColor);

        // XDir carries the sign of the X movement, and DeltaX is kept non-negative for the loop
        // counts.
        if ((DeltaX = X1 - X0) >= 0)
        {
            XDir = 1;
        }
        else
        {
            XDir = -1;
            DeltaX = -DeltaX; /* make DeltaX positive */
        }
        /* Special-case horizontal, vertical, and diagonal lines, which
           require no weighting because they go right through the center of
           every pixel */
        if ((DeltaY = Y1 - Y0) == 0)
        {
            /* Horizontal line */
            while (DeltaX-- != 0)
            {
                // Runs DeltaX times, drawing each pixel after the start up to X1.
                X0 += XDir;
                tex.DrawPixel(X0, Y0, (int)BaseColor);
            }
            return;
        }
        // DeltaY is at least 1 here because the horizontal case has returned, so the do-while runs
        // exactly DeltaY times.
        if (DeltaX == 0)
        {
            /* Vertical line */
            do
            {
                Y0++;
                tex.DrawPixel(X0, Y0, (int)BaseColor);
            } while (--DeltaY != 0);
            return;
        }
        // In an exact 45 degree line, every step moves one pixel in both axes.
        if (DeltaX == DeltaY)
        {
            /* Diagonal line */
            do
            {
                X0 += XDir;
                Y0++;
                tex.DrawPixel(X0, Y0, (int)BaseColor);
            } while (--DeltaY != 0);
            return;
        }
        /* Line is not horizontal, diagonal, or vertical */
        ErrorAcc = 0;  /* initialize the line error accumulator to 0 */
                       /* # of bits by which to shift ErrorAcc to get intensity level */
        IntensityShift = (ushort)(16 - IntensityBits);
        /* Mask used to flip all bits in an intensity weighting, producing the
           result (1 - intensity weighting) */
        WeightingComplementMask = (ushort)(NumLevels - 1);
        /* Is this an X-major or Y-major line? */
        if (DeltaY > DeltaX)
        {
            /* Y-major line; calculate 16-bit fixed-point fractional part of a
               pixel that X advances each time Y advances 1 pixel, truncating the
               result so that we won't overrun the endpoint along the X axis */
            ErrorAdj = (ushort)(((ulong)DeltaX << 16) / (ulong)DeltaY);
            /* Draw all pixels other than the first and last */
            while (--DeltaY != 0)
            {
                // The loop runs DeltaY - 1 times, because both endpoints are drawn outside it.
                // With DeltaX 3 and DeltaY 4, ErrorAdj is 0xC000, and X advances whenever the
                // accumulator wraps.
                ErrorAccTemp = ErrorAcc;   /* remember currrent accumulated error */
                ErrorAcc += ErrorAdj;      /* calculate error for next pixel */
                // Unsigned wrap-around. If the sum is not above the old value, the fraction has
                // passed a whole pixel. For example, 0xF000 + 0x2000 wraps to 0x1000.
                if (ErrorAcc <= ErrorAccTemp)
                {
                    /* The error accumulator turned over, so advance the X coord */
                    X0 += XDir;
                }
                Y0++; /* Y-major, so always advance Y */
                      /* The IntensityBits most significant bits of ErrorAcc give us the
                         intensity weighting for this pixel, and the complement of the
                         weighting for the paired pixel */
                Weighting = (ushort)(ErrorAcc >> IntensityShift);
                // Takes the top IntensityBits of ErrorAcc. With IntensityBits 8, ErrorAcc 0x8000
                // gives 128. The XOR gives the complement only when NumLevels equals
                // 2^IntensityBits.
                tex.DrawPixel(X0, Y0, BaseColor + Weighting);
                // The paired pixel is one step further along X and takes the complementary weight.
                tex.DrawPixel(X0 + XDir, Y0, BaseColor + (Weighting ^ WeightingComplementMask));
            }
            /* Draw the final pixel, which is always exactly intersected by the line
               and so needs no weighting */
            tex.DrawPixel(X1, Y1, BaseColor);
            return;
        }
        /* It's an X-major line; calculate 16-bit fixed-point fractional part of a
           pixel that Y advances each time X advances 1 pixel, truncating the
           result to avoid overrunning the endpoint along the X axis */
        ErrorAdj = (ushort)(((ulong)DeltaY << 16) / (ulong)DeltaX);
        /* Draw all pixels other than the first and last */
        while (--DeltaX != 0)
        {
            // The loop runs DeltaX - 1 times. Y steps down by one each time the accumulator wraps.
            ErrorAccTemp = ErrorAcc;   /* remember currrent accumulated error */
            ErrorAcc += ErrorAdj;      /* calculate error for next pixel */
            if (ErrorAcc <= ErrorAccTemp)
            {
                /* The error accumulator turned over, so advance the Y coord */
                Y0++;
            }
            X0 += XDir; /* X-major, so always advance X */
                        /* The IntensityBits most significant bits of ErrorAcc give us the
                           intensity weighting for this pixel, and the complement of the
                           weighting for the paired pixel */
            Weighting = (ushort)(ErrorAcc >> IntensityShift);
            tex.DrawPixel(X0, Y0, BaseColor + Weighting);
            // Y only ever increases, so the paired pixel is always the one below.
            tex.DrawPixel(X0, Y0 + 1, BaseColor + (Weighting ^ WeightingComplementMask));
        }
        /* Draw the final pixel, which is always exactly intersected by the line
           and so needs no weighting */
        tex.DrawPixel(X1, Y1, BaseColor);
    }
    #endregion 2D line function
}
