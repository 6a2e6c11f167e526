/*
 * Drives a Nikon device behind the same ICameraHandler calls the form uses for Canon, translating
 * Canon EDSDK property IDs and white-balance constants into Nikon capabilities. The constructor
 * routes the device's capture, image, video and capability events to the form, and CloseSession
 * removes those routes. OpenSession caches range and enum snapshots of five capabilities. The
 * Display, Set and Is methods work from these snapshots, which the Get methods refresh from the
 * device. Exposure compensation is shown as whole numbers and fractions such as "-1 1/3", with the
 * step size taken from the camera's range.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using EDSDKLib;
using Nikon;

namespace MicroViewer
{
    public class CameraHandlerNikon : ICameraHandler
    {
        /// <summary>
        /// Supplies the event handlers, liveViewTimerNikon, AddHistory, EvConvert and the
        /// video-recording forms used below.
        /// </summary>
        private Form1 _parentForm;
        private Nikon.NikonDevice _device;

        /// <summary>
        /// Snapshots read in OpenSession and refreshed by the Get methods; SetCapability changes
        /// them in place before sending them to the device. CloseSession sets them to null.
        /// </summary>
        private Nikon.NikonRange _nikonRangeExposureComp;
        private Nikon.NikonEnum _nikonEnumSensitivity;
        private Nikon.NikonEnum _nikonEnumExposureMode;
        private Nikon.NikonEnum _nikonEnumShutterSpeed;
        private Nikon.NikonEnum _nikonEnumWBMode;

        public bool IsFilming { get; private set; }
        public bool IsLiveViewOn { get; private set; }
        public bool IsNikon { get { return true; } }

        /// <summary>
        /// With a null device nothing is subscribed, and the methods that touch the device return
        /// early.
        /// </summary>
        public CameraHandlerNikon(Form1 parentForm, Nikon.NikonDevice device)
        {
            _parentForm = parentForm;
            _device = device;
            if (_device == null)
                return;

            _device.CapabilityValueChanged += new Nikon.CapabilityChangedDelegate(_parentForm.Nikon_CapabilityValueChanged);
            _device.ImageReady += new Nikon.ImageReadyDelegate(_parentForm.Nikon_ImageReady);
            _device.CaptureComplete += new Nikon.CaptureCompleteDelegate(_parentForm.Nikon_CaptureComplete);
            _device.VideoFragmentReady += new Nikon.VideoFragmentReadyDelegate(_parentForm.Nikon_VideoFragmentReady);
            _device.VideoRecordingInterrupted += new Nikon.VideoRecordingInterruptedDelegate(_parentForm.Nikon_VideoRecordingInterrupted);
        }

        public string OpenSession()
        {
            if (_device == null)
                return null;

            // Display, Set and Is calls read these snapshots without reloading them, so they must
            // be taken first.
            _nikonRangeExposureComp = _device.GetRange(Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp);
            _nikonEnumExposureMode = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode);
            _nikonEnumSensitivity = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity);
            _nikonEnumShutterSpeed = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed);
            _nikonEnumWBMode = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode);
            // Returns the device name prefixed with "Nikon ", or null without a device.
            return "Nikon " + _device.Name;
        }

        public void CloseSession()
        {
            _nikonRangeExposureComp = null;
            _nikonEnumExposureMode = null;
            _nikonEnumSensitivity = null;
            _nikonEnumShutterSpeed = null;
            _nikonEnumWBMode = null;
            // Live view is turned off while the device is still known, and its events go back
            // to nobody, so that a new handler for the same device gets each event once.
            StopLiveView();
            if (_device != null)
            {
                _device.CapabilityValueChanged -= _parentForm.Nikon_CapabilityValueChanged;
                _device.ImageReady -= _parentForm.Nikon_ImageReady;
                _device.CaptureComplete -= _parentForm.Nikon_CaptureComplete;
                _device.VideoFragmentReady -= _parentForm.Nikon_VideoFragmentReady;
                _device.VideoRecordingInterrupted -= _parentForm.Nikon_VideoRecordingInterrupted;
            }
            _device = null;
        }

        public void StartVideoRecording()
        {
            if (_device == null) return;
            // Recording needs live view enabled on the device. The device flag is set directly
            // rather than through StartLiveView, so IsLiveViewOn and the form's timer are not
            // touched.
            _device.LiveViewEnabled = true;
            _device.StartRecordVideo();
            IsFilming = true;

            _parentForm.ShowVideoRecordingControlsForm();
            _parentForm.ShowVideoRecordingTimerForm();
        }

        public void StopVideoRecording()
        {
            if (_device == null) return;
            _device.StopRecordVideo();
            _device.LiveViewEnabled = false;
            IsFilming = false;
        }

        public void StartLiveView()
        {
            // Repeated calls do nothing while the flag is set; the form's timer starts only after
            // the device has accepted live view.
            if (IsLiveViewOn) return;
            if (_device == null) return;
            _device.LiveViewEnabled = true;
            IsLiveViewOn = true;
            _parentForm.liveViewTimerNikon.Start();
        }

        public void StopLiveView()
        {
            // State and timer are reset first and without conditions, and a failure to turn off
            // device live view is swallowed, so CloseSession can go on to unhook events.
            IsLiveViewOn = false;
            _parentForm.liveViewTimerNikon.Stop();
            if (_device != null)
            {
                try
                {
                    _device.LiveViewEnabled = false;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Bulb exposure: capture opens now and a one-shot timer closes it mSec milliseconds later,
        /// so 2000 gives a two-second exposure. System.Timers.Timer rejects an interval of zero, so
        /// mSec must be positive.
        /// </summary>
        public void TakePhoto(uint mSec)
        {
            if (_device == null)
                return;
            _device.StartBulbCapture();
            System.Timers.Timer timer = new System.Timers.Timer { Interval = mSec, AutoReset = false };
            timer.Elapsed += TimerElapsed;
            timer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. It disposes its own timer, then ends the bulb exposure
        /// unless CloseSession has cleared the device in the meantime.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            ((System.Timers.Timer)sender).Dispose();
            if (_device == null) return;
            _device.StopBulbCapture();
        }

        public void TakePhoto()
        {
            if (_device == null)
                return;
            try
            {
                _device.Capture();
            }
            catch (Nikon.NikonException e)
            {
                // An out-of-focus result gets a fixed message. Other Nikon errors are logged by
                // their enum name with the 14-character "kNkMAIDResult_" prefix removed.
                // Exceptions of other types reach the caller.
                if (e.ErrorCode == Nikon.eNkMAIDResult.kNkMAIDResult_OutOfFocus)
                {
                    _parentForm.AddHistory("Error: Cannot set focus", false);
                } else
                {
                    string msg = e.ErrorCode.ToString();
                    if (msg.StartsWith("kNkMAIDResult_"))
                        msg = msg.Substring(14);
                    _parentForm.AddHistory("Error: " + msg, false);
                }
            }
        }

        public void SetShutterSpeed(string arg)
        {
            SetCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed, arg);
        }

        public void SetISO(string arg)
        {
            SetCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity, arg);
        }

        public void SetWB(uint canonWb)
        {
            // Translates a Canon white-balance constant into the Nikon mode name that
            // SetCapability looks up. The value 9 maps to "Kelvin", and any other unlisted value
            // leaves the name empty.
            string nikonWb = "";
            switch (canonWb)
            {
                case EDSDK.WhiteBalance_Auto: nikonWb = "Auto"; break;
                case EDSDK.WhiteBalance_Daylight: nikonWb = "Sunny"; break;
                case EDSDK.WhiteBalance_Shade: nikonWb = "Shade"; break;
                case EDSDK.WhiteBalance_Cloudy: nikonWb = "Cloudy"; break;
                case EDSDK.WhiteBalance_Tangsten: nikonWb = "Incandescent"; break;
                case EDSDK.WhiteBalance_Fluorescent: nikonWb = "Fluorescent"; break;
                case EDSDK.WhiteBalance_Strobe: nikonWb = "Flash"; break;
                case EDSDK.WhiteBalance_WhitePaper: nikonWb = "Measure"; break;
                case 9: nikonWb = "Kelvin"; break;
            }

            SetCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode, nikonWb);
        }

        public int GetWBIndex()
        {
            if (_device == null)
                return -1;

            // Reads the cached snapshot, so the index reflects the last OpenSession or GetWBMode
            // rather than a fresh device query.
            string wb = _nikonEnumWBMode.ToString();
            return NikonWBToCoBoxIdx(wb);
        }

        /// <summary>
        /// Same 0–7 order as the Canon handler's list; names not listed, "Kelvin" among them, give
        /// -1.
        /// </summary>
        public static int NikonWBToCoBoxIdx(string wbStr)
        {
            int val = -1;
            switch (wbStr)
            {
                case "Auto": val = 0; break;
                case "Sunny": val = 1; break;
                case "Shade": val = 2; break;
                case "Cloudy": val = 3; break;
                case "Incandescent": val = 4; break;
                case "Fluorescent": val = 5; break;
                case "Flash": val = 6; break;
                case "Measure": val = 7; break;
            }
            return val;
        }

        public void PropertyChanged(uint inPropertyID, uint inParameter, IntPtr inContext)
        {
            // An AE mode event is reported to the form's Nikon callback as an exposure-mode
            // change; other IDs are ignored.
            switch (inPropertyID)
            {
                case EDSDK.PropID_AEMode:
                    _parentForm.Nikon_CapabilityValueChanged(_device, Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode);
                    break;
            }
        }

        public void PropertyValueChanged(uint inPropertyID, uint inParameter, IntPtr inContext)
        {
            if (_device == null)
                return;
            switch (inPropertyID)
            {
                // Aperture and shutter-speed events are both reported as exposure-mode changes.
                case EDSDK.PropID_Av:
                case EDSDK.PropID_Tv:
                    _parentForm.Nikon_CapabilityValueChanged(_device, Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode);
                    break;
            }
        }

        public void SetExposureCompensation(double fEv)
        {
            if (_device == null)
                return;
            // The value is clamped and rounded to thirds of a stop before it is sent, e.g. 1.4
            // becomes "1 1/3".
            string exposureComp = ExposureCompensationToString(fEv);
            SetCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp, exposureComp);
        }

        public bool IsPMode()
        {
            if (_device == null)
                return false;
            // Compares the cached exposure-mode text, last read by OpenSession or GetExposureMode.
            string s = _nikonEnumExposureMode.ToString();
            return (s == "0");
        }

        public bool IsMMode()
        {
            if (_device == null)
                return false;
            string s = _nikonEnumExposureMode.ToString();
            return (s == "3");
        }

        public void SetComboBox(uint propId, ComboBox comboBox)
        {
            if (_device == null) return;
            Nikon.eNkMAIDCapability capability = PropIdToCapability(propId);
            // Only exposure mode and exposure compensation are filled in. For other IDs the box is
            // left cleared, though its Enabled state is still updated.
            comboBox.Enabled = _device.GetCapabilityInfo(capability).CanSet();
            comboBox.Items.Clear();

            Nikon.NikonEnum nikonEnum = null;
            switch (capability)
            {
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode:
                    nikonEnum = _nikonEnumExposureMode;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp:
                    AddNikonRange(comboBox, _nikonRangeExposureComp);
                    return;
            }
            if (nikonEnum != null)
            {
                comboBox.AddNikonEnum(nikonEnum);
                comboBox.SelectedIndex = nikonEnum.Index;
            }
        }

        /// <summary>
        /// Only adds items, so callers clear the box first. The step comes from the camera's range:
        /// a range of -5 to +5 with 31 steps gives (31-1)/10 = 3, so items run from -9 to 9 thirds,
        /// "-3" to "3". The list stays within ±3 whatever the camera's own limits are.
        /// </summary>
        private void AddNikonRange(ComboBox comboBox, Nikon.NikonRange nikonRange)
        {
            if (_device == null) return;
            Nikon.NkMAIDRange range = nikonRange.Range;
            int denominator = (int)((range.ulSteps - 1) / (range.lfUpper - range.lfLower));
            for (int val = -3 * denominator; val <= 3 * denominator; val++)
            {
                comboBox.Items.Add(ExposureCompToString(val, denominator));
            }
            // The current value is scaled and rounded the same way: 0.667 × 3 rounds to 2 and
            // selects "2/3". A value outside ±3 finds no item and leaves no selection.
            int ival = Convert.ToInt32(nikonRange.Value * denominator);
            int idx = comboBox.Items.IndexOf(ExposureCompToString(ival, denominator));
            comboBox.SelectedIndex = idx;
        }

        /// <summary>
        /// Unlike AddNikonRange, this uses a fixed step of thirds. Convert.ToInt32 rounds halves to
        /// even, so 0.5 gives 1.5, then 2, then "2/3".
        /// </summary>
        public string ExposureCompensationToString(double fEv)
        {
            if (fEv < -3.0)
                fEv = -3.0;
            if (fEv > 3.0)
                fEv = 3.0;
            int toSteps = 3;
            int intVal = Convert.ToInt32(fEv * toSteps);
            return ExposureCompToString(intVal, toSteps);
        }

        /// <summary>
        /// No lens drive is sent for this camera; the call has no effect, and neither does
        /// StartFilming below.
        /// </summary>
        public void SetFocus(uint driveLensDir)
        {
        }

        public void StartFilming(string path)
        {
        }

        public void DisplayISO(ComboBox comboBox)
        {
            DisplayCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity, comboBox);
        }

        public void DisplayExposureCompensation(ComboBox comboBox)
        {
            DisplayCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp, comboBox);
        }

        public void DisplayShutterSpeed(ComboBox comboBox)
        {
            DisplayCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed, comboBox);
        }

        public void DisplayWhiteBalance(ComboBox comboBox)
        {
            DisplayCapability(Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode, comboBox);
        }

        /// <summary>
        /// val counts steps of 1/denominator. Whole values print alone (6, 3 gives "2"). Below one
        /// stop, val / denominator truncates to 0 and would lose the sign, so the sign is written
        /// by hand (-2, 3 gives "-2/3"). Otherwise the truncated whole part carries the sign, and
        /// the remainder is taken from |val| (-4, 3 gives "-1 1/3"; 5, 3 gives "1 2/3").
        /// </summary>
        private string ExposureCompToString(int val, int denominator)
        {
            if (val % denominator == 0)
                return string.Format("{0}", val / denominator);

            if (val / denominator == 0)
            {
                string minus = val < 0 ? "-" : "";
                int valAbs = Math.Abs(val);
                return string.Format("{0}{1}/{2}", minus, valAbs % denominator, denominator);
            } else
            {
                int valAbs = Math.Abs(val);
                return string.Format("{0} {1}/{2}", val / denominator, valAbs % denominator, denominator);
            }
        }

        private void DisplayCapability(Nikon.eNkMAIDCapability capability, ComboBox comboBox)
        {
            if (_device == null)
                return;
            // A capability the camera reports as not settable disables the box, but the box is
            // still filled to show the current value.
            comboBox.Enabled = _device.GetCapabilityInfo(capability).CanSet();
            if (capability == Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp)
            {
                comboBox.Items.Clear();
                AddNikonRange(comboBox, _nikonRangeExposureComp);
                return;
            }

            // Unlisted capabilities return before the box is cleared, so its items stay as they
            // were.
            Nikon.NikonEnum nikonEnum = null;
            switch (capability)
            {
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity:
                    nikonEnum = _nikonEnumSensitivity;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode:
                    nikonEnum = _nikonEnumExposureMode;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed:
                    nikonEnum = _nikonEnumShutterSpeed;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode:
                    nikonEnum = _nikonEnumWBMode;
                    break;
                default:
                    return;
            }
            comboBox.Items.Clear();
            comboBox.AddNikonEnum(nikonEnum);
            comboBox.SelectedIndex = nikonEnum.Index;
        }

        /// <summary>
        /// Translates the Canon property IDs the form uses into Nikon capabilities. An unknown ID
        /// is logged as eight hex digits, e.g. 0x1A as "0000001A", and 0 is returned.
        /// </summary>
        private Nikon.eNkMAIDCapability PropIdToCapability(uint propId)
        {
            switch (propId)
            {
                case EDSDK.PropID_AEMode:
                    return Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode;
                case EDSDK.PropID_ISOSpeed:
                    return Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity;
                case EDSDK.PropID_WhiteBalance:
                    return Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode;
                case EDSDK.PropID_ExposureCompensation:
                    return Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp;
            }
            _parentForm.AddHistory("Error: Unknown Property \"" + propId.ToString("X8") + "\"", false);
            return (Nikon.eNkMAIDCapability)0;
        }

        #region  LiveView Image

        /// <summary>
        /// Null without a device; otherwise the device's current live-view frame.
        /// </summary>
        public Nikon.NikonLiveViewImage GetLiveViewImage()
        {
            if (_device == null)
                return null;
            return _device.GetLiveViewImage();
        }

        #endregion


        private void SetCapability(Nikon.eNkMAIDCapability capability, string arg)
        {
            if (_device == null) return;
            // The current value is compared as a thirds string, and the write is skipped when it
            // matches. Otherwise arg is parsed by the form's EvConvert, 0.0001 is added, and the
            // whole range snapshot is written back.
            if (capability == Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp)
            {
                string currentEC = ExposureCompensationToString(_nikonRangeExposureComp.Value);
                if (currentEC == arg)
                    return;

                double val = _parentForm.EvConvert(arg);
                val += 0.0001;
                _nikonRangeExposureComp.Value = val;
                _device.SetRange(capability, _nikonRangeExposureComp);
                return;
            }

            Nikon.NikonEnum nikonEnum = null;
            switch (capability)
            {
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity:
                    nikonEnum = _nikonEnumSensitivity;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode:
                    nikonEnum = _nikonEnumExposureMode;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed:
                    nikonEnum = _nikonEnumShutterSpeed;
                    break;
                case Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode:
                    nikonEnum = _nikonEnumWBMode;
                    break;
                default:
                    return;
            }
            // Enum capabilities are matched by their text; a text that is already current, or that
            // isn't found in the enum, sends nothing.
            if (nikonEnum.ToString() == arg)
                return;
            int index = nikonEnum.IndexOf(arg);
            if (index != -1)
            {
                nikonEnum.Index = index;
                _device.SetEnum(capability, nikonEnum);
            }
        }

        public string GetExposureCompensation()
        {
            if (_device == null) return "";
            _nikonRangeExposureComp = _device.GetRange(Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureComp);
            Nikon.NkMAIDRange range = _nikonRangeExposureComp.Range;
            // Uses the same step formula as AddNikonRange, so within ±3 the text matches one of
            // that list's items; the cached range is refreshed on the way.
            int denominator = (int)((range.ulSteps - 1) / (range.lfUpper - range.lfLower));
            int val = Convert.ToInt32(_nikonRangeExposureComp.Value * denominator);
            return ExposureCompToString(val, denominator);
        }

        public string GetSensitivity()
        {
            if (_device == null) return "";
            // Refreshing the snapshot also updates what DisplayISO and SetISO work from.
            _nikonEnumSensitivity = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_Sensitivity);
            return _nikonEnumSensitivity.ToString();
        }


        public string GetExposureMode()
        {
            if (_device == null) return "";
            // Refreshing the snapshot also updates what IsPMode and IsMMode compare against.
            _nikonEnumExposureMode = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_ExposureMode);
            return _nikonEnumExposureMode.ToString();
        }

        public string GetWBMode()
        {
            if (_device == null) return "";
            // Refreshing the snapshot also updates what GetWBIndex reads.
            _nikonEnumWBMode = _device.GetEnum(Nikon.eNkMAIDCapability.kNkMAIDCapability_WBMode);
            return _nikonEnumWBMode.ToString();
        }

        public void SetUnsigned(Nikon.eNkMAIDCapability capability, uint value)
        {
            if (_device == null) return;
            // Writes the raw value directly; the cached snapshots aren't updated by this call.
            _device.SetUnsigned(capability, value); 
        }
    }
}
