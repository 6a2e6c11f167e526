/*
 * Copies an image file's pixels into a managed byte array in 32-bit ARGB layout, so they can be
 * combined byte by byte and turned back into a Bitmap. FromFile fills the array along with width,
 * height and row stride. Blend changes the array in place from a second image of equal size, and
 * ToBitmap copies the array into a new bitmap. Blend reports problems as a returned message rather
 * than an exception.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MicroViewer
{
    public class LockedImage : IDisposable
    {
        public int m_Height;
        /// <summary>
        /// Byte length of one row as given by LockBits; the array length and all indexing use it.
        /// </summary>
        public int m_Stride;
        public int m_Width;
        /// <summary>
        /// Pixels row by row, stride bytes per row; within a pixel the bytes run blue, green, red,
        /// alpha, the in-memory order of Format32bppArgb.
        /// </summary>
        public byte[] m_ArgbValues;

        public void Dispose()
        {
        }

        public static LockedImage FromFile(String filePath)
        {
            LockedImage provider = new LockedImage();
            using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                using (Bitmap bmp = (Bitmap)Image.FromStream(stream))
                {
                    // Requesting Format32bppArgb makes GDI+ convert any source format, so the
                    // array layout is the same for every file.
                    BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    int length = data.Stride * bmp.Height;
                    provider.m_ArgbValues = new byte[length];
                    IntPtr scan0 = data.Scan0;
                    provider.m_Height = data.Height;
                    provider.m_Stride = data.Stride;
                    provider.m_Width = data.Width;
                    // Copies the pixels out before UnlockBits and before the bitmap and stream are
                    // disposed, so the result holds no GDI+ resources.
                    Marshal.Copy(scan0, provider.m_ArgbValues, 0, length);
                    bmp.UnlockBits(data);
                }
            }
            return provider;
        }

        public Bitmap ToBitmap()
        {
            // A new bitmap of equal width and format has the same stride, so stride times height
            // bytes fit its locked buffer; the caller must dispose the returned bitmap.
            Bitmap bmp = new Bitmap(m_Width, m_Height, PixelFormat.Format32bppArgb);
            BitmapData bitmapdata = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            IntPtr scan0 = bitmapdata.Scan0;
            int length = m_Stride * m_Height;
            Marshal.Copy(m_ArgbValues, 0, scan0, length);
            bmp.UnlockBits(bitmapdata);

            return bmp;
        }

        /// <summary>
        /// Only "Screen" is accepted, case sensitive; other modes, a null image or differing sizes
        /// return an error text with pixels unchanged, and success returns "OK".
        /// </summary>
        public String Blend(LockedImage img2, String blendMode)
        {
            if (!String.IsNullOrEmpty(blendMode) && blendMode == "Screen")
            {
                if (img2 != null)
                {
                    if (img2.m_Width == m_Width && img2.m_Height == m_Height)
                    {
                        for (int r = 0; r < m_Height; r++)
                        {
                            for (int c = 0; c < m_Width * 4; c += 4)
                            {
                                float b1 = m_ArgbValues[m_Stride * r + c + 0] / 255.0f;
                                // img2 is indexed with this image's stride, which matches because
                                // equal width and format give equal stride.
                                float b2 = img2.m_ArgbValues[m_Stride * r + c + 0] / 255.0f;
                                // Screen blend, which never darkens: 128 and 128 give 1 - 0.498 ×
                                // 0.498 ≈ 0.752, times 255 is 191.75, truncated to 191.
                                float b = 1.0f - (1.0f - b1) * (1.0f - b2);
                                m_ArgbValues[m_Stride * r + c + 0] = (byte)(b * 255.0f);

                                float g1 = m_ArgbValues[m_Stride * r + c + 1] / 255.0f;
                                float g2 = img2.m_ArgbValues[m_Stride * r + c + 1] / 255.0f;
                                float g = 1.0f - (1.0f - g1) * (1.0f - g2);
                                m_ArgbValues[m_Stride * r + c + 1] = (byte)(g * 255.0f);

                                // The alpha byte at offset 3 is not touched and keeps this image's
                                // value.
                                float r1 = m_ArgbValues[m_Stride * r + c + 2] / 255.0f;
                                float r2 = img2.m_ArgbValues[m_Stride * r + c + 2] / 255.0f;
                                float red = 1.0f - (1.0f - r1) * (1.0f - r2);
                                m_ArgbValues[m_Stride * r + c + 2] = (byte)(red * 255.0f);
                            }
                        }
                    }
                    else
                        return "Blend error: different image size (" + m_Width + "," + m_Height + ") != (" + img2.m_Width + "," + img2.m_Height + ")";
                }
                else
                    return "Blend error: Image is null";
            }
            else
                return "Blend error: Mode '"+blendMode+"' not supported.";

            return "OK";
        }
    }
}
