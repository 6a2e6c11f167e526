// Stand-in for the Nikon SDK wrapper's NikonDevice (stubs/Nikon). It simulates one camera: it
// holds its capabilities and raises CapabilityValueChanged when one changes, makes live-view
// JPEGs while live view is on, hands each photo over by ImageReady when its save media is the PC,
// and sends the clip it records, a Motion-JPEG stream of its frames, in VideoFragmentReady
// fragments when recording stops. Turning live view off while recording interrupts the recording.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Stubs;

namespace Nikon
{
    public class NikonDevice
    {
        const int FragmentSize = 64 * 1024;

        public event CapabilityChangedDelegate CapabilityValueChanged;
        public event ImageReadyDelegate ImageReady;
        public event CaptureCompleteDelegate CaptureComplete;
        public event VideoFragmentReadyDelegate VideoFragmentReady;
        public event VideoRecordingInterruptedDelegate VideoRecordingInterrupted;

        // Exposure modes: 0 program, 1 aperture priority, 2 shutter priority, 3 manual.
        readonly Dictionary<eNkMAIDCapability, NikonEnum> _enums = new Dictionary<eNkMAIDCapability, NikonEnum>
        {
            { eNkMAIDCapability.kNkMAIDCapability_ExposureMode, new NikonEnum(new[] { "0", "1", "2", "3" }, 3) },
            { eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed, new NikonEnum(new[] { "30", "15", "8", "4", "2", "1", "1/2", "1/4", "1/8", "1/15", "1/30", "1/60", "1/125", "1/250", "1/500", "1/1000", "1/2000", "1/4000" }, 11) },
            { eNkMAIDCapability.kNkMAIDCapability_Sensitivity, new NikonEnum(new[] { "100", "200", "400", "800", "1600", "3200", "6400" }, 0) },
            { eNkMAIDCapability.kNkMAIDCapability_WBMode, new NikonEnum(new[] { "Auto", "Sunny", "Shade", "Cloudy", "Incandescent", "Fluorescent", "Flash", "Measure" }, 0) },
        };
        readonly NikonRange _exposureComp = new NikonRange(0, new NkMAIDRange { lfLower = -5, lfUpper = 5, ulSteps = 31 });
        readonly object _videoLock = new object();
        uint _saveMedia = (uint)eNkMAIDSaveMedia.kNkMAIDSaveMedia_Card;
        bool _liveViewEnabled;
        DateTime? _bulbStart;
        MemoryStream _video;
        Timer _videoTimer;

        internal NikonDevice()
        {
        }

        /// <summary>
        /// The name is fixed here, while the wrapper reports the connected camera's own name.
        /// </summary>
        public string Name { get { return "Stand-in camera"; } }

        /// <summary>
        /// A capability with no list throws KeyNotFoundException here, where the wrapper throws a
        /// NikonException.
        /// </summary>
        public NikonEnum GetEnum(eNkMAIDCapability capability)
        {
            return _enums[capability].Copy();
        }

        public void SetEnum(eNkMAIDCapability capability, NikonEnum value)
        {
            NikonEnum current = _enums[capability];
            if (current.Index == value.Index)
                return;
            current.Index = value.Index;
            CapabilityValueChanged?.Invoke(this, capability);
        }

        /// <summary>
        /// The capability is ignored, and exposure compensation's range comes back whatever is
        /// asked, where the wrapper reads the one named.
        /// </summary>
        public NikonRange GetRange(eNkMAIDCapability capability)
        {
            return new NikonRange(_exposureComp.Value, _exposureComp.Range);
        }

        /// <summary>
        /// The value is moved to the nearest of the range's steps.
        /// </summary>
        public void SetRange(eNkMAIDCapability capability, NikonRange value)
        {
            // The capability is ignored, and exposure compensation is always the value set,
            // snapped to steps of a third between -5 and 5.
            NkMAIDRange range = _exposureComp.Range;
            double step = (range.lfUpper - range.lfLower) / (range.ulSteps - 1);
            double snapped = range.lfLower + Math.Round((Math.Min(Math.Max(value.Value, range.lfLower), range.lfUpper) - range.lfLower) / step) * step;
            if (snapped == _exposureComp.Value)
                return;
            _exposureComp.Value = snapped;
            CapabilityValueChanged?.Invoke(this, capability);
        }

        public void SetUnsigned(eNkMAIDCapability capability, uint value)
        {
            // Only the save media is kept, and any other capability is dropped without error,
            // unlike the wrapper, which sends it to the camera.
            if (capability == eNkMAIDCapability.kNkMAIDCapability_SaveMedia)
                _saveMedia = value;
        }

        public NkMAIDCapInfo GetCapabilityInfo(eNkMAIDCapability capability)
        {
            return new NkMAIDCapInfo(_enums.ContainsKey(capability) || capability == eNkMAIDCapability.kNkMAIDCapability_ExposureComp);
        }

        public bool LiveViewEnabled
        {
            get { return _liveViewEnabled; }
            set
            {
                if (!value && StopVideo() != null)
                    VideoRecordingInterrupted?.Invoke(this, (int)eNkMAIDResult.kNkMAIDResult_NotLiveView);
                _liveViewEnabled = value;
            }
        }

        /// <summary>
        /// Null while live view is off.
        /// </summary>
        public NikonLiveViewImage GetLiveViewImage()
        {
            return _liveViewEnabled ? new NikonLiveViewImage(SimulatedPicture.Jpeg(DrawPicture("Live view"))) : null;
        }

        #region Capture
        public void Capture()
        {
            if (_bulbStart != null || _video != null)
                throw new NikonException(eNkMAIDResult.kNkMAIDResult_DeviceBusy);
            ThreadPool.QueueUserWorkItem(_ => Deliver("Photo"));
        }

        public void StartBulbCapture()
        {
            if (_bulbStart != null || _video != null)
                throw new NikonException(eNkMAIDResult.kNkMAIDResult_DeviceBusy);
            _bulbStart = DateTime.Now;
        }

        public void StopBulbCapture()
        {
            if (_bulbStart == null)
                return;
            int ms = (int)(DateTime.Now - _bulbStart.Value).TotalMilliseconds;
            _bulbStart = null;
            Deliver("Bulb " + ms + " ms");
        }

        /// <summary>
        /// A photo saved on the card stays there; only one for the PC raises ImageReady.
        /// </summary>
        void Deliver(string caption)
        {
            byte[] jpeg = SimulatedPicture.Jpeg(DrawPicture(caption));
            if (_saveMedia == (uint)eNkMAIDSaveMedia.kNkMAIDSaveMedia_SDRAM)
                ImageReady?.Invoke(this, jpeg);
            CaptureComplete?.Invoke(this, 0);
        }
        #endregion

        #region Video
        public void StartRecordVideo()
        {
            if (!_liveViewEnabled)
                throw new NikonException(eNkMAIDResult.kNkMAIDResult_NotLiveView);
            lock (_videoLock)
            {
                _video = new MemoryStream();
                _videoTimer = new Timer(RecordFrame, null, 0, 100);
            }
        }

        /// <summary>
        /// Does nothing when the camera is not recording.
        /// </summary>
        public void StopRecordVideo()
        {
            byte[] clip = StopVideo();
            if (clip == null)
                return;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                int offset = 0;
                do
                {
                    byte[] fragment = new byte[Math.Min(FragmentSize, clip.Length - offset)];
                    Array.Copy(clip, offset, fragment, 0, fragment.Length);
                    offset += fragment.Length;
                    VideoFragmentReady?.Invoke(this, fragment, offset >= clip.Length);
                } while (offset < clip.Length);
            });
        }

        /// <summary>
        /// Ends the recording and returns its clip, or null when there was none.
        /// </summary>
        byte[] StopVideo()
        {
            lock (_videoLock)
            {
                if (_video == null)
                    return null;
                _videoTimer.Dispose();
                byte[] clip = _video.ToArray();
                _video = null;
                return clip;
            }
        }

        void RecordFrame(object state)
        {
            byte[] frame = SimulatedPicture.Jpeg(DrawPicture("Recording"));
            lock (_videoLock)
            {
                if (_video != null)
                    _video.Write(frame, 0, frame.Length);
            }
        }
        #endregion

        System.Drawing.Bitmap DrawPicture(string caption)
        {
            return SimulatedPicture.Draw(caption,
                "ISO " + _enums[eNkMAIDCapability.kNkMAIDCapability_Sensitivity] + "   " + _enums[eNkMAIDCapability.kNkMAIDCapability_ShutterSpeed] + " s   EV " + _exposureComp.Value.ToString("0.##"),
                "WB " + _enums[eNkMAIDCapability.kNkMAIDCapability_WBMode] + "   Exposure mode " + _enums[eNkMAIDCapability.kNkMAIDCapability_ExposureMode]);
        }
    }
}
