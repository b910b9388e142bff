/*
 * Reads machine identifiers through WMI queries. Each method runs one query and returns the first
 * non-null property as a string. It returns an empty string when nothing matches or any WMI call
 * throws.
 */
using System;
using System.Management;
using System.Windows.Forms;

public sealed class HardwareIdentifier
{
	/// <summary>
	/// Returns the ProcessorID of the first processor that reports one.
	/// </summary>
	public static string GetDiskSerial()
	{
		try
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select ProcessorID From Win32_processor");
			foreach (ManagementObject obj in searcher.Get())
			{
				if (obj["ProcessorID"] != null)
				{
					return obj["ProcessorID"].ToString();
				}
			}
		}
		catch { }

		return String.Empty;

	}

	/// <summary>
	/// Returns the PNPDeviceID of the first video controller that has one.
	/// </summary>
	public static string GetBiosSerial()
	{
		try
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select PNPDeviceID from Win32_VideoController"))
			{
				using (ManagementObjectCollection devices = searcher.Get())
				{
					foreach (ManagementObject obj in devices)
					{
						if (obj["PNPDeviceID"] != null)
						{
							return obj["PNPDeviceID"].ToString();
						}
					}
				}
			}
		}
		catch { }

		return String.Empty;
	}

	/// <summary>
	/// Returns the volume serial number of drive C:, or an empty string when no C: drive exists.
	/// </summary>
	public static string GetBoardSerial()
	{
		string WmiQuery = "Select VolumeSerialNumber from Win32_LogicalDisk where DeviceID = 'C:'";

		try
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(WmiQuery))
			{
				using (ManagementObjectCollection devices = searcher.Get())
				{
					foreach (ManagementObject obj in devices)
					{
						if (obj["VolumeSerialNumber"] != null)
						{
							return obj["VolumeSerialNumber"].ToString();
						}
					}
				}
			}
		}
		catch { }

		return String.Empty;
	}

	/// <summary>
	/// Returns the SerialNumber reported by Win32_OperatingSystem.
	/// </summary>
	public static string GetCpuId()
	{
		try
		{
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SerialNumber from Win32_OperatingSystem"))
			{
				foreach (ManagementObject devices in searcher.Get())
				{
					if (devices["SerialNumber"] != null)
					{
						return devices["SerialNumber"].ToString();
					}
				}
			}
		}
		catch { }

		return String.Empty;
	}

}
