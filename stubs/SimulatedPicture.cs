// Stand-in code shared by the two camera stand-ins (stubs/EDSDKLib, stubs/Nikon): it draws the
// pictures their simulated cameras make, a moving gradient with the time and the camera's
// settings written on it.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Stubs
{
    internal static class SimulatedPicture
    {
        internal const int Width = 640;
        internal const int Height = 480;

        /// <summary>
        /// The gradient turns with the clock, so that two frames a moment apart differ; the lines
        /// of text are written below the time.
        /// </summary>
        internal static Bitmap Draw(params string[] lines)
        {
            DateTime now = DateTime.Now;
            Bitmap bmp = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), Color.DarkSlateBlue, Color.LightSeaGreen, (float)(now.TimeOfDay.TotalMilliseconds / 20.0 % 360.0)))
            using (Font font = new Font(FontFamily.GenericSansSerif, 16))
            {
                g.FillRectangle(brush, 0, 0, Width, Height);
                g.DrawString(now.ToString("yyyy-MM-dd HH:mm:ss.fff"), font, Brushes.White, 20, 20);
                for (int i = 0; i < lines.Length; i++)
                {
                    g.DrawString(lines[i], font, Brushes.White, 20, 50 + 30 * i);
                }
            }
            return bmp;
        }

        internal static byte[] Jpeg(Bitmap bmp)
        {
            using (bmp)
            using (MemoryStream stream = new MemoryStream())
            {
                bmp.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
