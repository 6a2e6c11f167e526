/*
 * Covers opening pictures, their .json metadata and saving with markup. The project and image
 * names come from the folder and file name, not from what is stored. Annotations and the timestamp
 * survive a copy and a day-first culture. SaveWithMarkup writes numbered Imm_ PNGs with the
 * annotation and scale bars painted in, and BlendWith screen-blends only pictures of the same
 * size. MakePicture builds the single-colour images that the other test classes use too.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace MicroViewer.Tests
{
    public class PictureTests
    {
        /// <summary>
        /// A .png name gives PNG and any other gives JPEG; the blend test uses PNG so the grey
        /// stays exact through the save.
        /// </summary>
        internal static string MakePicture(string folder, string name, int width, int height, Color color)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(path, path.EndsWith(".png") ? ImageFormat.Png : ImageFormat.Jpeg);
            }
            return path;
        }

        [Fact]
        public void AnnotationsAreKeptInTheMetadataAndComeBackWithTheFoldersProjectAndTheFilesNumber()
        {
            using (TestWindow w = new TestWindow())
            {
                string picture = MakePicture(Path.Combine(w.Folder, "sampleA"), "0003.jpg", 320, 240, Color.Gray);
                w.Form.OpenPicture(picture);
                Assert.Equal("sampleA", w.Form.imageData.ProjectName);
                Assert.Equal("0003", w.Form.imageData.ImageName);
                Assert.Equal(Path.Combine(w.Folder, "sampleA"), w.Form.projectPath);

                w.Form.imageData.Timestamp = new DateTime(2026, 3, 5, 10, 0, 0);
                w.Form.AddAnnotation(new Point(10, 20), "cell");
                w.Form.AddAnnotation(new Point(50, 60), "nucleus");
                // An empty text adds no annotation, so only two of the three reach the file.
                w.Form.AddAnnotation(new Point(90, 90), "");
                Assert.Equal(2, new ImageData(Path.Combine(w.Folder, "sampleA", "0003.json"), "someone").Annotations.Count);

                // The same picture and metadata under another folder and number.
                string copy = Path.Combine(w.Folder, "sampleB", "0005.jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(picture, copy);
                File.Copy(Path.ChangeExtension(picture, ".json"), Path.ChangeExtension(copy, ".json"));
                // The metadata keeps its time on a machine that writes the day first.
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                // The culture is restored in finally, so a failing open does not leave later tests
                // under en-GB.
                try
                {
                    w.Form.OpenPicture(copy);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // The names follow the new folder and file, while the timestamp and annotations
                // come from the copied .json.
                Assert.Equal(new DateTime(2026, 3, 5, 10, 0, 0), w.Form.imageData.Timestamp);
                Assert.Equal("sampleB", w.Form.imageData.ProjectName);
                Assert.Equal("0005", w.Form.imageData.ImageName);
                Annotation annotation = w.Form.imageData.Annotations[1];
                Assert.Equal("nucleus", annotation.Text);
                Assert.Equal(new Point(50, 60), annotation.Location);
                // AddAnnotation is given no font, so these are the values the window gives a new
                // annotation.
                Assert.Equal("DejaVu Sans", annotation.FontName);
                Assert.Equal(12f, annotation.FontSize);
                Assert.True(annotation.Size.Width > 0 && annotation.Size.Height > 0);
            }
        }

        [Fact]
        public void SaveWithMarkupTakesTheNextFreeName()
        {
            using (TestWindow w = new TestWindow())
            {
                // With nothing open, nothing is written.
                w.Form.SaveWithMarkup();
                Assert.Equal("No picture to save", w.History.Last());

                w.Form.OpenPicture(MakePicture(Path.Combine(w.Folder, "sampleA"), "0003.jpg", 320, 240, Color.Black));
                w.Form.AddAnnotation(new Point(150, 150), "WWWWWWWW");
                w.Form.SaveWithMarkup();
                w.Form.RegisterCalibration("x10", 200, 100, "um");
                w.Form.SaveWithMarkup();
                // The first save takes Imm_0003 and the second finds it taken and uses Imm_0004;
                // the original pair is left in place.
                Assert.Equal(new[] { "0003.jpg", "0003.json", "Imm_0003.png", "Imm_0004.png" }, Directory.GetFiles(w.Form.projectPath).Select(Path.GetFileName).OrderBy(n => n));
                using (Bitmap saved = new Bitmap(Path.Combine(w.Form.projectPath, "Imm_0004.png")))
                {
                    // The annotation is drawn in, in the measurement colour.
                    bool drawn = false;
                    // Row 158 lies 8 pixels below the annotation's point at (150,150) and is
                    // scanned across the width the text covers.
                    for (int x = 150; x < 240; x++)
                        drawn |= saved.GetPixel(x, 158).ToArgb() == Color.Yellow.ToArgb();
                    Assert.True(drawn);
                    // So are both scale bars, each where the window shows it.
                    TransparentPanel v = w.Form.scalerV, h = w.Form.scalerH;
                    // The vertical bar's yellow stroke lies somewhere across its panel, 100 pixels
                    // down; the horizontal bar is sampled 100 pixels across and 5 down.
                    Assert.Contains(Enumerable.Range(v.Left, v.Width), x => saved.GetPixel(x, v.Top + 100).ToArgb() == Color.Yellow.ToArgb());
                    Assert.Equal(Color.Yellow.ToArgb(), saved.GetPixel(h.Left + 100, h.Top + 5).ToArgb());
                }
            }
        }

        [Fact]
        public void ScreenBlendBrightensAndAnotherSizeLeavesThePicture()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.OpenPicture(MakePicture(w.Folder, "0001.png", 8, 8, Color.FromArgb(128, 128, 128)));
                w.Form.BlendWith(MakePicture(w.Folder, "0002.png", 8, 8, Color.FromArgb(128, 128, 128)));
                Assert.Equal("OK", w.History.Last());
                // A screen blend of 128 with 128 gives 255 − 127·127/255 = 255 − 63.25 = 191.75,
                // which is expected as 191.
                Assert.Equal(Color.FromArgb(191, 191, 191).ToArgb(), ((Bitmap)w.Form.pictureBox.Image).GetPixel(4, 4).ToArgb());

                Image shown = w.Form.pictureBox.Image;
                w.Form.BlendWith(MakePicture(w.Folder, "0003.png", 4, 8, Color.White));
                Assert.Equal("Blend error: different image size (8,8) != (4,8)", w.History.Last());
                // A size mismatch logs the error and leaves the same Image object shown.
                Assert.Same(shown, w.Form.pictureBox.Image);
            }
        }
    }
}
