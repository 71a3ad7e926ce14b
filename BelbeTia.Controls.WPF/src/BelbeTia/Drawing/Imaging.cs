/*
 * Turns a bitmap into a shape made of its non-transparent pixels. Each method scans the image row
 * by row with GetPixel and groups neighbouring non-transparent pixels of a row into one horizontal
 * run. CreateRegionFromBitmap unions the runs into a Region, CalculateControlGraphicsPath adds
 * them to a GraphicsPath as one-pixel-high rectangles, and GraphicsPathFromImage adds them as
 * lines. The first two methods compare only red, green and blue, so alpha is ignored; the third
 * compares full ARGB values. The methods share no state.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BelbeTia.Drawing
{
    /// <summary>
    /// Only the static methods do any work; the public constructor makes an instance with no state.
    /// </summary>
    public class Imaging
    {


        /// <summary>
        /// Builds the region from one rectangle per run of non-transparent pixels in each row.
        /// hasHoles reports whether any pixel matched transparentColor. A null image gives an empty
        /// region with hasHoles false.
        /// </summary>
        public static Region CreateRegionFromBitmap(System.Drawing.Bitmap image, System.Drawing.Color transparentColor, out bool hasHoles)
        {
            Region r = null;
            hasHoles = false;
            if (image == null)
            {
                r = new Region();
                r.MakeEmpty();
                return r;
            }
            else
            {
                for (int row = 0; row < image.Height; ++row)
                {
                    // haveOpaquePixels marks an open run that started at column x0. It is reset
                    // for each row, so a run never spans two rows.
                    bool haveOpaquePixels = false;
                    int x0 = 0;
                    for (int col = 0; col < image.Width; col++)
                    {
                        Color c = image.GetPixel(col, row);
                        if (c.R == transparentColor.R &&
                            c.G == transparentColor.G &&
                            c.B == transparentColor.B)
                        {
                            hasHoles = true;
                            // A transparent pixel closes the open run, whose rectangle covers
                            // columns x0 to col - 1. Example: for row 0 with pixels O O T O O,
                            // this adds (0,0,2,1) when col is 2.
                            if (haveOpaquePixels)
                            {
                                // The region is created from the first run, so r stays null until
                                // a non-transparent pixel is found.
                                if (r == null)
                                {
                                    r = new Region(new Rectangle(x0, row, col - x0, 1));
                                }
                                else
                                {
                                    r.Union(new Rectangle(x0, row, col - x0, 1));
                                }
                                haveOpaquePixels = false;
                            }
                        }
                        else if (!haveOpaquePixels)
                        {
                            haveOpaquePixels = true;
                            x0 = col;
                        }
                    }
                    // A run still open at the end of the row reaches the last column; in the
                    // example above this adds (3,0,2,1).
                    if (haveOpaquePixels)
                    {
                        if (r == null)
                        {
                            r = new Region(new Rectangle(x0, row, image.Width - x0, 1));
                        }
                        else
                        {
                            r.Union(new Rectangle(x0, row, image.Width - x0, 1));
                        }
                    }
                }
            }
            // With no transparent pixel at all, the union built row by row is replaced by one
            // rectangle covering the whole image, which holds the same pixels. A 0 by 0 image also
            // ends up here and yields a zero-size rectangle.
            if (!hasHoles)
            {
                r = new Region(new Rectangle(0, 0, image.Width, image.Height));
            }
            else if (r == null)
            {
                // every pixel is transparent
                r = new Region();
                r.MakeEmpty();
            }
            return r;
        }

        /// <summary>
        /// Uses the same row scan as CreateRegionFromBitmap, but the runs become rectangles in a
        /// new GraphicsPath. An image with no non-transparent pixel gives an empty path. bitmap
        /// must not be null, because its Height is read at once.
        /// </summary>
        public static GraphicsPath CalculateControlGraphicsPath(Bitmap bitmap, Color colorTransparent)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            int i = 0;
            for (int height = 0; height < bitmap.Height; ++height)
            {
                i = 0;
                for (int width = 0; width < bitmap.Width; ++width)
                {
                    Color c = bitmap.GetPixel(width, height);
                    if (c.R != colorTransparent.R ||
                        c.G != colorTransparent.G ||
                        c.B != colorTransparent.B)
                    {
                        // At the first non-transparent pixel, the inner loop scans forward to the
                        // next transparent pixel j, or to Width, so the run spans columns i to j -
                        // 1.
                        i = width;
                        int j;
                        for (j = width; j < bitmap.Width; ++j)
                        {
                            c = bitmap.GetPixel(j, height);
                            if (c.R == colorTransparent.R &&
                                        c.G == colorTransparent.G &&
                                        c.B == colorTransparent.B)
                            {
                                break;
                            }
                        }
                        graphicsPath.AddRectangle(new Rectangle(i, height, (j - i), 1));
                        // Jumping to j skips the whole run, and the loop's ++width then also skips
                        // column j, which is either transparent or past the row. Example: for
                        // width 5 with pixels T O O T O, this gives (1,row,2,1), and column 4 then
                        // gives (4,row,1,1).
                        width = j;
                    }
                }
            }
            return graphicsPath;
        }

        public Imaging()
        {
        }

        /// <summary>
        /// Turns each run into a horizontal line from its first column to its last. A null image
        /// gives an empty path. Unlike the other methods, a pixel matches the transparency only
        /// when all four ARGB channels are equal.
        /// </summary>
        public static GraphicsPath GraphicsPathFromImage(Bitmap image, Color transparency)
        {
            GraphicsPath gp = new GraphicsPath();
            if (image != null)
            {
                int color = transparency.ToArgb();
                int start = 0, stop = 0, row_of_start = 0, row_of_stop = 0;
                for (int row = 0; row < image.Height; row++)
                {
                    bool first = true;
                    for (int col = 0; col < image.Width; col++)
                    {
                        color = image.GetPixel(col, row).ToArgb();
                        // A run opens at a non-transparent pixel only when no run is open. Because
                        // of the else-if, the pixel that opens a run is never also tested as its
                        // end.
                        if (color != transparency.ToArgb() && first)
                        {
                            first = false;
                            start = col;
                            row_of_start = row;
                        }
                        else if (!first)
                        {
                            // A run closes at the first transparent pixel, ending one column
                            // before it, or at the last column, which it includes. Example: for
                            // width 6 with pixels T O O O T T, start is 1 and stop is 3, giving a
                            // line from (1,row) to (3,row).
                            if (color == transparency.ToArgb() || col == (image.Width - 1))
                            {
                                first = true;
                                if (col == image.Width - 1)
                                    stop = col;
                                else
                                    stop = col - 1;
                                row_of_stop = row;
                                // A run whose start and stop are the same column, such as a single
                                // opaque pixel, adds no line. A run that opens on the last column
                                // is never closed in that row, so it adds nothing either.
                                if (start != stop)
                                    gp.AddLine(start, row_of_start, stop, row_of_stop);
                            }
                        }
                    }
                }
            }
            return gp;
        }
    }

}
