// Stand-in of Windows Image Acquisition (COM, namespace WIA) and the scanners it reaches.
// The scanners are the subfolders of the folder that the environment variable OPENAC_SCANNERS names
// (no scanners where it is unset); a scanner's device id and name are its subfolder's name,
// its sheets are its files, in name order.
namespace WIA
{
    internal static class ScannerMappen
    {
        public static IEnumerable<string> Alle()
        {
            var map = Environment.GetEnvironmentVariable("OPENAC_SCANNERS");
            if (string.IsNullOrEmpty(map) || !Directory.Exists(map))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetDirectories(map).OrderBy(d => d, StringComparer.Ordinal);
        }

        public static string? Zoek(string deviceId)
        {
            return Alle().FirstOrDefault(d => Path.GetFileName(d) == deviceId);
        }

        public static IEnumerable<string> Vellen(string map)
        {
            return Directory.GetFiles(map).OrderBy(f => f, StringComparer.Ordinal);
        }
    }

    public enum WiaDeviceType
    {
        UnspecifiedDeviceType = 0,
        ScannerDeviceType = 1,
        CameraDeviceType = 2,
        VideoDeviceType = 3
    }

    public class DeviceManager
    {
        public List<DeviceInfo> DeviceInfos
        {
            get { return ScannerMappen.Alle().Select(map => new DeviceInfo(Path.GetFileName(map))).ToList(); }
        }
    }

    public class DeviceInfo
    {
        internal DeviceInfo(string deviceId)
        {
            DeviceID = deviceId;
            Properties = new Properties(new Property(7, "Name", deviceId));
        }

        /// <summary>
        /// Every device is reported as a scanner in this stub, whereas WIA gives each device its
        /// own type.
        /// </summary>
        public WiaDeviceType Type { get; } = WiaDeviceType.ScannerDeviceType;
        public string DeviceID { get; }
        public Properties Properties { get; }

        public Device Connect()
        {
            // This stub ignores which device it belongs to and returns a new Device with one fixed
            // item; WIA connects to this device.
            return new Device();
        }
    }

    public class Device
    {
        public Items Items { get; } = new Items();
    }

    /// <summary>De items van een device, zoals in WIA vanaf 1 genummerd</summary>
    public class Items
    {
        private readonly List<Item> _items = new List<Item> { new Item() };

        public Item this[int index]
        {
            get { return _items[index - 1]; }
        }
    }

    public class Item
    {
        public Properties Properties { get; } = new Properties(
            new Property(6146, "Current Intent", 1),
            new Property(6147, "Horizontal Resolution", 300, 75, 150, 300, 600),
            new Property(6148, "Vertical Resolution", 300, 75, 150, 300, 600));
    }

    public class Properties
    {
        private readonly List<Property> _properties;

        internal Properties(params Property[] properties)
        {
            _properties = properties.ToList();
        }

        /// <summary>Een property op naam of op PropertyID</summary>
        public Property this[object index]
        {
            get { return _properties.First(p => p.Name == $"{index}" || $"{p.PropertyID}" == $"{index}"); }
        }
    }

    public class Property
    {
        private object _value;

        internal Property(int propertyId, string name, object value, params int[] supported)
        {
            PropertyID = propertyId;
            Name = name;
            _value = value;
            SubTypeValues.AddRange(supported.Cast<object>());
        }

        public int PropertyID { get; }
        public string Name { get; }

        /// <summary>De ondersteunde waarden; leeg: elke waarde</summary>
        public Vector SubTypeValues { get; } = new Vector();

        public object get_Value()
        {
            return _value;
        }

        public void set_Value(ref object value)
        {
            if (SubTypeValues.Count > 0 && !SubTypeValues.Contains(Convert.ToInt32(value)))
            {
                throw new ArgumentException($"{Name}: de waarde {value} wordt niet ondersteund");
            }
            _value = value;
        }
    }

    public class Vector : List<object>
    {
    }
}

// Stand-in of NAPS2.Wia (not served), over the same scanners: each has a flatbed and a feeder;
// the flatbed gives the first sheet, the feeder all.
namespace NAPS2.Wia
{
    public class WiaDeviceManager : IDisposable
    {
        public WiaDevice? FindDevice(string deviceId)
        {
            var map = WIA.ScannerMappen.Zoek(deviceId);
            return map == null ? null : new WiaDevice(map);
        }

        public void Dispose()
        {
        }
    }

    public class WiaDevice : IDisposable
    {
        private readonly string _map;

        internal WiaDevice(string map)
        {
            _map = map;
        }

        public bool SupportsFeeder()
        {
            // Always true in this stub, while NAPS2 reports what the device actually supports.
            return true;
        }

        public bool SupportsDuplex()
        {
            return true;
        }

        public WiaItem? FindSubItem(string name)
        {
            var vellen = WIA.ScannerMappen.Vellen(_map);
            switch (name)
            {
                case "Feeder":
                    return new WiaItem(vellen);
                case "Flatbed":
                    return new WiaItem(vellen.Take(1));
                default:
                    return null;
            }
        }

        public void Dispose()
        {
        }
    }

    public class WiaItem : IDisposable
    {
        private readonly IEnumerable<string> _vellen;

        internal WiaItem(IEnumerable<string> vellen)
        {
            _vellen = vellen;
        }

        /// <summary>De vellen zijn opgeslagen beelden: instellingen veranderen ze niet</summary>
        public void SetProperty(int propertyId, int value)
        {
        }

        public WiaTransfer StartTransfer()
        {
            return new WiaTransfer(_vellen);
        }

        public void Dispose()
        {
        }
    }

    public class WiaTransfer : IDisposable
    {
        private readonly IEnumerable<string> _vellen;

        internal WiaTransfer(IEnumerable<string> vellen)
        {
            _vellen = vellen;
        }

        public event EventHandler<PageScannedEventArgs>? PageScanned;

        public void Download()
        {
            foreach (var vel in _vellen)
            {
                PageScanned?.Invoke(this, new PageScannedEventArgs(File.OpenRead(vel)));
            }
        }

        public void Dispose()
        {
        }

        public class PageScannedEventArgs : EventArgs
        {
            public PageScannedEventArgs(Stream stream)
            {
                Stream = stream;
            }

            public Stream Stream { get; }
        }
    }
}
