// Заглушка System.Management (WMI, служба Windows) для сборки и тестов вне Windows:
// простая замена устройства. Диск, процессор и плата этого компьютера описываются по его
// /etc/machine-id. На Windows используется настоящий System.Management.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    internal class PropertyData
    {
        public object Value { get; set; }
    }

    internal class PropertyDataCollection
    {
        // Имена свойств WMI не зависят от регистра
        private readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get { return items[propertyName]; }
        }

        internal void Set(string propertyName, object value)
        {
            items[propertyName] = new PropertyData { Value = value };
        }
    }

    internal class ManagementObject
    {
        private readonly PropertyDataCollection properties = new PropertyDataCollection();

        internal ManagementObject()
        {
        }

        /// <summary>
        /// Win32_LogicalDisk.DeviceID="X:" - локальный несъёмный диск этого компьютера
        /// </summary>
        public ManagementObject(string path)
        {
            // The path argument is ignored in this stub, so every such object reports the same
            // fixed-disk values, unlike System.Management, which binds to the object that the path
            // names.
            properties.Set("VolumeSerialNumber", MachineId().Substring(0, 8).ToUpperInvariant());
            properties.Set("DriveType", 3u);
            properties.Set("SystemName", Environment.MachineName);
            properties.Set("VolumeName", string.Empty);
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }

        internal static string MachineId()
        {
            return File.ReadAllText("/etc/machine-id").Trim();
        }
    }

    internal class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items = new List<ManagementObject>();

        internal ManagementObjectCollection(ManagementObject item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    internal class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path.ToLowerInvariant();
        }

        /// <summary>
        /// win32_processor (ProcessorId) и Win32_ComputerSystemProduct (UUID) этого компьютера
        /// </summary>
        public ManagementObjectCollection GetInstances()
        {
            // In this stub any class name, known or not, yields exactly one object, whereas
            // System.Management returns the actual instances of the named class.
            ManagementObject mo = new ManagementObject();
            string id = ManagementObject.MachineId();
            if (className == "win32_processor")
                mo.Properties.Set("ProcessorId", id.Substring(8, 16).ToUpperInvariant());
            else if (className == "win32_computersystemproduct")
                mo.Properties.Set("UUID", new Guid(id).ToString().ToUpperInvariant());
            return new ManagementObjectCollection(mo);
        }
    }
}
