// Stand-in for Xam.Plugin.DeviceOrientation, which no registry serves here: the phone keeps the
// lock the app asks for.
namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Undefined, Landscape, Portrait, LandscapeFlipped, PortraitFlipped
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations? LockedOrientation { get; }
        void LockOrientation(DeviceOrientations orientation);
        void UnlockOrientation();
    }
}

namespace Plugin.DeviceOrientation
{
    using Plugin.DeviceOrientation.Abstractions;

    public class DeviceOrientationImplementation : IDeviceOrientation
    {
        public DeviceOrientations? LockedOrientation { get; private set; }

        /// <summary>
        /// This only records the lock; unlike the plugin, nothing on the screen turns.
        /// </summary>
        public void LockOrientation(DeviceOrientations orientation) => LockedOrientation = orientation;

        public void UnlockOrientation() => LockedOrientation = null;
    }

    public static class CrossDeviceOrientation
    {
        public static IDeviceOrientation Current { get; } = new DeviceOrientationImplementation();
    }
}
