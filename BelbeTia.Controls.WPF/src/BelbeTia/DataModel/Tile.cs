using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BelbeTia.Controls.WPF;
using BelbeTia.Drawing;

namespace BelbeTia.DataModel
{
    /// <summary>
    /// One Image of a skinned window's template, seen as part of the window's shape: the region of
    /// the image's pixels other than the shape colour, in device pixels. The region is cached and
    /// built again only when the image's source or size changes, since the window region is rebuilt
    /// on every arrange.
    /// </summary>
    public class Tile
    {
        private Image image;
        private System.Drawing.Color shapeColor;

        // Cached region, at the image's own origin, and what it was built from
        private System.Drawing.Region region;
        private ImageSource regionSource;
        private int regionWidth;
        private int regionHeight;

        public Tile(Image image, System.Drawing.Color shapeColor)
        {
            this.image = image;
            this.shapeColor = shapeColor;
        }

        /// <summary>
        /// Returns a new region of the image's shape, placed at the image's position relative to
        /// relativeTo (in device pixels), or at the origin when relativeTo is null or is not an
        /// ancestor of the image. An image with no source, no size or a source still downloading
        /// gives an empty region; the result is never null.
        /// </summary>
        public System.Drawing.Region GetRegion(Visual relativeTo)
        {
            System.Drawing.Region result = new System.Drawing.Region();
            result.MakeEmpty();

            int width = (int)Math.Ceiling(ScaleUI.XToDevice(image.ActualWidth));
            int height = (int)Math.Ceiling(ScaleUI.YToDevice(image.ActualHeight));
            if (image.Source == null || width <= 0 || height <= 0)
                return result;
            // A source still downloading has no pixels yet; the image is measured again when it
            // arrives, and its shape is taken then.
            BitmapSource bitmapSource = image.Source as BitmapSource;
            if (bitmapSource != null && bitmapSource.IsDownloading)
                return result;

            if (region == null || regionSource != image.Source || regionWidth != width || regionHeight != height)
            {
                region = createRegion(width, height);
                regionSource = image.Source;
                regionWidth = width;
                regionHeight = height;
            }

            result.Union(region);
            if (relativeTo != null && relativeTo.IsAncestorOf(image))
            {
                Point offset = image.TransformToAncestor(relativeTo).Transform(new Point(0, 0));
                result.Translate((int)Math.Round(ScaleUI.XToDevice(offset.X)), (int)Math.Round(ScaleUI.YToDevice(offset.Y)));
            }
            return result;
        }

        private System.Drawing.Region createRegion(int width, int height)
        {
            // Render the source as the image shows it, in device pixels, over the shape colour, so
            // that transparent parts of the source are cut out as well.
            DrawingVisual drawing = new DrawingVisual();
            using (DrawingContext dc = drawing.RenderOpen())
            {
                Rect bounds = new Rect(0, 0, image.ActualWidth, image.ActualHeight);
                dc.DrawRectangle(new SolidColorBrush(Color.FromRgb(shapeColor.R, shapeColor.G, shapeColor.B)), null, bounds);
                dc.DrawImage(image.Source, bounds);
            }
            RenderTargetBitmap target = new RenderTargetBitmap(width, height,
                96.0 * ScaleUI.XToDevice(1), 96.0 * ScaleUI.YToDevice(1), PixelFormats.Pbgra32);
            target.Render(drawing);

            // Every pixel is opaque, so the premultiplied pixels are plain ARGB.
            int stride = width * 4;
            byte[] pixels = new byte[stride * height];
            target.CopyPixels(pixels, stride, 0);
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                for (int row = 0; row < height; row++)
                    System.Runtime.InteropServices.Marshal.Copy(pixels, row * stride, data.Scan0 + row * data.Stride, stride);
                bitmap.UnlockBits(data);

                bool hasHoles;
                return Imaging.CreateRegionFromBitmap(bitmap, shapeColor, out hasHoles);
            }
        }
    }
}
