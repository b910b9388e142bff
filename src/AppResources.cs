/*
 * Images, texts and version of the program. The images are blank placeholders: the program's art
 * is not part of this source. The texts that ResourceStrings numbers are not in it either, so each
 * number stands for itself.
 */
using System.Drawing;
using System.Reflection;

public sealed class ImageResources
{
	public static Image GetSearchImage()
	{
		return new Bitmap(16, 16);
	}

	public static Image GetStopImage()
	{
		return new Bitmap(16, 16);
	}

	public static Icon GetAppIcon()
	{
		return Icon.FromHandle(new Bitmap(16, 16).GetHicon());
	}
}

public sealed class ResourceStrings
{
	public static string Get(int id)
	{
		return "[" + id + "]";
	}
}

public sealed class VersionInfo
{
	public static int GetMajorVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.Major;
	}

	public static int GetMinorVersion()
	{
		return Assembly.GetExecutingAssembly().GetName().Version.Minor;
	}
}
