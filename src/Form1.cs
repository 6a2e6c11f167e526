/*
 * The main window of a picture viewer that drives a Canon or Nikon camera through an
 * ICameraHandler, saves its photos and videos under numbered names in a project folder, and lets
 * the user measure and annotate the shown picture with the mouse. Camera callbacks arrive as
 * handler events and are passed through OnUiThread before they touch controls or shared fields.
 * The shared state is cameraHandler, projectPath, imagePath with imageData, and the pending
 * clickedPoints of the current tool. A photo follows one path: TakePhoto, the camera's event,
 * SavePhoto, then ShowPicture. Calibrations come from a key=value file; the chosen one is stored
 * in the picture's .json metadata and sets the scale bars and the units of the measurement labels.
 * The constructor must read MicroViewer.ini before anything else, because the folder paths,
 * colours and fonts all come from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EDSDKLib;
using Nikon;

namespace MicroViewer
{
    /// <summary>
    /// The main window: the picture with its measurements, annotations and scale bars, the camera
    /// settings and the history. Camera events may arrive on other threads; their work is handed
    /// to the UI thread.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// The tool that mouse clicks feed. toolToolStripMenuItem_Click parses menu item Tag
        /// strings against these names, so renaming a member breaks the menu item that carries that
        /// name.
        /// </summary>
        internal enum Tool { None, Distance, Angle, CircleArea, RectArea, LineDist, PolygonArea, Annotation, Calibration }

        /// <summary>
        /// Canon white-balance codes in the order of the white-balance picker (GetWBIndex,
        /// NikonWBToCoBoxIdx).
        /// </summary>
        static readonly uint[] WhiteBalanceCodes = { EDSDK.WhiteBalance_Auto, EDSDK.WhiteBalance_Daylight, EDSDK.WhiteBalance_Shade, EDSDK.WhiteBalance_Cloudy, EDSDK.WhiteBalance_Tangsten, EDSDK.WhiteBalance_Fluorescent, EDSDK.WhiteBalance_Strobe, EDSDK.WhiteBalance_WhitePaper };

        #region フィールド
        /// <summary>
        /// Its string properties are filled by name from MicroViewer.ini in the constructor.
        /// </summary>
        internal ConfigSystem configSystem = new ConfigSystem();
        internal ConfigMeasure configMeasure = new ConfigMeasure();
        /// <summary>
        /// Filled by LoadCalibrations from the calibration file. The calibration picker lists these
        /// by Name, and SelectedCalibration matches on that text.
        /// </summary>
        internal List<ConfigCalibration> calibrations = new List<ConfigCalibration>();
        /// <summary>
        /// The connected camera, or null when none is connected. The handlers check it before they
        /// send anything to the camera.
        /// </summary>
        internal ICameraHandler cameraHandler;
        /// <summary>
        /// The device from the most recent DeviceAdded event, handed to CameraHandlerNikon on
        /// connect. It stays null until the manager reports a device.
        /// </summary>
        internal NikonDevice nikonDevice;
        /// <summary>
        /// The folder that receives photos, videos, .json files and markup PNGs. It starts as the
        /// ini ProjectPath under the application folder and becomes the folder of any picture that
        /// is opened.
        /// </summary>
        internal string projectPath;
        internal string imagePath;
        /// <summary>
        /// Metadata of the shown picture. It is null before the first picture, and ShowPicture sets
        /// it to null for a moment on purpose.
        /// </summary>
        internal ImageData imageData;
        /// <summary>
        /// Measurements exist only in memory and are drawn over the picture. They are cleared
        /// whenever another picture is shown.
        /// </summary>
        internal List<Measure> measures = new List<Measure>();
        internal Tool tool = Tool.None;
        /// <summary>
        /// Clicks of the measurement in progress. They are emptied when a measurement completes,
        /// when the tool changes or when the measurements are cleared.
        /// </summary>
        internal List<PointF> clickedPoints = new List<PointF>();
        /// <summary>
        /// Set when recording starts. Nikon fragments and the Canon filming call both write to this
        /// path.
        /// </summary>
        internal string videoPath;
        /// <summary>
        /// Keeps recording from starting twice and keeps StopVideo from running when nothing is
        /// being recorded.
        /// </summary>
        internal bool videoRecording;
        NikonManager nikonManager;
        /// <summary>
        /// Open only between the first and the last fragment of a Nikon clip.
        /// </summary>
        FileStream videoFile;
        Form videoRecordingControlsForm;
        Form videoRecordingTimerForm;
        #endregion

        #region プロパティ
        /// <summary>
        /// Set by the Canon handler when the camera is ready to film; the window then starts it.
        /// </summary>
        public bool StartRealVideoRecordingCanon { get; set; }

        /// <summary>
        /// The ini file and the calibration file are both resolved against this folder.
        /// </summary>
        static string AppDirectory { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        /// <summary>
        /// Null for the Undefined entry and for any text that names no calibration. If two
        /// calibrations share a name, Find returns the first.
        /// </summary>
        ConfigCalibration SelectedCalibration { get { return calibrations.Find(c => c.Name == comboBoxCalibration.Text); } }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// The order matters. The ini settings must be applied before Version, ProjectPath,
        /// MeasureColor and CalibrationPath are read below.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // A missing ini file yields an empty dictionary, so every setting keeps its default.
            Dictionary<string, string> settings = ReadKeyValues(Path.Combine(AppDirectory, "MicroViewer.ini"));
            SetProperties(configSystem, settings);
            SetProperties(configMeasure, settings);
            Text = "MicroViewer " + configSystem.Version;
            projectPath = Path.Combine(AppDirectory, configSystem.ProjectPath);
            // Both scale bars call back into this form and draw in the measurement colour.
            scalerV.MainForm = scalerH.MainForm = this;
            scalerV.ForeColor = scalerH.ForeColor = MeasureColor;
            LoadCalibrations();

            nikonManager = new NikonManager();
            // Each new device replaces the one stored before, so a later connect uses the newest
            // device.
            nikonManager.DeviceAdded += (manager, device) => nikonDevice = device;
            AddHistory("Project folder: " + projectPath, false);
        }
        #endregion

        #region Settings
        /// <summary>
        /// Splits each line at its first '=' and trims both sides, so "Debug = true" gives the key
        /// Debug and the value true, and any later '=' stays in the value. Lines with no '=' or
        /// with '=' first are skipped, and a repeated key keeps its last value.
        /// </summary>
        static Dictionary<string, string> ReadKeyValues(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                        values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
            }
            return values;
        }

        /// <summary>
        /// Sets each string property of config from the value under its name.
        /// </summary>
        static void SetProperties(object config, Dictionary<string, string> values)
        {
            // Matching uses the dictionary's ordinal comparer, so keys must match property names
            // exactly, including case. Properties that have no key are left unchanged.
            foreach (PropertyInfo property in config.GetType().GetProperties())
            {
                string value;
                if (values.TryGetValue(property.Name, out value))
                    property.SetValue(config, value);
            }
        }

        /// <summary>
        /// True only when Debug parses as a Boolean true, in any letter case. A missing or
        /// unreadable value counts as false.
        /// </summary>
        bool IsDebug
        {
            get
            {
                bool debug;
                return bool.TryParse(configSystem.Debug, out debug) && debug;
            }
        }

        /// <summary>
        /// Color.FromName returns a colour with an ARGB value of 0 when the name is not a
        /// predefined colour.
        /// </summary>
        Color MeasureColor { get { return Color.FromName(configMeasure.DefaultColor); } }

        /// <summary>
        /// Parsed with the invariant culture, so "12.5" reads the same under every locale. The
        /// value is parsed again on each use, and text that is not a number throws FormatException.
        /// </summary>
        float MeasureFontSize { get { return float.Parse(configMeasure.DefaultFontSize, CultureInfo.InvariantCulture); } }
        #endregion

        #region History
        /// <summary>
        /// A debug line shows only when the Debug setting is on.
        /// </summary>
        public void AddHistory(string text, bool debug)
        {
            // Debug lines are filtered on the calling thread, before any marshalling.
            if (debug && !IsDebug)
                return;
            OnUiThread(() =>
            {
                listBoxHistory.Items.Add(text);
                // Scrolls the list so the newest entry is visible.
                listBoxHistory.TopIndex = listBoxHistory.Items.Count - 1;
            });
        }

        /// <summary>
        /// Work that arrives after the window is gone is dropped.
        /// </summary>
        void OnUiThread(Action action)
        {
            // BeginInvoke on a disposed control throws, so late camera callbacks are dropped here.
            if (IsDisposed)
                return;
            // BeginInvoke queues the work without waiting, so the camera thread is not blocked. On
            // the UI thread the work runs at once.
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }
        #endregion

        #region Camera connection and settings
        /// <summary>
        /// Every SDK event is wired before ConnectCamera opens the session, so events that come
        /// right after the session opens are handled.
        /// </summary>
        private void connectCanonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CameraHandlerCanon canon = new CameraHandlerCanon(this);
            // A value change goes to PropertyChanged, and a change in the list of allowed values
            // goes to PropertyValueChanged.
            canon.sdkHandler.SDKPropertyEvent += (inEvent, inPropertyID, inParameter, inContext) =>
            {
                if (inEvent == EDSDK.PropertyEvent_PropertyChanged)
                    canon.PropertyChanged(inPropertyID, inParameter, inContext);
                else if (inEvent == EDSDK.PropertyEvent_PropertyDescChanged)
                    canon.PropertyValueChanged(inPropertyID, inParameter, inContext);
            };
            // ShowImage disposes the previous frame each time the next one replaces it.
            canon.sdkHandler.LiveViewUpdated += frame => OnUiThread(() => ShowImage(frame));
            // The download is read and then deleted before SavePhoto runs. SavePhoto's
            // NextImageData scans the folder, so the downloaded file no longer counts toward the
            // next image number, and only the numbered copy is left.
            canon.sdkHandler.ImageDownloaded += path => OnUiThread(() =>
            {
                byte[] jpeg = File.ReadAllBytes(path);
                File.Delete(path);
                SavePhoto(jpeg);
            });
            // The camera's clip is complete, so the recording state and the small recording
            // windows end here.
            canon.sdkHandler.VideoDownloaded += path => OnUiThread(() =>
            {
                AddHistory("Video saved: " + path, false);
                EndVideoRecording();
            });
            ConnectCamera(canon);
        }

        private void connectNikonToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Photos reach the program only when the camera saves them to the PC.
            if (ConnectCamera(new CameraHandlerNikon(this, nikonDevice)))
                cameraHandler.SetUnsigned(eNkMAIDCapability.kNkMAIDCapability_SaveMedia, (uint)eNkMAIDSaveMedia.kNkMAIDSaveMedia_SDRAM);
        }

        private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// Disconnects any previous camera first, so a failed connect leaves no camera connected.
        /// OpenSession returns null when no camera answers. On success all four pickers are filled
        /// from the camera's current values.
        /// </summary>
        bool ConnectCamera(ICameraHandler handler)
        {
            Disconnect();
            string description = handler.OpenSession();
            if (description == null)
            {
                AddHistory("No camera found", false);
                return false;
            }
            cameraHandler = handler;
            AddHistory("Connected: " + description, false);
            cameraHandler.DisplayISO(comboBoxISO);
            cameraHandler.DisplayShutterSpeed(comboBoxShutterSpeed);
            cameraHandler.DisplayWhiteBalance(comboBoxWhiteBalance);
            cameraHandler.DisplayExposureCompensation(comboBoxExposureCompensation);
            UpdateMode();
            return true;
        }

        /// <summary>
        /// Recording is stopped before the session closes. cameraHandler is set to null before the
        /// pickers are cleared, and clearing them raises their SelectedIndexChanged handlers, so
        /// those handlers send nothing to the camera.
        /// </summary>
        void Disconnect()
        {
            if (cameraHandler == null)
                return;
            if (videoRecording)
                StopVideo();
            cameraHandler.CloseSession();
            cameraHandler = null;
            foreach (ComboBox comboBox in new[] { comboBoxISO, comboBoxShutterSpeed, comboBoxWhiteBalance, comboBoxExposureCompensation })
                comboBox.Items.Clear();
            UpdateMode();
            AddHistory("Disconnected", false);
        }

        void UpdateMode()
        {
            // P is checked before M. With no camera the label shows "-".
            labelMode.Text = "Mode: " + (cameraHandler == null ? "-" : cameraHandler.IsPMode() ? "P" : cameraHandler.IsMMode() ? "M" : "other");
        }

        // A picker refreshed from the camera selects the camera's own value again, which the
        // camera takes as no change; a picker being emptied selects nothing.
        private void comboBoxISO_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cameraHandler != null && comboBoxISO.SelectedIndex >= 0)
                cameraHandler.SetISO(comboBoxISO.Text);
        }

        private void comboBoxShutterSpeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cameraHandler != null && comboBoxShutterSpeed.SelectedIndex >= 0)
                cameraHandler.SetShutterSpeed(comboBoxShutterSpeed.Text);
        }

        private void comboBoxWhiteBalance_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cameraHandler != null && comboBoxWhiteBalance.SelectedIndex >= 0)
                cameraHandler.SetWB(WhiteBalanceCodes[comboBoxWhiteBalance.SelectedIndex]);
        }

        private void comboBoxExposureCompensation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cameraHandler != null && comboBoxExposureCompensation.SelectedIndex >= 0)
                cameraHandler.SetExposureCompensation(EvConvert(comboBoxExposureCompensation.Text));
        }

        /// <summary>
        /// The EV value of a text such as "2", "-2/3" or "-1 1/3" (that is -4/3).
        /// </summary>
        public double EvConvert(string ev)
        {
            // Any leading signs are stripped, and the sign comes from the first character only.
            // The rest splits at spaces into parts that are summed. For "-1 1/3" the parts are "1"
            // and "1/3", the sum is 1.333, and the result is -1.333. An empty text gives 0.
            double sign = ev.StartsWith("-") ? -1.0 : 1.0;
            double value = 0.0;
            foreach (string part in ev.TrimStart('-', '+').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fraction = part.Split('/');
                // A part with exactly one '/' is treated as a fraction, and any other part is
                // parsed as a number with the invariant culture. "1/2/3" or "abc" throws
                // FormatException.
                value += fraction.Length == 2 ? double.Parse(fraction[0], CultureInfo.InvariantCulture) / double.Parse(fraction[1], CultureInfo.InvariantCulture) : double.Parse(part, CultureInfo.InvariantCulture);
            }
            return sign * value;
        }

        /// <summary>
        /// Refreshes the picker of the property that changed on the camera, or the mode.
        /// </summary>
        public void Canon_SDK_PropertyEvent(uint inEvent, uint inPropertyID, uint inParameter, IntPtr inContext)
        {
            // The property id decides which picker is refreshed. An AEMode change only updates the
            // mode label.
            OnUiThread(() =>
            {
                // The camera may be disconnected between the time this is queued and the time it
                // runs.
                if (cameraHandler == null)
                    return;
                switch (inPropertyID)
                {
                    case EDSDK.PropID_ISOSpeed:
                        cameraHandler.DisplayISO(comboBoxISO);
                        break;
                    case EDSDK.PropID_Tv:
                        cameraHandler.DisplayShutterSpeed(comboBoxShutterSpeed);
                        break;
                    case EDSDK.PropID_WhiteBalance:
                        cameraHandler.DisplayWhiteBalance(comboBoxWhiteBalance);
                        break;
                    case EDSDK.PropID_ExposureCompensation:
                        // Exposure compensation is refreshed through SetComboBox with its property
                        // id instead of a Display method.
                        cameraHandler.SetComboBox(inPropertyID, comboBoxExposureCompensation);
                        break;
                    case EDSDK.PropID_AEMode:
                        UpdateMode();
                        break;
                }
            });
        }

        public void Nikon_CapabilityValueChanged(NikonDevice sender, eNkMAIDCapability capability)
        {
            // For most capabilities the new value is read from the device first and the picker is
            // refreshed after it. Shutter speed is redisplayed without a read.
            OnUiThread(() =>
            {
                // The cast yields null when no camera or a Canon camera is connected, so Nikon
                // events are ignored then.
                CameraHandlerNikon nikon = cameraHandler as CameraHandlerNikon;
                if (nikon == null)
                    return;
                switch (capability)
                {
                    case eNkMAIDCapability.kNkMAIDCapability_Sensitivity:
                        nikon.GetSensitivity();
                        nikon.DisplayISO(comboBoxISO);
                        break;
                    case eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed:
                        nikon.DisplayShutterSpeed(comboBoxShutterSpeed);
                        break;
                    case eNkMAIDCapability.kNkMAIDCapability_WBMode:
                        nikon.GetWBMode();
                        nikon.DisplayWhiteBalance(comboBoxWhiteBalance);
                        break;
                    case eNkMAIDCapability.kNkMAIDCapability_ExposureComp:
                        nikon.GetExposureCompensation();
                        // The Nikon handler is given the EDSDK exposure-compensation id to choose
                        // how the picker is filled.
                        nikon.SetComboBox(EDSDK.PropID_ExposureCompensation, comboBoxExposureCompensation);
                        break;
                    case eNkMAIDCapability.kNkMAIDCapability_ExposureMode:
                        nikon.GetExposureMode();
                        UpdateMode();
                        break;
                }
            });
        }
        #endregion

        #region Live view and photos
        private void liveViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cameraHandler == null)
            {
                AddHistory("No camera connected", false);
                return;
            }
            // Toggles live view. The history line reports the state after the call.
            if (cameraHandler.IsLiveViewOn)
                cameraHandler.StopLiveView();
            else
                cameraHandler.StartLiveView();
            AddHistory("Live view " + (cameraHandler.IsLiveViewOn ? "on" : "off"), false);
        }

        private void liveViewTimerNikon_Tick(object sender, EventArgs e)
        {
            // Polls the Nikon camera for a live-view frame on each tick. The tick does nothing
            // when no frame comes back or when the connected camera is not a Nikon.
            CameraHandlerNikon nikon = cameraHandler as CameraHandlerNikon;
            NikonLiveViewImage image = nikon == null ? null : nikon.GetLiveViewImage();
            if (image != null)
                ShowImage(LoadBitmap(image.JpegBuffer));
        }

        private void focusNearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Does nothing when no camera is connected.
            cameraHandler?.SetFocus(EDSDK.EvfDriveLens_Near1);
        }

        private void focusFarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            cameraHandler?.SetFocus(EDSDK.EvfDriveLens_Far1);
        }

        private void takePhotoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TakePhoto(false);
        }

        private void bulbPhotoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TakePhoto(true);
        }

        /// <summary>
        /// The picture arrives later, by the camera's event, and is saved by SavePhoto.
        /// </summary>
        void TakePhoto(bool bulb)
        {
            if (cameraHandler == null)
            {
                AddHistory("No camera connected", false);
                return;
            }
            // Must exist before the Canon download lands here and before NextImageData scans the
            // folder, because Directory.GetFiles throws on a missing folder.
            Directory.CreateDirectory(projectPath);
            CameraHandlerCanon canon = cameraHandler as CameraHandlerCanon;
            if (canon != null)
                canon.sdkHandler.ImageSaveDirectory = projectPath;
            if (bulb)
                cameraHandler.TakePhoto((uint)numericUpDownBulb.Value);
            else
                cameraHandler.TakePhoto();
        }

        public void Nikon_ImageReady(NikonDevice sender, byte[] jpeg)
        {
            OnUiThread(() => SavePhoto(jpeg));
        }

        public void Nikon_CaptureComplete(NikonDevice sender, int data)
        {
            AddHistory("Capture complete", false);
        }

        /// <summary>
        /// Saves the photo under the project's next image number with its metadata, and shows it.
        /// </summary>
        void SavePhoto(byte[] jpeg)
        {
            // The new picture records the calibration chosen right now, which may be the Undefined
            // entry. The .jpg and its .json share the base name given by NextImageName.
            ImageData data = NextImageData();
            data.Calibration = comboBoxCalibration.Text;
            string path = Path.Combine(projectPath, data.NextImageName() + ".jpg");
            File.WriteAllBytes(path, jpeg);
            data.Save(Path.ChangeExtension(path, ".json"));
            ShowPicture(path, data);
            AddHistory("Photo saved: " + path, false);
        }

        /// <summary>
        /// Metadata at the highest image number in the project folder; NextImageName gives the
        /// number of a new picture or video.
        /// </summary>
        ImageData NextImageData()
        {
            // Only file names that parse entirely as an integer count. "0007.jpg" gives 7,
            // "12.json" gives 12, and "Imm_0001.png" is skipped. An empty folder leaves highest at
            // 0.
            int highest = 0;
            foreach (string file in Directory.GetFiles(projectPath))
            {
                int number;
                if (int.TryParse(Path.GetFileNameWithoutExtension(file), out number))
                    highest = Math.Max(highest, number);
            }
            // The project name is the folder's own name.
            return new ImageData(new DirectoryInfo(projectPath).Name, configSystem.CurrentUser, DateTime.Now, highest);
        }
        #endregion

        #region Video
        private void startVideoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (cameraHandler == null)
            {
                AddHistory("No camera connected", false);
                return;
            }
            // A second start while recording is ignored.
            if (videoRecording)
                return;
            Directory.CreateDirectory(projectPath);
            // The path is reserved from the next image number before recording starts. The Nikon
            // fragment writer relies on it.
            videoPath = Path.Combine(projectPath, NextImageData().NextImageName() + ".mov");
            videoRecording = true;
            cameraHandler.StartVideoRecording();
            // If the Canon handler has set this flag by the time StartVideoRecording returns,
            // filming starts here. The flag is reset so filming starts only once.
            if (StartRealVideoRecordingCanon)
            {
                StartRealVideoRecordingCanon = false;
                cameraHandler.StartFilming(videoPath);
                ShowVideoRecordingControlsForm();
                ShowVideoRecordingTimerForm();
            }
            AddHistory("Video recording started", false);
        }

        private void stopVideoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StopVideo();
        }

        void StopVideo()
        {
            if (!videoRecording)
            {
                AddHistory("No video is being recorded", false);
                return;
            }
            // EndVideoRecording resets the state and closes the small windows after the camera is
            // told to stop.
            cameraHandler.StopVideoRecording();
            EndVideoRecording();
        }

        void EndVideoRecording()
        {
            // Each window reference is closed and set to null, so a second call, such as the Canon
            // VideoDownloaded handler after StopVideo, leaves the windows alone.
            videoRecording = false;
            videoRecordingControlsForm?.Close();
            videoRecordingTimerForm?.Close();
            videoRecordingControlsForm = videoRecordingTimerForm = null;
        }

        /// <summary>
        /// Writes the clip's fragments in order to the video path; the last one closes the file.
        /// </summary>
        public void Nikon_VideoFragmentReady(NikonDevice sender, byte[] fragment, bool isLastFragment)
        {
            OnUiThread(() =>
            {
                // The first fragment creates the file, and File.Create empties any file already at
                // videoPath. The queued calls run in their queued order, so fragments are written
                // in that order.
                if (videoFile == null)
                    videoFile = File.Create(videoPath);
                videoFile.Write(fragment, 0, fragment.Length);
                if (isLastFragment)
                {
                    // Closing and clearing the stream makes the next clip start a new file.
                    videoFile.Close();
                    videoFile = null;
                    AddHistory("Video saved: " + videoPath, false);
                }
            });
        }

        public void Nikon_VideoRecordingInterrupted(NikonDevice sender, int error)
        {
            OnUiThread(() =>
            {
                // The camera is told to stop, when one is still connected, and the local recording
                // state is then ended.
                AddHistory("Error: video recording interrupted (" + error + ")", false);
                cameraHandler?.StopVideoRecording();
                EndVideoRecording();
            });
        }

        public void ShowVideoRecordingControlsForm()
        {
            Button buttonStop = new Button { Text = "Stop", Dock = DockStyle.Fill };
            // Reuses the menu handler, so this button runs through StopVideo's checks.
            buttonStop.Click += stopVideoToolStripMenuItem_Click;
            videoRecordingControlsForm = ShowSmallWindow("Video", buttonStop, 0);
        }

        public void ShowVideoRecordingTimerForm()
        {
            DateTime start = DateTime.Now;
            Label labelTime = new Label { Text = "00:00", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
            // Refreshes every 200 ms with the time since start as minutes and seconds, so 75 s
            // shows "01:15". The mm format shows only the minutes part of the TimeSpan, so 61
            // minutes shows "01:00".
            Timer timer = new Timer { Interval = 200, Enabled = true };
            timer.Tick += (s, e) => labelTime.Text = (DateTime.Now - start).ToString(@"mm\:ss");
            videoRecordingTimerForm = ShowSmallWindow("Recording time", labelTime, 90);
            // Disposing the timer on close stops it from updating a label that is gone.
            videoRecordingTimerForm.FormClosed += (s, e) => timer.Dispose();
        }

        Form ShowSmallWindow(string title, Control content, int offset)
        {
            // The position is in the form's client coordinates converted to screen coordinates, 20
            // px in and 180 px above the picture panel's bottom. An offset of 90 puts the timer
            // window below the controls window. Without a control box only code closes it, and
            // Show(this) makes it an owned window that stays above this form.
            Form form = new Form { Text = title, ControlBox = false, FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, ClientSize = new Size(160, 50), Location = PointToScreen(new Point(20, panelPicture.Bottom - 180 + offset)) };
            form.Controls.Add(content);
            form.Show(this);
            return form;
        }
        #endregion

        #region Pictures
        static Bitmap LoadBitmap(byte[] data)
        {
            // GDI+ needs the stream kept open for the life of an image made from it. Copying into
            // a new Bitmap lets the stream and the decoded image be disposed here.
            using (MemoryStream stream = new MemoryStream(data))
            using (Image image = Image.FromStream(stream))
                return new Bitmap(image);
        }

        void ShowImage(Bitmap bitmap)
        {
            // The old image is disposed only after the PictureBox holds the new one, so it never
            // paints a disposed image.
            Image old = pictureBox.Image;
            pictureBox.Image = bitmap;
            old?.Dispose();
        }

        /// <summary>
        /// The picture file the user chooses; null when cancelled.
        /// </summary>
        string ChoosePicture()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff|All files|*.*" })
            {
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void openPictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string path = ChoosePicture();
            if (path != null)
                OpenPicture(path);
        }

        /// <summary>
        /// Shows the picture with the metadata of the .json beside it; its folder becomes the
        /// project folder.
        /// </summary>
        internal void OpenPicture(string path)
        {
            // Photos and videos taken later also go to this picture's folder.
            projectPath = Path.GetDirectoryName(Path.GetFullPath(path));
            ShowPicture(path, new ImageData(Path.ChangeExtension(path, ".json"), configSystem.CurrentUser));
            AddHistory("Opened: " + path, false);
        }

        void ShowPicture(string path, ImageData data)
        {
            // The picture's own calibration is selected before its metadata is current, so that
            // selecting it does not write the metadata.
            imageData = null;
            // IndexOf gives -1 for a calibration name that is not in the picker, and Math.Max
            // turns that into 0, the Undefined entry. A change of index runs
            // comboBoxCalibration_SelectedIndexChanged, which updates the scale bars but skips the
            // metadata while imageData is null.
            comboBoxCalibration.SelectedIndex = Math.Max(0, comboBoxCalibration.Items.IndexOf(data.Calibration));
            imagePath = path;
            imageData = data;
            // Measurements and pending clicks belong to the previous picture and are not stored in
            // its metadata.
            measures.Clear();
            clickedPoints.Clear();
            ShowImage(LoadBitmap(File.ReadAllBytes(path)));
            UpdateImageInfo();
        }

        void UpdateImageInfo()
        {
            // Empty while no picture is shown.
            labelImageInfo.Text = imageData == null ? "" : string.Format("Project: {0}\nImage: {1}\nUser: {2}\nTime: {3}\nCalibration: {4}",
                imageData.ProjectName, imageData.ImageName, imageData.UserName, imageData.Timestamp, imageData.Calibration);
        }

        void SaveImageData()
        {
            // The metadata is written to the .json beside the picture file.
            if (imagePath != null)
                imageData.Save(Path.ChangeExtension(imagePath, ".json"));
        }

        /// <summary>
        /// An empty text adds nothing.
        /// </summary>
        internal void AddAnnotation(Point location, string text)
        {
            if (string.IsNullOrEmpty(text) || imageData == null)
                return;
            using (Font font = new Font(configMeasure.DefaultFont, MeasureFontSize))
            {
                // The text is measured in the same font it is drawn in, so the stored size fits
                // it. The font name and size are stored so the annotation draws the same later,
                // even if the settings change.
                imageData.AddAnnotation(new Annotation { Location = location, Size = TextRenderer.MeasureText(text, font), Text = text, FontName = configMeasure.DefaultFont, FontSize = MeasureFontSize });
            }
            // Each annotation is written to the .json at once.
            SaveImageData();
            pictureBox.Invalidate();
        }

        private void saveWithMarkupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveWithMarkup();
        }

        /// <summary>
        /// Saves the picture with everything drawn over it as Imm_NNNN.png, the next free name.
        /// </summary>
        internal void SaveWithMarkup()
        {
            if (imageData == null || pictureBox.Image == null)
            {
                AddHistory("No picture to save", false);
                return;
            }
            string name = imageData.ImageWithMarkupName;
            // Starts from the picture's markup name and steps through NextImageWithMarkupName
            // until a name has no file, so earlier markup images are not overwritten.
            while (File.Exists(Path.Combine(projectPath, name + ".png")))
                name = ImageData.NextImageWithMarkupName(name);
            string path = Path.Combine(projectPath, name + ".png");
            // A copy of the shown image, so drawing on it does not change the displayed picture.
            // DrawMarkup draws in pictureBox client coordinates, and here those become image pixel
            // coordinates.
            using (Bitmap bitmap = new Bitmap(pictureBox.Image))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    DrawMarkup(g);
                    foreach (TransparentPanel scaler in new[] { scalerV, scalerH })
                    {
                        if (!scaler.Visible)
                            continue;
                        // Each visible scale bar is painted into the copy at its own position. The
                        // origin moves to the scaler, drawing is clipped to its rectangle, and its
                        // background painting is called. ResetTransform puts the origin back, and
                        // the next SetClip replaces the clip.
                        g.TranslateTransform(scaler.Left, scaler.Top);
                        g.SetClip(scaler.ClientRectangle);
                        InvokePaintBackground(scaler, new PaintEventArgs(g, scaler.ClientRectangle));
                        g.ResetTransform();
                    }
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            AddHistory("Saved: " + path, false);
        }

        private void blendToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string path = ChoosePicture();
            if (path != null)
                BlendWith(path);
        }

        /// <summary>
        /// Screen-blends the picture at path into the shown one; on an error the picture stays.
        /// </summary>
        internal void BlendWith(string path)
        {
            if (imagePath == null)
            {
                AddHistory("No picture to blend into", false);
                return;
            }
            // The blend changes only the in-memory image. The file at imagePath is left as it was,
            // and the measurements stay.
            LockedImage shown = LockedImage.FromFile(imagePath);
            string result = shown.Blend(LockedImage.FromFile(path), "Screen");
            AddHistory(result, false);
            // Blend returns "OK" on success. Any other result is only logged, and the shown
            // picture stays.
            if (result == "OK")
                ShowImage(shown.ToBitmap());
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the window also stops any recording and closes the camera session.
            Disconnect();
        }
        #endregion

        #region Calibration and scale bars
        internal void LoadCalibrations()
        {
            // Rebuilds the list and the picker from the file each time.
            calibrations.Clear();
            Dictionary<string, string> values = ReadKeyValues(CalibrationFile);
            foreach (KeyValuePair<string, string> pair in values)
            {
                // Only keys that begin with the name-key prefix declare a calibration. Its value
                // is the name, and the other three fields are looked up by keys built from that
                // name. A missing field stays null.
                if (!pair.Key.StartsWith(ConfigCalibration.NameKey("")))
                    continue;
                string name = pair.Value, lengthPixels, unit, pixelSize;
                values.TryGetValue(ConfigCalibration.LengthPixelsKey(name), out lengthPixels);
                values.TryGetValue(ConfigCalibration.UnitKey(name), out unit);
                values.TryGetValue(ConfigCalibration.PixelSizeKey(name), out pixelSize);
                calibrations.Add(new ConfigCalibration { Name = name, LengthPixels = lengthPixels, Unit = unit, PixelSize = pixelSize });
            }
            comboBoxCalibration.Items.Clear();
            // The Undefined entry always comes first. SelectedCalibration finds no match for it,
            // so index 0 means no calibration.
            comboBoxCalibration.Items.Add(ImageData.UNDEFINED);
            foreach (ConfigCalibration calibration in calibrations)
                comboBoxCalibration.Items.Add(calibration.Name);
            // Items.Clear has reset the index to -1, so this always raises the change handler.
            // With a picture shown, that writes Undefined into its metadata. RegisterCalibration
            // then selects the new name right after.
            comboBoxCalibration.SelectedIndex = 0;
        }

        string CalibrationFile { get { return Path.Combine(AppDirectory, configSystem.CalibrationPath); } }

        /// <summary>
        /// Keeps a calibration of lengthPixels pixels for length units, chooses it for the picture
        /// and writes all calibrations to the calibration file.
        /// </summary>
        internal void RegisterCalibration(string name, int lengthPixels, double length, string unit)
        {
            // A calibration with the same name is replaced, and the new one goes to the end.
            // PixelSize is the length of one pixel: 100 units over 250 pixels gives 0.4, written
            // with the current culture, the same culture GetImagePixelSize parses with.
            calibrations.RemoveAll(c => c.Name == name);
            calibrations.Add(new ConfigCalibration { Name = name, LengthPixels = lengthPixels.ToString(), Unit = unit, PixelSize = (length / lengthPixels).ToString() });
            List<string> lines = new List<string>();
            foreach (ConfigCalibration c in calibrations)
            {
                lines.Add(ConfigCalibration.NameKey(c.Name) + "=" + c.Name);
                lines.Add(ConfigCalibration.LengthPixelsKey(c.Name) + "=" + c.LengthPixels);
                lines.Add(ConfigCalibration.UnitKey(c.Name) + "=" + c.Unit);
                lines.Add(ConfigCalibration.PixelSizeKey(c.Name) + "=" + c.PixelSize);
            }
            // The whole file is rewritten from the list, then reloaded so the picker lists the new
            // entry.
            File.WriteAllLines(CalibrationFile, lines);
            LoadCalibrations();
            // Selecting it runs the change handler, which stores the name in the shown picture's
            // metadata and redraws the scale bars.
            comboBoxCalibration.SelectedItem = name;
            AddHistory("Calibration registered: " + name + ", " + lengthPixels + " pixels = " + length + " " + unit, false);
        }

        /// <summary>
        /// The chosen calibration's pixel size, 0 when it is Undefined.
        /// </summary>
        public double GetImagePixelSize()
        {
            ConfigCalibration calibration = SelectedCalibration;
            double pixelSize;
            // Parsed with the current culture. Text that does not parse gives 0, the same as
            // having no calibration.
            return calibration != null && double.TryParse(calibration.PixelSize, out pixelSize) ? pixelSize : 0;
        }

        /// <summary>
        /// The choice becomes the shown picture's calibration, kept in its metadata.
        /// </summary>
        private void comboBoxCalibration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // imageData is null while ShowPicture reselects a picture's own calibration and before
            // any picture is shown, so the metadata is left alone then.
            if (imageData != null)
            {
                imageData.Calibration = comboBoxCalibration.Text;
                SaveImageData();
                UpdateImageInfo();
            }
            UpdateScalers();
            pictureBox.Invalidate();
        }

        private void checkBoxScaler_CheckedChanged(object sender, EventArgs e)
        {
            UpdateScalers();
        }

        void UpdateScalers()
        {
            ConfigCalibration calibration = SelectedCalibration;
            // Each scaler takes the flag of its own checkbox.
            scalerV.HasVScaler = checkBoxVScaler.Checked;
            scalerH.HasHScaler = checkBoxHScaler.Checked;
            foreach (TransparentPanel scaler in new[] { scalerV, scalerH })
            {
                // A chosen calibration must have a whole-number LengthPixels, or int.Parse throws.
                // The bar's label is its pixel length times the pixel size, rounded: 250 px × 0.4
                // gives 100. A scaler shows only when a calibration is chosen and one of its flags
                // is set.
                scaler.LengthPixels = calibration == null ? 0 : int.Parse(calibration.LengthPixels);
                scaler.LengthToShow = (int)Math.Round(scaler.LengthPixels * GetImagePixelSize());
                scaler.Unit = calibration == null ? null : calibration.Unit;
                scaler.Visible = calibration != null && (scaler.HasVScaler || scaler.HasHScaler);
                scaler.Invalidate();
            }
            // The bar is one pixel longer than its length, with a minimum of 100: a length of 250
            // gives 251, and 40 gives 100.
            scalerV.Height = Math.Max(scalerV.LengthPixels + 1, 100);
            scalerH.Width = Math.Max(scalerH.LengthPixels + 1, 100);
        }
        #endregion

        #region Measurements and annotations
        private void toolToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Each item's Tag must be a Tool name in exact case, or Enum.Parse throws. Changing
            // the tool drops any unfinished clicks.
            tool = (Tool)Enum.Parse(typeof(Tool), (string)item.Tag);
            clickedPoints.Clear();
            // Every entry in this drop-down must be a ToolStripMenuItem, or the cast yields null.
            // Only the clicked item stays checked.
            foreach (ToolStripItem other in measureToolStripMenuItem.DropDownItems)
                (other as ToolStripMenuItem).Checked = other == item;
        }

        private void clearMeasurementsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Annotations are stored in the picture's metadata, so they stay.
            measures.Clear();
            clickedPoints.Clear();
            pictureBox.Invalidate();
        }

        internal void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Only left clicks count, and only while a tool is chosen.
            if (e.Button != MouseButtons.Left || tool == Tool.None)
                return;
            List<PointF> p = clickedPoints;
            // The second click of a double-click closes the polygon.
            if (tool == Tool.PolygonArea && e.Clicks == 2)
            {
                if (p.Count >= 3)
                {
                    List<PointF> closed = new List<PointF>(p) { p[0] };
                    AddMeasure(new PolygonArea { Points = closed, MeasuredValue = Utils.PolygonArea(closed) }, p[0]);
                }
                return;
            }
            // The point is added before the checks. CircleArea and RectArea stop here and finish
            // on MouseUp.
            p.Add(e.Location);
            if (tool == Tool.Distance && p.Count == 2)
                AddMeasure(new Distance { Start = p[0], End = p[1], MeasuredValue = Utils.Distance(p[0], p[1]) }, p[1]);
            else if (tool == Tool.Angle && p.Count == 3)
                AddMeasure(new Angle { Pt1 = p[0], Pt2 = p[1], Pt3 = p[2], MeasuredValue = Utils.Angle(p[0], p[1], p[2]) }, p[1]);
            else if (tool == Tool.LineDist && p.Count == 3)
            {
                PointF closestPt;
                // The first two points define the line. The distance is from the third point, and
                // ClosestPt receives the foot of that distance on the line.
                double distance = Utils.LineDist(p[0], p[1], p[2], out closestPt);
                AddMeasure(new LineDist { Pt1 = p[0], Pt2 = p[1], Pt3 = p[2], ClosestPt = closestPt, MeasuredValue = distance }, p[2]);
            }
            else if (tool == Tool.Annotation)
            {
                string[] answers = Prompt("Annotation", "Text");
                // Cleared before AddAnnotation, so a cancelled prompt also leaves nothing pending.
                p.Clear();
                if (answers != null)
                    AddAnnotation(e.Location, answers[0]);
            }
            else if (tool == Tool.Calibration && p.Count == 2)
            {
                // The dragged distance, rounded: clicks at (0,0) and (300,400) give 500 px.
                int lengthPixels = (int)Math.Round(Utils.Distance(p[0], p[1]));
                string[] answers = Prompt("Register calibration", "Name", "Length", "Unit");
                double length;
                p.Clear();
                // A blank name, a zero length or a length that does not parse in the current
                // culture drops the calibration silently. The unit may be empty.
                if (answers != null && answers[0] != "" && lengthPixels > 0 && double.TryParse(answers[1], out length))
                    RegisterCalibration(answers[0], lengthPixels, length, answers[2]);
            }
            // Redraws so the dot of the new click shows.
            pictureBox.Invalidate();
        }

        /// <summary>
        /// The circle and rectangle are dragged from one corner of their box to the other.
        /// </summary>
        internal void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            // Acts only when a single press is pending. For tools other than circle and rectangle
            // the checks below add nothing. A click without moving makes a box of zero size.
            if (clickedPoints.Count != 1)
                return;
            PointF pt1 = clickedPoints[0];
            if (tool == Tool.CircleArea)
                AddMeasure(new CircleArea { Pt1 = pt1, Pt2 = e.Location, MeasuredValue = Utils.CircleArea(pt1, e.Location) }, e.Location);
            else if (tool == Tool.RectArea)
                AddMeasure(new RectArea { Pt1 = pt1, Pt2 = e.Location, MeasuredValue = Utils.RectArea(pt1, e.Location) }, e.Location);
        }

        void AddMeasure(Measure measure, PointF labelPos)
        {
            // The colour is fixed from the setting when the measurement is made.
            measure.LabelPos = labelPos;
            measure.Color = MeasureColor;
            measures.Add(measure);
            clickedPoints.Clear();
            pictureBox.Invalidate();
        }

        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            DrawMarkup(e.Graphics);
        }

        /// <summary>
        /// Draws the measurements, labelled in the chosen calibration (in pixels when it is
        /// Undefined), the annotations and the points clicked so far.
        /// </summary>
        internal void DrawMarkup(Graphics g)
        {
            ConfigCalibration calibration = SelectedCalibration ?? new ConfigCalibration { Name = ImageData.UNDEFINED, PixelSize = "1", Unit = "px" };
            using (Font font = new Font(configMeasure.DefaultFont, MeasureFontSize))
            using (Brush brush = new SolidBrush(MeasureColor))
            {
                foreach (Measure measure in measures)
                {
                    using (Pen pen = new Pen(measure.Color, 2))
                    {
                        DrawShape(g, pen, measure);
                    }
                    // Each label is drawn at the position AddMeasure gave it.
                    g.DrawString(measure.Label(calibration), font, brush, measure.LabelPos);
                }
                foreach (PointF pt in clickedPoints)
                    g.FillEllipse(brush, pt.X - 3, pt.Y - 3, 6, 6);
                // The return leaves through the using blocks, so the font and brush are still
                // disposed.
                if (imageData == null)
                    return;
                foreach (Annotation annotation in imageData.Annotations)
                {
                    // Each annotation uses its own stored font but the current measurement colour.
                    using (Font annotationFont = new Font(annotation.FontName, annotation.FontSize))
                        g.DrawString(annotation.Text, annotationFont, brush, annotation.Location);
                }
            }
        }

        static void DrawShape(Graphics g, Pen pen, Measure measure)
        {
            // Polygons are drawn with DrawLines, which leaves the outline open.
            // pictureBox_MouseDown closes it by repeating the first point at the end of Points.
            if (measure is Distance distance)
                g.DrawLine(pen, distance.Start, distance.End);
            else if (measure is Angle angle)
                g.DrawLines(pen, new[] { angle.Pt1, angle.Pt2, angle.Pt3 });
            else if (measure is CircleArea circle)
                g.DrawEllipse(pen, Box(circle.Pt1, circle.Pt2));
            else if (measure is RectArea rect)
            {
                RectangleF box = Box(rect.Pt1, rect.Pt2);
                g.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
            }
            else if (measure is LineDist lineDist)
            {
                g.DrawLine(pen, lineDist.Pt1, lineDist.Pt2);
                g.DrawLine(pen, lineDist.Pt3, lineDist.ClosestPt);
            }
            else if (measure is PolygonArea polygon)
                g.DrawLines(pen, new List<PointF>(polygon.Points).ToArray());
        }

        static RectangleF Box(PointF pt1, PointF pt2)
        {
            // Orders the corners so a drag up and to the left still gives a positive size.
            // Dragging from (50,80) to (10,20) gives x 10, y 20, width 40 and height 60.
            return RectangleF.FromLTRB(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y));
        }

        /// <summary>
        /// Asks for a text for each label; null when cancelled.
        /// </summary>
        string[] Prompt(string title, params string[] labels)
        {
            // Each label adds 30 px of height: three labels give a client area 140 px high.
            using (Form form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, ClientSize = new Size(300, 30 * labels.Length + 50) })
            {
                TextBox[] textBoxes = new TextBox[labels.Length];
                for (int i = 0; i < labels.Length; i++)
                {
                    form.Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + 30 * i), AutoSize = true });
                    textBoxes[i] = new TextBox { Location = new Point(90, 10 + 30 * i), Width = 200 };
                    form.Controls.Add(textBoxes[i]);
                }
                Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 30 * labels.Length + 15) };
                Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 30 * labels.Length + 15) };
                form.Controls.Add(buttonOK);
                form.Controls.Add(buttonCancel);
                form.AcceptButton = buttonOK;
                form.CancelButton = buttonCancel;
                // The texts come back in label order. AcceptButton makes Enter act as OK, and
                // Escape cancels.
                return form.ShowDialog(this) == DialogResult.OK ? Array.ConvertAll(textBoxes, t => t.Text) : null;
            }
        }
        #endregion
    }
}
