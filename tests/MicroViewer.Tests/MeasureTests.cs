/*
 * Checks each measuring tool by sending mouse down and up calls straight to the picture box
 * handlers on a 400×300 picture calibrated at 0.5 µm per pixel. It then checks the yellow shape
 * DrawMarkup paints and the label of the last measurement. Point tools take clicks. The area boxes
 * take a drag whose start and end corners may come in either order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MicroViewer.Tests
{
    public class MeasureTests
    {
        /// <summary>
        /// A picture with a calibration of 0.5 µm per pixel, and the tool chosen.
        /// </summary>
        static TestWindow Calibrated(Form1.Tool tool)
        {
            TestWindow w = new TestWindow();
            w.Form.OpenPicture(PictureTests.MakePicture(w.Folder, "0001.jpg", 400, 300, Color.Black));
            w.Form.RegisterCalibration("x10", 200, 100, "µm");
            w.Form.tool = tool;
            return w;
        }

        /// <summary>
        /// Down and up come at the same point; clicks set to 2 makes it a double click, which
        /// closes a polygon.
        /// </summary>
        static void Click(Form1 form, int x, int y, int clicks = 1)
        {
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0);
            form.pictureBox_MouseDown(form.pictureBox, e);
            form.pictureBox_MouseUp(form.pictureBox, e);
        }

        /// <summary>
        /// Only the down and up events are sent, with no move between them.
        /// </summary>
        static void Drag(Form1 form, int x1, int y1, int x2, int y2)
        {
            form.pictureBox_MouseDown(form.pictureBox, new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
            form.pictureBox_MouseUp(form.pictureBox, new MouseEventArgs(MouseButtons.Left, 1, x2, y2, 0));
        }

        /// <summary>
        /// The label of the last measurement, after checking that the window draws its shape
        /// through the given point.
        /// </summary>
        static string DrawnLabel(TestWindow w, Point onShape)
        {
            using (Bitmap bitmap = new Bitmap(400, 300))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    w.Form.DrawMarkup(g);
                // The bitmap is the picture's size, so the point on the shape lines up and must be
                // exactly yellow.
                Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(onShape.X, onShape.Y).ToArgb());
            }
            ConfigCalibration calibration = w.Form.calibrations.Single();
            return w.Form.measures.Last().Label(calibration);
        }

        [Fact]
        public void Distance()
        {
            using (TestWindow w = Calibrated(Form1.Tool.Distance))
            {
                Click(w.Form, 50, 100);
                Click(w.Form, 350, 100);
                // 300 pixels between the clicks times 0.5 gives 150 µm.
                Assert.Equal("150 µm", DrawnLabel(w, new Point(200, 100)));
            }
        }

        [Fact]
        public void Angle()
        {
            using (TestWindow w = Calibrated(Form1.Tool.Angle))
            {
                Click(w.Form, 100, 20);
                Click(w.Form, 100, 120);
                Click(w.Form, 250, 120);
                // The first arm runs straight down to the vertex at (100,120) and the second runs
                // level from it, so the angle is 90°; (100,60) lies on the first arm.
                Assert.Equal("90°", DrawnLabel(w, new Point(100, 60)));
            }
        }

        [Fact]
        public void CircleAreaIsTheEllipseInTheBoxWhicheverWayItIsDragged()
        {
            using (TestWindow w = Calibrated(Form1.Tool.CircleArea))
            {
                Drag(w.Form, 200, 200, 100, 100);
                // A 100×100 pixel box is 50×50 µm, so the ellipse is π·25·25 ≈ 1963.5, shown as
                // 1963. The second box, 200×50 pixels or 100×25 µm, gives π·50·12.5, the same
                // area.
                Assert.Equal("1963 µm²", DrawnLabel(w, new Point(150, 100)));
                Drag(w.Form, 100, 100, 300, 150);
                Assert.Equal("1963 µm²", w.Form.measures.Last().Label(w.Form.calibrations[0]));
            }
        }

        [Fact]
        public void RectAreaIsScaledByThePixelSizeSquaredWhicheverWayItIsDragged()
        {
            using (TestWindow w = Calibrated(Form1.Tool.RectArea))
            {
                Drag(w.Form, 100, 100, 200, 200);
                // Each side is scaled by 0.5, so 100×100 pixels becomes 50×50 µm = 2500 µm²; the
                // second drag runs along the other diagonal.
                Assert.Equal("2500 µm²", DrawnLabel(w, new Point(150, 100)));
                Drag(w.Form, 200, 100, 100, 200);
                Assert.Equal("2500 µm²", w.Form.measures.Last().Label(w.Form.calibrations[0]));
            }
        }

        [Fact]
        public void LineDistIsMeasuredToTheSegmentAndToItsNearerEndBeyondIt()
        {
            using (TestWindow w = Calibrated(Form1.Tool.LineDist))
            {
                Click(w.Form, 50, 100);
                Click(w.Form, 250, 100);
                Click(w.Form, 150, 140);
                // (150,140) is 40 pixels straight off the middle of the segment, which is 20 µm.
                Assert.Equal("20 µm", DrawnLabel(w, new Point(150, 120)));
                foreach (Point beyond in new[] { new Point(10, 70), new Point(290, 130) })
                {
                    Click(w.Form, 50, 100);
                    Click(w.Form, 250, 100);
                    Click(w.Form, beyond.X, beyond.Y);
                    // Each point lies 40 and 30 pixels off its nearer end, 50 pixels in all, which
                    // is 25 µm.
                    Assert.Equal("25 µm", w.Form.measures.Last().Label(w.Form.calibrations[0]));
                }
            }
        }

        [Fact]
        public void PolygonIsClosedByADoubleClick()
        {
            using (TestWindow w = Calibrated(Form1.Tool.PolygonArea))
            {
                Click(w.Form, 100, 100);
                Click(w.Form, 100, 100, 2);
                // A double click after a single point makes no measurement.
                Assert.Empty(w.Form.measures);
                Click(w.Form, 200, 100);
                Click(w.Form, 200, 200);
                Click(w.Form, 100, 200);
                Click(w.Form, 100, 200, 2);
                // The 100-pixel square gives 2500 µm², and (100,150) lies on its closing edge.
                Assert.Equal("2500 µm²", DrawnLabel(w, new Point(100, 150)));
                // Five points for four corners means one corner is stored twice, which adds no
                // area.
                Assert.Equal(5, ((PolygonArea)w.Form.measures.Single()).Points.Count);

                w.Form.clearMeasurementsToolStripMenuItem.PerformClick();
                Assert.Empty(w.Form.measures);
            }
        }
    }
}
