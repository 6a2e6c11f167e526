// Stand-in for the Nikon SDK's C# wrapper (stubs/Nikon): the types, codes and event delegates
// that MicroViewer names. The codes are this stand-in's own.
using System;

namespace Nikon
{
    public enum eNkMAIDCapability
    {
        kNkMAIDCapability_ExposureMode = 1,
        kNkMAIDCapability_ShutterSpeed,
        kNkMAIDCapability_Sensitivity,
        kNkMAIDCapability_WBMode,
        kNkMAIDCapability_ExposureComp,
        kNkMAIDCapability_SaveMedia,
    }

    public enum eNkMAIDResult
    {
        kNkMAIDResult_OutOfFocus = 1,
        kNkMAIDResult_DeviceBusy,
        kNkMAIDResult_NotLiveView,
    }

    public enum eNkMAIDSaveMedia : uint
    {
        kNkMAIDSaveMedia_Card = 0,
        kNkMAIDSaveMedia_SDRAM = 1,
    }

    public delegate void DeviceAddedDelegate(NikonManager sender, NikonDevice device);
    public delegate void CapabilityChangedDelegate(NikonDevice sender, eNkMAIDCapability capability);
    /// <summary>
    /// The photo comes as bare JPEG bytes, while the wrapper's delegate hands over a NikonImage
    /// instead.
    /// </summary>
    public delegate void ImageReadyDelegate(NikonDevice sender, byte[] jpeg);
    public delegate void CaptureCompleteDelegate(NikonDevice sender, int data);
    public delegate void VideoFragmentReadyDelegate(NikonDevice sender, byte[] fragment, bool isLastFragment);
    public delegate void VideoRecordingInterruptedDelegate(NikonDevice sender, int error);

    public class NikonException : Exception
    {
        public NikonException(eNkMAIDResult errorCode) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public eNkMAIDResult ErrorCode { get; private set; }
    }

    /// <summary>
    /// The choices of a capability, as text, and the index of the current one.
    /// </summary>
    public class NikonEnum
    {
        readonly string[] _entries;

        internal NikonEnum(string[] entries, int index)
        {
            _entries = entries;
            Index = index;
        }

        public int Index { get; set; }
        public int Length { get { return _entries.Length; } }
        public string this[int index] { get { return _entries[index]; } }

        public int IndexOf(string entry)
        {
            return Array.IndexOf(_entries, entry);
        }

        internal NikonEnum Copy()
        {
            return new NikonEnum(_entries, Index);
        }

        public override string ToString()
        {
            return Index >= 0 && Index < _entries.Length ? _entries[Index] : "";
        }
    }

    public struct NkMAIDRange
    {
        public double lfLower;
        public double lfUpper;
        public uint ulSteps;
    }

    public class NikonRange
    {
        internal NikonRange(double value, NkMAIDRange range)
        {
            Value = value;
            Range = range;
        }

        public double Value { get; set; }
        public NkMAIDRange Range { get; private set; }
    }

    public struct NkMAIDCapInfo
    {
        readonly bool _canSet;

        internal NkMAIDCapInfo(bool canSet)
        {
            _canSet = canSet;
        }

        /// <summary>
        /// Only CanSet is offered, and it returns the flag given when the struct was made. The
        /// SDK's struct reads this from the capability's allowed operations and also offers CanGet
        /// and CanStart.
        /// </summary>
        public bool CanSet()
        {
            return _canSet;
        }
    }

    public class NikonLiveViewImage
    {
        internal NikonLiveViewImage(byte[] jpegBuffer)
        {
            JpegBuffer = jpegBuffer;
        }

        public byte[] JpegBuffer { get; private set; }
    }

    /// <summary>
    /// Announces the connected camera, the one simulated NikonDevice, to each handler added to
    /// DeviceAdded, on a worker thread.
    /// </summary>
    public class NikonManager
    {
        readonly NikonDevice _device = new NikonDevice();

        public event DeviceAddedDelegate DeviceAdded
        {
            add { System.Threading.ThreadPool.QueueUserWorkItem(_ => value(this, _device)); }
            // Removing a handler does nothing here, so it stays on the event, unlike a normal
            // event, where removal stops further calls.
            remove { }
        }
    }
}
