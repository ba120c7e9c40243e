/*
 * Scanner helpers over Windows Image Acquisition. GetScanners lists scanner-type devices as id and
 * name pairs, and GetDeviceInfo finds one device by id. NormalizeResolution fits a requested
 * resolution to the values the device's first item offers, and SetItem writes one item property.
 * Each lookup enumerates the devices afresh through a new DeviceManager.
 */
using Microsoft.Extensions.Logging;
using OpenACInterface.Koppelingen.Types;

namespace OpenACProtocolHandler.Modules
{
	public partial class Scannen
	{
		public static Scanners GetScanners()
		{
			var result = new Scanners();

			foreach(WIA.DeviceInfo info in new WIA.DeviceManager().DeviceInfos)
			{
				if(info.Type == WIA.WiaDeviceType.ScannerDeviceType)
				{
					result.Items.Add(new Scanner()
					{
						Id = info.DeviceID,
						Name = $"{info.Properties["Name"].get_Value()}"
					});
				}
			}

			return result;
		}

		public static WIA.DeviceInfo GetDeviceInfo(string deviceId)
		{
			foreach(WIA.DeviceInfo info in new WIA.DeviceManager().DeviceInfos)
			{
				if(info.DeviceID == deviceId)
				{
					return info;
				}
			}

			// Null when no device has this id.
			return null;
		}

		/// <summary>
		/// De resolutie die het eerste item van de scanner ondersteunt en het dichtst bij de gevraagde ligt
		/// </summary>
		public static int NormalizeResolution(WIA.Device device, int resolution, ILogger logger)
		{
			// WIA item collections are 1-based, so index 1 is the first item.
			var property = device.Items[1].Properties[ScanProperties.HorizontalScanResolutionDpi];
			var supported = property.SubTypeValues.Cast<object>().Select(Convert.ToInt32).ToList();
			if(supported.Count == 0)
			{
				// With no listed values, the request is returned unchanged.
				return resolution;
			}

			// The nearest value wins, and on a tie the one listed first, since OrderBy is stable.
			// For example, with 75, 150, 300 and 600, a request of 200 gives 150 (distance 50
			// against 100).
			var result = supported.OrderBy(r => Math.Abs(r - resolution)).First();
			if(result != resolution)
			{
				logger.LogInformation($"Resolutie {resolution} wordt niet ondersteund, {result} wordt gebruikt");
			}

			return result;
		}

		public static void SetItem(WIA.Item item, string propertyId, object value)
		{
			// set_Value takes its argument by ref, so the parameter itself is passed as the
			// variable.
			item.Properties[propertyId].set_Value(ref value);
		}
	}
}
