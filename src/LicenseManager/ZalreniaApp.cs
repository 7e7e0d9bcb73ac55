/*
 * Identifies the running product for the current platform and gives per-product facts: its beta
 * key, whether it needs a license key, and its display name. FromFile reads a name=value file and
 * passes the value to FromString, which picks the _Mac or _Win variant. The display name from
 * ToString is what Launch passes to open and what IsAlreadyRunning looks for in the process list,
 * and it also names the license folders and files.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace LicenseManager
{
	public enum ZalreniaAppName
	{
		Touchstone_Win,
		TouchstonePro_Win,
		ClearWaves_Win,
		Touchstone_Mac,
		TouchstonePro_Mac,
		ClearWaves_Mac,
		Unknown
	}

	public class ZalreniaApp
	{
		public ZalreniaApp (ZalreniaAppName appName)
		{
			Name = appName;
		}
		public ZalreniaAppName Name { get; private set; }

		/// <summary>
		/// Only the three Mac products have a beta key; Windows variants and Unknown get an empty
		/// string.
		/// </summary>
		public string BetaLicenseKey
		{
			get
			{
				switch (Name)
				{
					case ZalreniaAppName.Touchstone_Mac: return "BETA_KEY_TOUCHSTONE_MAC_PLACEHOLDER"; 
					case ZalreniaAppName.TouchstonePro_Mac: return "BETA_KEY_TOUCHSTONEPRO_MAC_PLACEHOLDER";
					case ZalreniaAppName.ClearWaves_Mac: return "BETA_KEY_CLEARWAVES_MAC_PLACEHOLDER";
					default: return "";
				}
			}
		}			

		public bool RequiresLicenseKey
		{
			get
			{
				// True for the Pro and ClearWaves products on either platform; plain Touchstone
				// and Unknown need no key.
				return (Name == ZalreniaAppName.ClearWaves_Mac || Name == ZalreniaAppName.TouchstonePro_Mac || Name == ZalreniaAppName.ClearWaves_Win || Name == ZalreniaAppName.TouchstonePro_Win);
			}
		}

		public static ZalreniaApp FromFile (string appNameFilePath)
		{
			// A missing file gives Unknown rather than an exception.
			if (!File.Exists (appNameFilePath))
				return new ZalreniaApp (ZalreniaAppName.Unknown);
		
			// Takes the text between the first and second '='. For "app=Touchstone-Pro\n" that is
			// "Touchstone-Pro\n", and FromString trims the newline.
			string appNameString = File.ReadAllText (appNameFilePath).Split (new char[] { '=' })[1];
			return FromString (appNameString);
		}

		public static ZalreniaApp FromString (string appNameString)
		{
			string stripped = appNameString.Trim ('\r', '\n', ' ');

			var os_version = Environment.OSVersion;
			var platform_id = os_version.Platform;

			// Unix is handled like MacOSX, so either report maps to the _Mac values; any other OS
			// gives Unknown.
			if (platform_id == PlatformID.MacOSX || platform_id == PlatformID.Unix)
			{
				switch (stripped)
				{
					case "ClearWaves":
						return new ZalreniaApp (ZalreniaAppName.ClearWaves_Mac);
					case "Touchstone":
						return new ZalreniaApp (ZalreniaAppName.Touchstone_Mac);
					case "Touchstone-Pro":
						return new ZalreniaApp (ZalreniaAppName.TouchstonePro_Mac);
					default:
						return new ZalreniaApp (ZalreniaAppName.Unknown);
				}
			}
			else if (platform_id == PlatformID.Win32NT)
			{
				switch (stripped)
				{
					case "ClearWaves":
						return new ZalreniaApp (ZalreniaAppName.ClearWaves_Win);
					case "Touchstone":
						return new ZalreniaApp (ZalreniaAppName.Touchstone_Win);
					case "Touchstone-Pro":
						return new ZalreniaApp (ZalreniaAppName.TouchstonePro_Win);
					default:
						return new ZalreniaApp (ZalreniaAppName.Unknown);
				}
			}
			else
				return new ZalreniaApp (ZalreniaAppName.Unknown);			
		}

		public void Launch(bool realMode)
		{
			ProcessStartInfo info = new ProcessStartInfo ();
			info.FileName = "open";
			// For ClearWaves in demo mode this builds -a "ClearWaves" --args -demo; real mode
			// leaves out everything after the name.
			info.Arguments = string.Format("-a \"{0}\"{1}", this, realMode ? "" : " --args -demo");
			info.UseShellExecute = false;
			info.CreateNoWindow = true;

			using (Process proc = Process.Start(info))
			{
				proc.WaitForExit();
			}
		}

		public bool IsAlreadyRunning()
		{
			ProcessStartInfo info = new ProcessStartInfo ();
			info.FileName = "sh";
			// Keeps the ps lines that match the display name; the result is true only when that
			// output contains MonoBundle.
			info.Arguments = string.Format("-c \"ps aux | awk '/{0}/'\"", this);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;            
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.RedirectStandardInput = true;
			info.UserName = Environment.UserName;

			StringBuilder builder = new StringBuilder();
			using (Process proc = Process.Start(info))
			{
				proc.WaitForExit();
				builder.Append(proc.StandardOutput.ReadToEnd());
			}
			if(builder.ToString().Contains("MonoBundle"))
				return true;

			return false;
		}

		public override string ToString ()
		{
			// Windows and Mac variants share one name, which is also the string that FromString
			// parses back.
			switch (Name) {
				case ZalreniaAppName.Touchstone_Win:
				case ZalreniaAppName.Touchstone_Mac :
					return "Touchstone";
				case ZalreniaAppName.TouchstonePro_Win:
				case ZalreniaAppName.TouchstonePro_Mac :
					return "Touchstone-Pro";
				case ZalreniaAppName.ClearWaves_Win:
				case ZalreniaAppName.ClearWaves_Mac :
					return "ClearWaves";
				default :
					return "Unknown";
			}
		}
	}
}
