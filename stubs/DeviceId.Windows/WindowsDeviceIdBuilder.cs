// Stand-in for DeviceId.Windows (with DeviceId.Windows.Wmi): the Windows components of a device id, read through WMI.
using System.Management;
using DeviceId.Components;

namespace DeviceId
{
    /// <summary>
    /// Adds Windows-only components to a DeviceIdBuilder. A value WMI cannot give is left out of the
    /// id (the component reads null).
    /// </summary>
    public class WindowsDeviceIdBuilder
    {
        private readonly DeviceIdBuilder baseBuilder;

        public WindowsDeviceIdBuilder(DeviceIdBuilder baseBuilder)
        {
            this.baseBuilder = baseBuilder;
        }

        /// <summary>
        /// The ProcessorId of every processor, joined.
        /// </summary>
        public WindowsDeviceIdBuilder AddProcessorId()
        {
            return Add("ProcessorId", () => Query("SELECT ProcessorId FROM Win32_Processor", "ProcessorId"));
        }

        public WindowsDeviceIdBuilder AddMotherboardSerialNumber()
        {
            return Add("MotherboardSerialNumber", () => Query("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber"));
        }

        /// <summary>
        /// The serial number of the physical disk that holds the Windows system drive.
        /// </summary>
        public WindowsDeviceIdBuilder AddSystemDriveSerialNumber()
        {
            return Add("SystemDriveSerialNumber", SystemDriveSerialNumber);
        }

        private WindowsDeviceIdBuilder Add(string name, Func<string> read)
        {
            baseBuilder.AddComponent(name, new DeviceIdComponent(read));
            return this;
        }

        private static string SystemDriveSerialNumber()
        {
            var systemDrive = Path.GetPathRoot(Environment.SystemDirectory).TrimEnd('\\');
            try
            {
                using (var searcher = new ManagementObjectSearcher($"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{systemDrive}'}} WHERE AssocClass = Win32_LogicalDiskToPartition"))
                using (var partitions = searcher.Get())
                {
                    foreach (var partition in partitions)
                    {
                        var serial = Query($"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{partition["DeviceID"]}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition", "SerialNumber");
                        if (serial != null)
                        {
                            return serial;
                        }
                    }
                }
            }
            catch (ManagementException)
            {
            }

            return null;
        }

        /// <summary>
        /// The non-empty values of one property over the query's results, sorted and joined; null when
        /// there are none or WMI fails.
        /// </summary>
        private static string Query(string query, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                using (var results = searcher.Get())
                {
                    var values = results.Cast<ManagementBaseObject>()
                        .Select(result => result[property]?.ToString().Trim())
                        .Where(value => !string.IsNullOrEmpty(value))
                        .OrderBy(value => value, StringComparer.Ordinal)
                        .ToList();
                    return values.Count == 0 ? null : string.Join(",", values);
                }
            }
            catch (ManagementException)
            {
                return null;
            }
        }
    }
}
