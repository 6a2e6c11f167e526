/*
 * Checks calibrations against a picture. Registering one stores its name in the picture's .json
 * metadata. A second window reading the same calibration file picks that name back up when it
 * opens the picture. The scale bars take their length, value and unit from the calibration. The
 * second test watches the debug history lines the bars write.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace MicroViewer.Tests
{
    public class CalibrationTests
    {
        [Fact]
        public void ACalibrationIsKeptChosenPerPictureAndDrivesTheScaleBars()
        {
            using (TestWindow w = new TestWindow())
            {
                string picture = PictureTests.MakePicture(w.Folder, "0001.jpg", 320, 240, Color.Gray);
                w.Form.OpenPicture(picture);
                // No calibration is registered yet, so the pixel size is 0.
                Assert.Equal(0, w.Form.GetImagePixelSize());
                w.Form.RegisterCalibration("x10", 200, 100, "µm");
                Assert.Equal("x10", new ImageData(Path.ChangeExtension(picture, ".json"), "someone").Calibration);

                // This fresh window uses the same calibration file, so the calibration must come
                // from that file and the picture's choice from its .json.
                using (TestWindow restarted = new TestWindow(w.Form.configSystem.CalibrationPath))
                {
                    Assert.Equal("Undefined", restarted.Form.comboBoxCalibration.Text);
                    Assert.False(restarted.Form.scalerV.Visible || restarted.Form.scalerH.Visible);
                    restarted.Form.OpenPicture(picture);
                    Assert.Equal("x10", restarted.Form.comboBoxCalibration.Text);
                    // 100 µm over 200 pixels gives 0.5 µm per pixel.
                    Assert.Equal(0.5, restarted.Form.GetImagePixelSize());
                    foreach (TransparentPanel scaler in new[] { restarted.Form.scalerV, restarted.Form.scalerH })
                    {
                        Assert.True(scaler.Visible);
                        Assert.Equal(200, scaler.LengthPixels);
                        Assert.Equal(100, scaler.LengthToShow);
                        Assert.Equal("µm", scaler.Unit);
                    }
                    // Unchecking the horizontal box hides that bar alone.
                    restarted.Form.checkBoxHScaler.Checked = false;
                    Assert.False(restarted.Form.scalerH.Visible);

                    // Going back to Undefined clears the size and hides the bars, and it is
                    // written into the picture's .json as well.
                    restarted.Form.comboBoxCalibration.SelectedItem = "Undefined";
                    Assert.Equal(0, restarted.Form.GetImagePixelSize());
                    Assert.False(restarted.Form.scalerV.Visible);
                    Assert.Equal("Undefined", new ImageData(Path.ChangeExtension(picture, ".json"), "someone").Calibration);
                }
            }
        }

        [Fact]
        public void ScaleBarsShowWithTheDebugLinesOfTheirLength()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.configSystem.Debug = "true";
                w.Form.OpenPicture(PictureTests.MakePicture(w.Folder, "0001.jpg", 320, 240, Color.Gray));
                w.Form.RegisterCalibration("x10", 200, 100, "µm");
                // This is polled with WaitFor, since the lines may be added after
                // RegisterCalibration returns; 0 and 1 tag the vertical and the horizontal bar.
                Assert.True(w.WaitFor(() => System.Array.IndexOf(w.History, "DrawScalers Height(0):200(100)") >= 0
                    && System.Array.IndexOf(w.History, "DrawScalers Width(1):200(100)") >= 0));
            }
        }
    }
}
