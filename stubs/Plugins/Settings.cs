// Stand-in for Xam.Plugins.Settings, which no registry serves here: the app only reads
// CrossSettings.Current as an ISettings and calls nothing on it.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
    }
}

namespace Plugin.Settings
{
    public class SettingsImplementation : Abstractions.ISettings
    {
    }

    public static class CrossSettings
    {
        public static Abstractions.ISettings Current { get; } = new SettingsImplementation();
    }
}
