using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Pelnolia.Controls.Extensions
{
    /// <summary>
    /// Extension class for screenshot methods
    /// </summary>
    public static class VPScreenshotExtension
    {
        /// <summary>
        /// Makes a screenshot.
        /// </summary>
        /// <param name="source">Source of the screenshot. Must be a UIElement.</param>
        /// <param name="scale">Scale factore. 1.0 for original size. 0.5 for halve size.</param>
        /// <param name="quality">Quality value; not used by the PNG encoder.</param>
        /// <param name="fillBackgroundWhite">The default background is drawn transparent. When set to true the background will be draw in WHITE.</param>
        /// <returns></returns>
        public static byte[] CreatePngScreenshot(this UIElement source, double scale = 1.0, int quality = 95, bool fillBackgroundWhite = true)
        {
            // RenderSize is the laid-out size, so an element that has not been arranged gives 0 x
            // 0, and RenderTargetBitmap rejects a zero width or height.
            double actualHeight = source.RenderSize.Height;
            double actualWidth = source.RenderSize.Width;

            double renderHeight = actualHeight * scale;
            double renderWidth = actualWidth * scale;

            // The pixel size is truncated, e.g. 301 x 201 at scale 0.5 gives 150 x 100. At 96 DPI
            // one device-independent unit is one pixel.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 96, 96, PixelFormats.Pbgra32);
            VisualBrush sourceBrush = new VisualBrush(source);

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // The transform applies to both rectangles, so they are drawn in unscaled units
                // and shrink to fit the bitmap.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));

                if (fillBackgroundWhite)
                {
                    // A Pbgra32 target starts transparent. White is drawn first so the element
                    // appears on top of it.
                    drawingContext.DrawRectangle(Brushes.White, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
                }

                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(actualWidth, actualHeight)));
            }
            renderTarget.Render(drawingVisual);

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTarget));

            byte[] bitmapInByteArray;
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                bitmapInByteArray = stream.ToArray();
            }

            return bitmapInByteArray;
        }
    }
}
