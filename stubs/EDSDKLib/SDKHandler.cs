// Stand-in for the Canon SDK wrapper's SDKHandler (stubs/EDSDKLib). It simulates one camera: it
// holds the camera's settings and raises the property event when one changes, sends live-view
// frames while live view is on, writes photos as JPEG files into ImageSaveDirectory, and records
// the frames it makes while filming into a clip, a Motion-JPEG stream, at the path it is given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Stubs;

namespace EDSDKLib
{
    public class SDKHandler
    {
        public delegate void SDKPropertyEventHandler(uint inEvent, uint inPropertyID, uint inParameter, IntPtr inContext);

        /// <summary>
        /// Raised, on the caller's thread, when a setting or its list of allowed values changes.
        /// </summary>
        public event SDKPropertyEventHandler SDKPropertyEvent;
        /// <summary>
        /// Raised on a worker thread with each live-view frame; the receiver owns the bitmap.
        /// </summary>
        public event Action<Bitmap> LiveViewUpdated;
        /// <summary>
        /// Raised on a worker thread with the path of each photo written.
        /// </summary>
        public event Action<string> ImageDownloaded;
        /// <summary>
        /// Raised with the path of the clip written when filming stops.
        /// </summary>
        public event Action<string> VideoDownloaded;

        public string ImageSaveDirectory { get; set; }
        public bool IsLiveViewOn { get; private set; }

        // The settings and the focus belong to the one simulated camera, which keeps them from
        // one session to the next.
        static readonly Dictionary<uint, uint> _settings = new Dictionary<uint, uint>
        {
            { EDSDK.PropID_AEMode, EDSDK.AEMode_Manual },
            { EDSDK.PropID_ISOSpeed, CameraValues.ISO("100") },
            { EDSDK.PropID_Tv, CameraValues.TV("1/60") },
            { EDSDK.PropID_WhiteBalance, EDSDK.WhiteBalance_Auto },
            { EDSDK.PropID_ExposureCompensation, CameraValues.EV("0") },
            { EDSDK.PropID_SaveTo, (uint)EDSDK.EdsSaveTo.Camera },
        };
        readonly object _frameLock = new object();
        static int _focus;
        Timer _frameTimer;
        int _photoCount;
        string _filmPath;
        MemoryStream _film;

        public List<Camera> GetCameraList()
        {
            return new List<Camera> { new Camera() };
        }

        public void OpenSession(Camera camera)
        {
        }

        public void CloseSession()
        {
            StopFilming();
            StopLiveView();
        }

        public uint GetSetting(uint propId)
        {
            uint value;
            return _settings.TryGetValue(propId, out value) ? value : 0;
        }

        /// <summary>
        /// The codes the camera allows for a setting. In program mode the camera chooses the
        /// shutter speed itself, so none is offered.
        /// </summary>
        public List<int> GetSettingsList(uint propId)
        {
            switch (propId)
            {
                case EDSDK.PropID_AEMode:
                    return new List<int> { (int)EDSDK.AEMode_Program, (int)EDSDK.AEMode_Manual };
                case EDSDK.PropID_ISOSpeed:
                    return Enumerable.Range(0, CameraValues.ISOValues.Length).ToList();
                case EDSDK.PropID_Tv:
                    return GetSetting(EDSDK.PropID_AEMode) == EDSDK.AEMode_Program ? new List<int>() : Enumerable.Range(0, CameraValues.TvValues.Length).ToList();
                case EDSDK.PropID_ExposureCompensation:
                    return Enumerable.Range(0, CameraValues.EVValues.Length).ToList();
                case EDSDK.PropID_WhiteBalance:
                    return new List<int> { EDSDK.WhiteBalance_Auto, EDSDK.WhiteBalance_Daylight, EDSDK.WhiteBalance_Cloudy, EDSDK.WhiteBalance_Tangsten, EDSDK.WhiteBalance_Fluorescent, EDSDK.WhiteBalance_Strobe, EDSDK.WhiteBalance_WhitePaper, EDSDK.WhiteBalance_Shade };
            }
            return null;
        }

        /// <summary>
        /// A code outside the setting's allowed list is refused and changes nothing.
        /// </summary>
        public void SetSetting(uint propId, uint value)
        {
            List<int> allowed = GetSettingsList(propId);
            if ((allowed != null && !allowed.Contains((int)value)) || GetSetting(propId) == value)
                return;
            _settings[propId] = value;
            SDKPropertyEvent?.Invoke(EDSDK.PropertyEvent_PropertyChanged, propId, 0, IntPtr.Zero);
            if (propId == EDSDK.PropID_AEMode)
                SDKPropertyEvent?.Invoke(EDSDK.PropertyEvent_PropertyDescChanged, EDSDK.PropID_Tv, 0, IntPtr.Zero);
        }

        /// <summary>
        /// The simulated camera saves to the host without a limit, so there is nothing to report.
        /// </summary>
        public void SetCapacity()
        {
        }

        public void SetFocus(uint driveLensDir)
        {
            int step = (int)(driveLensDir & 0x7FFF);
            _focus += (driveLensDir & 0x8000) != 0 ? step : -step;
        }

        public void StartLiveView()
        {
            IsLiveViewOn = true;
            UpdateFrameTimer();
        }

        public void StopLiveView()
        {
            IsLiveViewOn = false;
            UpdateFrameTimer();
        }

        public void TakePhoto()
        {
            ThreadPool.QueueUserWorkItem(_ => WritePhoto("Photo"));
        }

        /// <summary>
        /// Bulb exposure: the shutter stays open for the given milliseconds.
        /// </summary>
        public void TakePhoto(uint bulbTime)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.Sleep((int)bulbTime);
                WritePhoto("Bulb " + bulbTime + " ms");
            });
        }

        public void StartFilming(string path)
        {
            lock (_frameLock)
            {
                _filmPath = path;
                _film = new MemoryStream();
            }
            UpdateFrameTimer();
        }

        /// <summary>
        /// Does nothing when the camera is not filming.
        /// </summary>
        public void StopFilming()
        {
            string path;
            lock (_frameLock)
            {
                if (_film == null)
                    return;
                File.WriteAllBytes(_filmPath, _film.ToArray());
                _film = null;
                path = _filmPath;
            }
            UpdateFrameTimer();
            VideoDownloaded?.Invoke(path);
        }

        #region Simulated pictures
        void UpdateFrameTimer()
        {
            lock (_frameLock)
            {
                bool run = IsLiveViewOn || _film != null;
                if (run && _frameTimer == null)
                    _frameTimer = new Timer(OnFrame, null, 0, 100);
                else if (!run && _frameTimer != null)
                {
                    _frameTimer.Dispose();
                    _frameTimer = null;
                }
            }
        }

        void OnFrame(object state)
        {
            Bitmap frame = DrawPicture(_film != null ? "Recording" : "Live view");
            lock (_frameLock)
            {
                if (_film != null)
                {
                    frame.Save(_film, ImageFormat.Jpeg);
                }
            }
            if (IsLiveViewOn && LiveViewUpdated != null)
                LiveViewUpdated(frame);
            else
                frame.Dispose();
        }

        void WritePhoto(string caption)
        {
            string path = Path.Combine(ImageSaveDirectory ?? Path.GetTempPath(), "IMG_" + Interlocked.Increment(ref _photoCount).ToString("D4") + ".JPG");
            File.WriteAllBytes(path, SimulatedPicture.Jpeg(DrawPicture(caption)));
            ImageDownloaded?.Invoke(path);
        }

        Bitmap DrawPicture(string caption)
        {
            return SimulatedPicture.Draw(caption,
                "ISO " + CameraValues.ISO(GetSetting(EDSDK.PropID_ISOSpeed)) + "   Tv " + CameraValues.TV(GetSetting(EDSDK.PropID_Tv)) + "   EV " + CameraValues.EV(GetSetting(EDSDK.PropID_ExposureCompensation)),
                "WB " + GetSetting(EDSDK.PropID_WhiteBalance) + "   AE mode " + GetSetting(EDSDK.PropID_AEMode),
                "Focus " + _focus);
        }
        #endregion
    }
}
