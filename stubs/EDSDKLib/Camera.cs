// Stand-in for the Canon SDK wrapper's Camera (stubs/EDSDKLib): the one simulated camera.
namespace EDSDKLib
{
    public class Camera
    {
        public EDSDK.EdsDeviceInfo Info { get; } = new EDSDK.EdsDeviceInfo { szDeviceDescription = "Canon stand-in camera" };
    }
}
