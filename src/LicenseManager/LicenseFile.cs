using System;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace LicenseManager
{
	public class LicenseFile
	{
		public LicenseFile (ZalreniaApp app)
		{
			// Same folder layout as the .INFO file, e.g. .../ClearWaves/ClearWaves.LIC.
			Path = string.Format ("{0}/{1}/{2}.LIC", Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), app, app);
			Exists = File.Exists (Path);
			// Must follow Exists, which the validity check reads.
			IsValid = CheckLicenseFileValidity (app);
		}
		public string Path { get; private set; }
		public bool Exists { get; private set; }
		public bool IsValid { get; private set; }
		public void Delete ()
		{
			File.Delete (Path);
			Exists = File.Exists (Path);
			IsValid = false;
		}
	
		/// <summary>
		/// Checks if the license file is valid
		/// </summary>
		/// <returns><c>true</c>, if the license file decrypts to this machine's id, <c>false</c> otherwise.</returns>
		private bool CheckLicenseFileValidity (ZalreniaApp app)
		{
			if (!Exists)
				return false;

			string licFileContents = File.ReadAllText(Path).Trim ('\r', '\n', ' ');
			string password = Password (app);
			string decrypted = Crypto.Decrypt(licFileContents, password);

			string machineUUID = GetUniqueMachineUUID();
			// A license is tied to one machine: it must decrypt to exactly this machine's serial
			// number.
			return decrypted.Equals(machineUUID);
		}

		/// <summary>
		/// The password that encrypts this app's license file.
		/// </summary>
		public static string Password (ZalreniaApp app)
		{
			// Built from the app's ToString, so the Win and Mac variants of one app share a
			// password.
			return string.Format("LICENSE_PASSWORD_PLACEHOLDER{0}",app);
		}

		/// <summary>
		/// Gets the machine's hardware serial number.
		/// </summary>
		/// <returns>The machine's hardware serial number</returns>
		public static string GetUniqueMachineUUID ()
		{
			ProcessStartInfo info = new ProcessStartInfo ();
			info.FileName = "/bin/bash";
			// Keeps only the ioreg line naming IOPlatformSerialNumber. This relies on ioreg, so it
			// only works on macOS.
			info.Arguments = "-c \"" + "ioreg -rd1 -c IOPlatformExpertDevice | awk '/IOPlatformSerialNumber/'" + "\"";
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = false;
			info.RedirectStandardInput = false;				
			info.UserName = Environment.UserName;

			StringBuilder builder = new StringBuilder();
			using (Process proc = Process.Start(info))
			{
				proc.WaitForExit();
				builder.Append(proc.StandardOutput.ReadToEnd());
			}

			string UUID = "";
			// A line shaped like "IOPlatformSerialNumber" = "ABC" splits on quotes into 5 parts,
			// and part 3 is ABC. Any other output yields "".
			string[] result = builder.ToString().Split(new char[] { '"' });
			if (5 == result.Length)
				UUID = result[3];

			return UUID;
		}		
	}
}
