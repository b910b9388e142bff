/*
 * The licence check and the addresses the program visits. No key can be checked on this machine:
 * the program holds no key scheme, so only the activation server can register a copy, and only
 * for the run in which it said SUCCESS.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

public sealed class ActivationChecker
{
	private static bool activated;

	public static bool IsRegistered()
	{
		return activated;
	}

	public static bool IsValidKey(string userId, string key)
	{
		return false;
	}

	public static void SaveKey(string userId, string key)
	{
		AppConfig.AppContext.LicenseUser = userId;
		AppConfig.AppContext.LicenseKey = key;
		AppConfig.Save();
	}

	public static void MarkActivated()
	{
		activated = true;
	}

	/// <summary>A key can only be sent to the activation server with this machine's id.</summary>
	public static bool NeedsManualActivation(string userId, string key)
	{
		return GetMachineId().Length == 0;
	}

	public static bool IsOnlineKey(string userId, string key)
	{
		if (key.Length != 12)
			return false;
		foreach (char c in key)
		{
			if (!(c < 128 && char.IsLetterOrDigit(c)))
				return false;
		}
		return true;
	}

	/// <summary>A hash of the four hardware values; empty when none can be read.</summary>
	public static string GetMachineId()
	{
		string values = HardwareIdentifier.GetDiskSerial() + HardwareIdentifier.GetBiosSerial() + HardwareIdentifier.GetBoardSerial() + HardwareIdentifier.GetCpuId();
		if (values.Length == 0)
			return string.Empty;
		using (MD5 md5 = MD5.Create())
			return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(values))).Replace("-", "");
	}
}

/// <summary>The program's web addresses, read from its .config file.</summary>
public sealed class CounterService
{
	public static string HomeUrl { get { return ConfigurationManager.AppSettings["HomeUrl"]; } }
	public static string SupportUrl { get { return ConfigurationManager.AppSettings["SupportUrl"]; } }
	public static string ShopUrl { get { return ConfigurationManager.AppSettings["ShopUrl"]; } }
	public static string UpdateXmlUrl { get { return ConfigurationManager.AppSettings["UpdateXmlUrl"]; } }
	/// <summary>{0} the user's e-mail address, {1} the key, {2} the machine id.</summary>
	public static string ActivationUrlFormat { get { return ConfigurationManager.AppSettings["ActivationUrlFormat"]; } }
}
