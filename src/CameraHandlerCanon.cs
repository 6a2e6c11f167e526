/*
 * Drives a Canon camera through an SDKHandler and fills the form's combo boxes from the setting
 * values the camera reports. OpenSession takes the first camera found and caches its
 * exposure-compensation values. ExposureCompensationToString later searches those values to turn a
 * decimal EV into the nearest string the camera offers. A private save-target field remembers what
 * was last sent, so live view, photos and filming send the host target and capacity only when the
 * target changes, while video recording puts it back on the card. Property events are passed on to
 * the form together with an event kind.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EDSDKLib;
using Nikon;

namespace MicroViewer
{
    internal class CameraHandlerCanon : ICameraHandler
    {
        /// <summary>
        /// Receives forwarded property events and the video-recording flag, and supplies EvConvert
        /// for parsing EV strings.
        /// </summary>
        Form1 parentForm;
        /// <summary>
        /// Last save target sent to the camera; it is compared before each capture so that
        /// PropID_SaveTo and SetCapacity are sent only on a change.
        /// </summary>
        EDSDK.EdsSaveTo _cameraSaveMode;
        public SDKHandler sdkHandler;
        #region プロパティ
        /// <summary>
        /// Raw exposure-compensation values read in OpenSession; ExposureCompensationToString
        /// iterates this list, so it needs a prior successful OpenSession.
        /// </summary>
        IList<int> EvList { get; set; }
        public bool IsFilming { get; private set; }
        /// <summary>
        /// Live-view state is read from the SDK handler rather than kept here; the setter discards
        /// its value.
        /// </summary>
        public bool IsLiveViewOn { get { return sdkHandler.IsLiveViewOn; } private set { } }
        public bool IsNikon { get { return false; } }
        #endregion


        #region コンストラクタ
        public CameraHandlerCanon(Form1 form)
        {
            sdkHandler = new SDKHandler();
            parentForm = form;
        }
        #endregion
        

        #region メソッド
        /// <summary>
        /// Returns the first camera's device description, or null when the list is null or empty;
        /// in that case no session is opened and EvList keeps its previous value.
        /// </summary>
        public string OpenSession()
        {
            // A new session starts from the camera card as the save target. The next live view,
            // photo or film then switches it to the host once.
            _cameraSaveMode = EDSDK.EdsSaveTo.Camera;
            List<Camera> cameraList = sdkHandler.GetCameraList();

            if (cameraList != null && cameraList.Count != 0)
            {
                sdkHandler.OpenSession(cameraList[0]);

                //Initialize list of exposure comp. values
                EvList = sdkHandler.GetSettingsList(EDSDK.PropID_ExposureCompensation);

                if (cameraList.Count != 0)
                    return cameraList[0].Info.szDeviceDescription;
                else
                    return null;
            }
            else
                return null;
        }

        public void CloseSession()
        {
            sdkHandler.CloseSession();
        }

        public void SetShutterSpeed(string arg)
        {
            sdkHandler.SetSetting(EDSDK.PropID_Tv, CameraValues.TV(arg));
        }

        public void SetISO(string arg)
        {
            sdkHandler.SetSetting(EDSDK.PropID_ISOSpeed, CameraValues.ISO(arg));
        }

        public void SetWB(uint canonWb)
        {
            sdkHandler.SetSetting(EDSDK.PropID_WhiteBalance, canonWb);
        }

        public int GetWBIndex()
        {
            // Maps the camera's white-balance constant to the position used by
            // DisplayWhiteBalance; any other value yields -1.
            int wb = (int)(sdkHandler.GetSetting(EDSDK.PropID_WhiteBalance));
            switch (wb)
            {
                case EDSDK.WhiteBalance_Auto:
                    return 0;
                case EDSDK.WhiteBalance_Daylight:
                    return 1;
                case EDSDK.WhiteBalance_Shade:
                    return 2;
                case EDSDK.WhiteBalance_Cloudy:
                    return 3;
                case EDSDK.WhiteBalance_Tangsten:
                    return 4;
                case EDSDK.WhiteBalance_Fluorescent:
                    return 5;
                case EDSDK.WhiteBalance_Strobe:
                    return 6;
                case EDSDK.WhiteBalance_WhitePaper:
                    return 7;
                default:
                    return -1;
            }
        }

        public void PropertyChanged(uint inPropertyID, uint inParameter, IntPtr inContext)
        {
            // PropertyChanged reaches the form as PropertyEvent_PropertyChanged, and
            // PropertyValueChanged below as PropertyEvent_PropertyDescChanged, so one form handler
            // can tell the two apart.
            parentForm.Canon_SDK_PropertyEvent(EDSDK.PropertyEvent_PropertyChanged, inPropertyID, inParameter, inContext);
        }
                
        public void PropertyValueChanged(uint inPropertyID, uint inParameter, IntPtr inContext)
        {
            parentForm.Canon_SDK_PropertyEvent(EDSDK.PropertyEvent_PropertyDescChanged, inPropertyID, inParameter, inContext);
        }

        public string GetExposureCompensation()
        {
            return CameraValues.EV(sdkHandler.GetSetting(EDSDK.PropID_ExposureCompensation));
        }

        public void SetExposureCompensation(double fEv)
        {
            // The decimal is first snapped to the nearest string in EvList and then turned back
            // into the camera's raw value, so only listed values are sent.
            string exposureComp = ExposureCompensationToString(fEv);
            sdkHandler.SetSetting(EDSDK.PropID_ExposureCompensation, CameraValues.EV(exposureComp));
        }

        public bool IsPMode()
        {
            return (sdkHandler.GetSetting(EDSDK.PropID_AEMode) == EDSDK.AEMode_Program);
        }

        public bool IsMMode()
        {
            return (sdkHandler.GetSetting(EDSDK.PropID_AEMode) == EDSDK.AEMode_Manual);
        }

        /// <summary>
        /// Every entry is formatted with CameraValues.EV, whatever propId is; if the current
        /// value's text isn't in the list, IndexOf gives -1 and the box shows no selection.
        /// </summary>
        public void SetComboBox(uint propId, ComboBox comboBox)
        {
            //Initialize the list that contains all possible options the camera has.
            List<int> valuesList = sdkHandler.GetSettingsList(propId);

            comboBox.Items.Clear();

            //Add strings in the Combo box based on options above
            foreach (int settingsValue in valuesList)
            {
                comboBox.Items.Add(CameraValues.EV((uint)settingsValue));
            }
            //Set the current value as the selected item.
            comboBox.SelectedIndex = comboBox.Items.IndexOf(CameraValues.EV(sdkHandler.GetSetting(propId)));
        }

        /// <summary>
        /// Clamps to -3..+3 and returns the EvList entry whose parsed value is nearest. Because the
        /// test is strictly less-than, the first of two equally near entries is kept. For example,
        /// entries parsing to 0, 0.33 and 0.67 with fEv 0.4 give differences 0.4, 0.07 and 0.27, so
        /// the 0.33 entry wins. The 999 start lies above any difference in this range; an empty
        /// EvList returns "0".
        /// </summary>
        public string ExposureCompensationToString(double fEv)
        {
            if (fEv < -3.0)
                fEv = -3.0;
            if (fEv > 3.0)
                fEv = 3.0;

            double minDif = 999.0;
            string strVal = null;

            foreach (var settingsValue in EvList)
            {
                string s = CameraValues.EV((uint)settingsValue);
                double fs = parentForm.EvConvert(s);
                if (Math.Abs(fs - fEv) < minDif)
                {
                    strVal = s;
                    minDif = Math.Abs(fs - fEv);
                }
            }
            return (strVal == null) ? "0" : strVal;
        }

        public void DisplayISO(ComboBox comboBox)
        {
            List<int> valuesList = sdkHandler.GetSettingsList(EDSDK.PropID_ISOSpeed);

            comboBox.Items.Clear();

            foreach (int settingsValue in valuesList)
            {
                comboBox.Items.Add(CameraValues.ISO((uint)settingsValue));
            }
            comboBox.SelectedIndex = comboBox.Items.IndexOf(CameraValues.ISO(sdkHandler.GetSetting(EDSDK.PropID_ISOSpeed)));
        }

        public void DisplayExposureCompensation(ComboBox comboBox)
        {
            List<int> valuesList = sdkHandler.GetSettingsList(EDSDK.PropID_ExposureCompensation);

            comboBox.Items.Clear();

            foreach (int settingsValue in valuesList)
            {
                comboBox.Items.Add(CameraValues.EV((uint)settingsValue));
            }
            comboBox.SelectedIndex = comboBox.Items.IndexOf(CameraValues.EV(sdkHandler.GetSetting(EDSDK.PropID_ExposureCompensation)));
        }

        public void DisplayShutterSpeed(ComboBox comboBox)
        {
            List<int> valuesList = sdkHandler.GetSettingsList(EDSDK.PropID_Tv);

            comboBox.Items.Clear();

            foreach (int settingsValue in valuesList)
            {
                comboBox.Items.Add(CameraValues.TV((uint)settingsValue));
            }
            comboBox.SelectedIndex = comboBox.Items.IndexOf(CameraValues.TV(sdkHandler.GetSetting(EDSDK.PropID_Tv)));
        }

        /// <summary>
        /// Eight fixed labels whose positions match the 0–7 results of GetWBIndex; a -1 index
        /// clears the selection.
        /// </summary>
        public void DisplayWhiteBalance(ComboBox comboBox)
        {
            comboBox.Items.Clear();

            comboBox.Items.Add("オート");
            comboBox.Items.Add("太陽光");
            comboBox.Items.Add("日陰");
            comboBox.Items.Add("くもり");
            comboBox.Items.Add("白熱電球");
            comboBox.Items.Add("白色蛍光灯");
            comboBox.Items.Add("ストロボ");
            comboBox.Items.Add("マニュアル");

            comboBox.SelectedIndex = GetWBIndex();
        }

        public void StartVideoRecording()
        {
            // Recording isn't started here. The method puts the save target back on the card and
            // records that in _cameraSaveMode, so the next live view, photo or film switches to
            // the host again. It then raises the form's StartRealVideoRecordingCanon flag.
            sdkHandler.SetSetting(EDSDK.PropID_SaveTo, (uint)EDSDK.EdsSaveTo.Camera);
            _cameraSaveMode = EDSDK.EdsSaveTo.Camera;

            parentForm.StartRealVideoRecordingCanon = true;
        }

        public void StopVideoRecording()
        {
            sdkHandler.StopFilming();
        }

        public void SetFocus(uint driveLensDir)
        {
            sdkHandler.SetFocus(driveLensDir);
        }

        // if the Camera card is out, no erorr will be triggered
        public void StartLiveView()
        {
            // to resume live view after real time video recording
            // need to stop the current live view
            // otherwise, EdsDownloadEvfImage will fail
            sdkHandler.StopLiveView();

            // Same save-target switch as in TakePhoto and StartFilming; SetCapacity follows each
            // switch to the host.
            if (_cameraSaveMode != EDSDK.EdsSaveTo.Host)
            {
                _cameraSaveMode = EDSDK.EdsSaveTo.Host;
                sdkHandler.SetSetting(EDSDK.PropID_SaveTo, (uint)EDSDK.EdsSaveTo.Host); //EdsSaveTo.Host: module PC; EdsSaveTo.Camera: initial card
                sdkHandler.SetCapacity();
            }

            sdkHandler.StartLiveView();
        }


        public void StopLiveView()
        {
            sdkHandler.StopLiveView();
        }

        // if the Camera card is out, no erorr will be triggered
        public void TakePhoto(uint mSec)
        {
            if (_cameraSaveMode != EDSDK.EdsSaveTo.Host)
            {
                _cameraSaveMode = EDSDK.EdsSaveTo.Host;
                sdkHandler.SetSetting(EDSDK.PropID_SaveTo, (uint)EDSDK.EdsSaveTo.Host); //EdsSaveTo.Host: module PC; EdsSaveTo.Camera: initial card
                sdkHandler.SetCapacity();
            }

            // mSec is passed on unchanged; the parameterless overload below skips the save-target
            // check.
            sdkHandler.TakePhoto(mSec);
        }

        public void TakePhoto()
        {
            sdkHandler.TakePhoto();
        }

        public void StartFilming(string path)
        {
            if (_cameraSaveMode != EDSDK.EdsSaveTo.Host)
            {
                _cameraSaveMode = EDSDK.EdsSaveTo.Host;
                sdkHandler.SetSetting(EDSDK.PropID_SaveTo, (uint)EDSDK.EdsSaveTo.Host);
                sdkHandler.SetCapacity();
            }

            // The path is handed to the SDK handler only after the host has been made the save
            // target.
            sdkHandler.StartFilming(path);
        }

        /// <summary>
        /// Raw capability writes are acted on only by the Nikon handler; here the call returns at
        /// once.
        /// </summary>
        public void SetUnsigned(Nikon.eNkMAIDCapability capability, uint value)
        {
            return;
        }

        #endregion
    }
}
