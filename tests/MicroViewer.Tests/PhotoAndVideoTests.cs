using System;
using System.Drawing;
using System.IO;
using System.Linq;
using EDSDKLib;
using Xunit;

namespace MicroViewer.Tests
{
    public class PhotoAndVideoTests
    {
        static void AssertLiveViewDeliversFrames(TestWindow w)
        {
            Image first = null;
            w.Form.liveViewToolStripMenuItem.PerformClick();
            Assert.True(w.Form.cameraHandler.IsLiveViewOn);
            // The first frame seen is kept, then the test waits for a different Image object,
            // which shows that live view goes on replacing frames.
            Assert.True(w.WaitFor(() => (first = first ?? w.Form.pictureBox.Image) != null));
            Assert.True(w.WaitFor(() => w.Form.pictureBox.Image != first));
            w.Form.liveViewToolStripMenuItem.PerformClick();
            Assert.False(w.Form.cameraHandler.IsLiveViewOn);
        }

        static void AssertPhotoAndBulbPhotoAreSaved(TestWindow w)
        {
            w.Form.takePhotoToolStripMenuItem.PerformClick();
            // Waits on the .json, the metadata written for the shot.
            Assert.True(w.WaitFor(() => File.Exists(w.Project("0001.json"))));
            w.Form.numericUpDownBulb.Value = 500;
            w.Form.bulbPhotoToolStripMenuItem.PerformClick();
            Assert.True(w.WaitFor(() => File.Exists(w.Project("0002.json"))));
            // The pause gives any further file time to show in the listing, which must hold
            // exactly two pairs numbered from 0001.
            w.Wait(300);
            Assert.Equal(new[] { "0001.jpg", "0001.json", "0002.jpg", "0002.json" }, Directory.GetFiles(w.Form.projectPath).Select(Path.GetFileName).OrderBy(n => n));
            ImageData data = new ImageData(w.Project("0002.json"), "someone");
            Assert.Equal("project", data.ProjectName);
            Assert.Equal("0002", data.ImageName);
            Assert.True((DateTime.Now - data.Timestamp).TotalMinutes < 1);
            // The file holds "User" as the user name, although it is read here with "someone".
            Assert.Contains("\"UserName\":\"User\"", File.ReadAllText(w.Project("0002.json")));
            Assert.Equal(w.Project("0002.jpg"), w.Form.imagePath);
        }

        static void AssertVideoIsRecorded(TestWindow w)
        {
            w.Form.startVideoToolStripMenuItem.PerformClick();
            // Recording opens two owned forms, which close again when it stops.
            Assert.Equal(2, w.Form.OwnedForms.Length);
            w.Wait(500);
            w.Form.stopVideoToolStripMenuItem.PerformClick();
            Assert.True(w.WaitFor(() => w.History.Contains("Video saved: " + w.Project("0001.mov"))));
            Assert.True(new FileInfo(w.Project("0001.mov")).Length > 0);
            Assert.Empty(w.Form.OwnedForms);
            w.Form.stopVideoToolStripMenuItem.PerformClick();
            // Stopping a second time only reports that nothing is being recorded.
            Assert.Equal("No video is being recorded", w.History.Last());
        }

        [Fact]
        public void CanonLiveViewPhotoAndBulbPhoto()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.takePhotoToolStripMenuItem.PerformClick();
                Assert.Equal("No camera connected", w.History.Last());
                // With no camera connected nothing is made, not even the project folder.
                Assert.False(Directory.Exists(w.Form.projectPath));

                w.Form.connectCanonToolStripMenuItem.PerformClick();
                AssertLiveViewDeliversFrames(w);
                AssertPhotoAndBulbPhotoAreSaved(w);
            }
        }

        [Fact]
        public void NikonLiveViewPhotoAndBulbPhotoAfterConnectingTwice()
        {
            using (TestWindow w = new TestWindow())
            {
                w.ConnectNikon();
                w.ConnectNikon();
                AssertLiveViewDeliversFrames(w);
                AssertPhotoAndBulbPhotoAreSaved(w);
                // The two captures, photo and bulb, give exactly two lines, so connecting twice
                // does not make each capture report twice.
                Assert.Equal(2, w.History.Count(line => line == "Capture complete"));
            }
        }

        [Fact]
        public void CanonVideo()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.connectCanonToolStripMenuItem.PerformClick();
                // The Canon video is started with live view already on, while the Nikon test
                // starts it without.
                w.Form.liveViewToolStripMenuItem.PerformClick();
                AssertVideoIsRecorded(w);
                // Photos taken after the video go to the PC again.
                Assert.Equal((uint)EDSDK.EdsSaveTo.Host, ((CameraHandlerCanon)w.Form.cameraHandler).sdkHandler.GetSetting(EDSDK.PropID_SaveTo));
            }
        }

        [Fact]
        public void NikonVideo()
        {
            using (TestWindow w = new TestWindow())
            {
                w.ConnectNikon();
                AssertVideoIsRecorded(w);
            }
        }

        [Fact]
        public void NikonVideoInterruptedByTurningLiveViewOffEndsTheRecording()
        {
            using (TestWindow w = new TestWindow())
            {
                w.ConnectNikon();
                w.Form.startVideoToolStripMenuItem.PerformClick();
                // Turning live view on and then off during recording ends it with an error and
                // leaves no file.
                w.Form.liveViewToolStripMenuItem.PerformClick();
                w.Form.liveViewToolStripMenuItem.PerformClick();
                Assert.True(w.WaitFor(() => w.History.Any(line => line.StartsWith("Error: video recording interrupted"))));
                Assert.False(w.Form.videoRecording);
                Assert.Empty(w.Form.OwnedForms);
                Assert.False(File.Exists(w.Project("0001.mov")));
            }
        }
    }
}
