// Stand-in for Canon's EDSDK (stubs/EDSDKLib): the constants and types that MicroViewer names,
// for the one simulated camera of SDKHandler. The codes are this stand-in's own.
namespace EDSDKLib
{
    public class EDSDK
    {
        #region Property IDs
        public const uint PropID_AEMode = 0x0400;
        public const uint PropID_ISOSpeed = 0x0402;
        public const uint PropID_Av = 0x0405;
        public const uint PropID_Tv = 0x0406;
        public const uint PropID_ExposureCompensation = 0x0407;
        public const uint PropID_WhiteBalance = 0x0106;
        public const uint PropID_SaveTo = 0x000b;
        #endregion

        #region Property events
        public const uint PropertyEvent_PropertyChanged = 0x0101;
        public const uint PropertyEvent_PropertyDescChanged = 0x0102;
        #endregion

        #region AE modes
        public const uint AEMode_Program = 0;
        public const uint AEMode_Manual = 3;
        #endregion

        #region White balance
        public const int WhiteBalance_Auto = 0;
        public const int WhiteBalance_Daylight = 1;
        public const int WhiteBalance_Cloudy = 2;
        public const int WhiteBalance_Tangsten = 3;
        public const int WhiteBalance_Fluorescent = 4;
        public const int WhiteBalance_Strobe = 5;
        public const int WhiteBalance_WhitePaper = 6;
        public const int WhiteBalance_Shade = 8;
        #endregion

        #region Lens drive (the high bit drives far, the low bits give the step)
        public const uint EvfDriveLens_Near1 = 0x0001;
        public const uint EvfDriveLens_Far1 = 0x8001;
        #endregion

        /// <summary>
        /// Lacks the SDK's Both value (3), which saves to camera and host at once.
        /// </summary>
        public enum EdsSaveTo : uint
        {
            Camera = 1,
            Host = 2,
        }

        /// <summary>
        /// Keeps only the description, while the SDK's struct also has the port name and device
        /// subtype.
        /// </summary>
        public struct EdsDeviceInfo
        {
            public string szDeviceDescription;
        }
    }
}
