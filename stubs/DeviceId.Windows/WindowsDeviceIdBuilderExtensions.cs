// Stand-in for DeviceId.Windows' OnWindows: configures Windows components only when running on Windows.
namespace DeviceId
{
    public static class WindowsDeviceIdBuilderExtensions
    {
        /// <summary>
        /// Runs the configuration on Windows; on other systems it adds nothing.
        /// </summary>
        public static DeviceIdBuilder OnWindows(this DeviceIdBuilder builder, Action<WindowsDeviceIdBuilder> windowsBuilderConfiguration)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                windowsBuilderConfiguration(new WindowsDeviceIdBuilder(builder));
            }

            return builder;
        }
    }
}
