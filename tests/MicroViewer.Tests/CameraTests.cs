using System.Linq;
using EDSDKLib;
using Nikon;
using Xunit;

namespace MicroViewer.Tests
{
    public class CameraTests
    {
        /// <summary>
        /// Makes one choice per picker; white balance index 3 is the Cloudy entry on both cameras,
        /// as the asserts on the camera values show.
        /// </summary>
        static void ChooseSettings(Form1 form)
        {
            form.comboBoxISO.SelectedItem = "400";
            form.comboBoxShutterSpeed.SelectedItem = "1/125";
            form.comboBoxWhiteBalance.SelectedIndex = 3;
            form.comboBoxExposureCompensation.SelectedItem = "2/3";
        }

        static void AssertPickersShow(Form1 form)
        {
            Assert.Equal("400", form.comboBoxISO.Text);
            Assert.Equal("1/125", form.comboBoxShutterSpeed.Text);
            Assert.Equal(3, form.comboBoxWhiteBalance.SelectedIndex);
            Assert.Equal("2/3", form.comboBoxExposureCompensation.Text);
        }

        [Fact]
        public void CanonSettingsChosenInTheWindowReachTheCamera()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.connectCanonToolStripMenuItem.PerformClick();
                Assert.Contains("Connected: Canon stand-in camera", w.History);
                Assert.Equal("Mode: M", w.Form.labelMode.Text);
                SDKHandler camera = ((CameraHandlerCanon)w.Form.cameraHandler).sdkHandler;
                // The value is set on the camera side, not in the window, so the picker has to
                // follow it with "-1".
                camera.SetSetting(EDSDK.PropID_ExposureCompensation, CameraValues.EV("-1"));
                Assert.Equal("-1", w.Form.comboBoxExposureCompensation.Text);

                ChooseSettings(w.Form);
                Assert.Equal("400", CameraValues.ISO(camera.GetSetting(EDSDK.PropID_ISOSpeed)));
                Assert.Equal("1/125", CameraValues.TV(camera.GetSetting(EDSDK.PropID_Tv)));
                Assert.Equal((uint)EDSDK.WhiteBalance_Cloudy, camera.GetSetting(EDSDK.PropID_WhiteBalance));
                Assert.Equal("2/3", CameraValues.EV(camera.GetSetting(EDSDK.PropID_ExposureCompensation)));
                AssertPickersShow(w.Form);

                // After disconnecting, the pickers are empty and the mode shows "-"; reconnecting
                // shows 400 again, the value the camera kept.
                w.Form.disconnectToolStripMenuItem.PerformClick();
                Assert.Empty(w.Form.comboBoxISO.Items);
                Assert.Equal("Mode: -", w.Form.labelMode.Text);
                w.Form.connectCanonToolStripMenuItem.PerformClick();
                Assert.Equal("400", w.Form.comboBoxISO.Text);
            }
        }

        [Fact]
        public void TheWindowFollowsAModeChangedOnTheCanon()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.connectCanonToolStripMenuItem.PerformClick();
                SDKHandler camera = ((CameraHandlerCanon)w.Form.cameraHandler).sdkHandler;
                // The change is made on the camera alone, and the label has to follow without any
                // action in the window.
                camera.SetSetting(EDSDK.PropID_AEMode, EDSDK.AEMode_Program);
                Assert.Equal("Mode: P", w.Form.labelMode.Text);
                // In program mode the camera offers no shutter speed to choose.
                Assert.Empty(w.Form.comboBoxShutterSpeed.Items);
                camera.SetSetting(EDSDK.PropID_AEMode, EDSDK.AEMode_Manual);
                Assert.Equal("Mode: M", w.Form.labelMode.Text);
                Assert.NotEmpty(w.Form.comboBoxShutterSpeed.Items);
            }
        }

        [Fact]
        public void NikonSettingsChosenInTheWindowReachTheCamera()
        {
            using (TestWindow w = new TestWindow())
            {
                w.ConnectNikon();
                Assert.Contains("Connected: Nikon Stand-in camera", w.History);
                Assert.Equal("Mode: M", w.Form.labelMode.Text);
                NikonDevice device = w.Form.nikonDevice;

                ChooseSettings(w.Form);
                Assert.Equal("400", device.GetEnum(eNkMAIDCapability.kNkMAIDCapability_Sensitivity).ToString());
                Assert.Equal("1/125", device.GetEnum(eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed).ToString());
                Assert.Equal("Cloudy", device.GetEnum(eNkMAIDCapability.kNkMAIDCapability_WBMode).ToString());
                // The Nikon holds exposure compensation as a range value, so 2/3 is compared as a
                // number to six places.
                Assert.Equal(2.0 / 3.0, device.GetRange(eNkMAIDCapability.kNkMAIDCapability_ExposureComp).Value, 6);
                // The 19 entries are the thirds from -3 to 3. The count is polled first, and
                // refilling the box directly must leave the same 19 rather than adding to them.
                Assert.True(w.WaitFor(() => w.Form.comboBoxExposureCompensation.Items.Count == 19));
                w.Form.cameraHandler.DisplayExposureCompensation(w.Form.comboBoxExposureCompensation);
                Assert.Equal(19, w.Form.comboBoxExposureCompensation.Items.Count);
                AssertPickersShow(w.Form);

                w.Form.disconnectToolStripMenuItem.PerformClick();
                Assert.Empty(w.Form.comboBoxWhiteBalance.Items);
            }
        }

        [Fact]
        public void TheWindowFollowsAModeChangedOnTheNikonAndClosingEndsLiveView()
        {
            using (TestWindow w = new TestWindow())
            {
                w.ConnectNikon();
                NikonDevice device = w.Form.nikonDevice;
                NikonEnum mode = device.GetEnum(eNkMAIDCapability.kNkMAIDCapability_ExposureMode);
                // Index 0 of the exposure mode list shows as P and index 3 as M.
                mode.Index = 0;
                device.SetEnum(eNkMAIDCapability.kNkMAIDCapability_ExposureMode, mode);
                Assert.Equal("Mode: P", w.Form.labelMode.Text);
                mode.Index = 3;
                device.SetEnum(eNkMAIDCapability.kNkMAIDCapability_ExposureMode, mode);
                Assert.Equal("Mode: M", w.Form.labelMode.Text);

                w.Form.liveViewToolStripMenuItem.PerformClick();
                Assert.True(device.LiveViewEnabled);
                // The handler is kept before disconnecting so that the closed one can still be
                // called below.
                ICameraHandler nikon = w.Form.cameraHandler;
                w.Form.disconnectToolStripMenuItem.PerformClick();
                // Disconnecting also ends live view on the device and stops the Nikon frame timer.
                Assert.False(device.LiveViewEnabled);
                Assert.False(w.Form.liveViewTimerNikon.Enabled);
                // A closed handler does nothing.
                nikon.SetUnsigned(eNkMAIDCapability.kNkMAIDCapability_SaveMedia, (uint)eNkMAIDSaveMedia.kNkMAIDSaveMedia_Card);
            }
        }

        /// <summary>
        /// A mixed number is the whole plus the fraction, with the sign on the whole, so "-1 1/3"
        /// is -4/3.
        /// </summary>
        [Theory]
        [InlineData("0", 0.0)]
        [InlineData("2", 2.0)]
        [InlineData("-2/3", -2.0 / 3.0)]
        [InlineData("1 1/3", 4.0 / 3.0)]
        [InlineData("-1 1/3", -4.0 / 3.0)]
        public void EvConvertReadsTheHandlersTexts(string text, double ev)
        {
            using (Form1 form = new Form1())
            {
                Assert.Equal(ev, form.EvConvert(text), 9);
            }
        }

        [Fact]
        public void EvConvertReadsEveryCanonExposureStepInThirds()
        {
            using (Form1 form = new Form1())
            {
                // Canon codes run in thirds from -3: code 0 is -3, code 9 is 0 and code 18 is 3.
                // The loop stops at the first code for which EV returns "".
                for (uint code = 0; CameraValues.EV(code) != ""; code++)
                    Assert.Equal(-3.0 + code / 3.0, form.EvConvert(CameraValues.EV(code)), 9);
            }
        }

        [Fact]
        public void EachWhiteBalanceEntryIsPassedAsTheCodeBothHandlersKnowByThatEntry()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.connectCanonToolStripMenuItem.PerformClick();
                // Each of the eight entries must read back as the same index: through GetWBIndex
                // on the Canon, and through NikonWBToCoBoxIdx of the Nikon's WB name.
                for (int i = 0; i < 8; i++)
                {
                    w.Form.comboBoxWhiteBalance.SelectedIndex = i;
                    Assert.Equal(i, w.Form.cameraHandler.GetWBIndex());
                }
                // Connecting the Nikon replaces the Canon handler, and the entries are then walked
                // from 7 down to 0.
                w.ConnectNikon();
                for (int i = 7; i >= 0; i--)
                {
                    w.Form.comboBoxWhiteBalance.SelectedIndex = i;
                    Assert.Equal(i, CameraHandlerNikon.NikonWBToCoBoxIdx(w.Form.nikonDevice.GetEnum(eNkMAIDCapability.kNkMAIDCapability_WBMode).ToString()));
                }
            }
        }

        [Fact]
        public void ExposureCompensationSnapsToTheCamerasSteps()
        {
            using (TestWindow w = new TestWindow())
            {
                w.Form.connectCanonToolStripMenuItem.PerformClick();
                ICameraHandler canon = w.Form.cameraHandler;
                // A value takes the nearest step the camera lists; beyond 3 EV it is clamped.
                Assert.Equal("1/3", canon.ExposureCompensationToString(0.4));
                Assert.Equal("-1 1/3", canon.ExposureCompensationToString(-1.3));
                Assert.Equal("3", canon.ExposureCompensationToString(5));
                w.ConnectNikon();
                ICameraHandler nikon = w.Form.cameraHandler;
                // 0.5 lies exactly between 1/3 and 2/3 and is expected as 2/3 on the Nikon; -5 is
                // clamped to -3.
                Assert.Equal("2/3", nikon.ExposureCompensationToString(0.5));
                Assert.Equal("-1 1/3", nikon.ExposureCompensationToString(-1.3));
                Assert.Equal("-3", nikon.ExposureCompensationToString(-5));
            }
        }
    }
}
