using System.IO;
using Foundation;

namespace LicenseManager
{
	/// <summary>
	/// The license state of the app that this License Manager guards: its local license (.LIC) and key information (.INFO) files.
	/// </summary>
	public static class Licensor
	{
		static ZalreniaApp app = new ZalreniaApp (ZalreniaAppName.Unknown);

		public static string WhichApp { get; set; } = "";
		public static bool IsResetMode { get; set; }
		public static bool IsBetaLicenseKey { get; set; }
		public static bool IsBetaProgramStillActive { get; set; }

		public static void Init (string whichApp)
		{
			app = ZalreniaApp.FromString (whichApp);
		}

		/// <summary>
		/// Reads the app's name from the bundle's ProjectCode file.
		/// </summary>
		/// <returns><c>false</c> when the file is missing or names no known app.</returns>
		public static bool RetrieveWhichAppFromFile (ref string whichApp)
		{
			ZalreniaApp found = ZalreniaApp.FromFile (NSBundle.MainBundle.PathForResource ("ProjectCode", "txt"));
			if (found.Name == ZalreniaAppName.Unknown)
				return false;

			whichApp = found.ToString ();
			return true;
		}

		public static bool IsAppAlreadyRunning (string whichApp)
		{
			return ZalreniaApp.FromString (whichApp).IsAlreadyRunning ();
		}

		public static bool DoesAppRequireLicenseKey
		{
			get { return app.RequiresLicenseKey; }
		}

		public static string CurrentBetaLicenseKey
		{
			get { return app.BetaLicenseKey; }
		}

		public static string GetUniqueMachineUUID ()
		{
			return LicenseFile.GetUniqueMachineUUID ();
		}

		/// <summary>
		/// The license file's text: this machine's serial, encrypted; "" when there is none.
		/// </summary>
		public static string StoredEncryptedMachineGuid
		{
			get
			{
				LicenseFile licenseFile = new LicenseFile (app);
				return licenseFile.Exists ? File.ReadAllText (licenseFile.Path).Trim ('\r', '\n', ' ') : "";
			}
		}

		/// <returns><c>true</c>, if the stored license decrypts to this machine's serial.</returns>
		public static bool ComputeDecryptedMachineGuid ()
		{
			return new LicenseFile (app).IsValid;
		}

		public static void CreateLocalLicenseKeyFromMachineGUID ()
		{
			LicenseFile licenseFile = new LicenseFile (app);
			Directory.CreateDirectory (Path.GetDirectoryName (licenseFile.Path));
			File.WriteAllText (licenseFile.Path, Crypto.Encrypt (GetUniqueMachineUUID (), LicenseFile.Password (app)));
		}

		/// <summary>
		/// The key information file's text, "email:key"; "" when there is none.
		/// </summary>
		public static string StoredInfo
		{
			get
			{
				InfoFile infoFile = new InfoFile (app);
				return infoFile.Exists ? infoFile.UserEmailAddress + ":" + infoFile.UserLicenseKey : "";
			}
			set
			{
				InfoFile infoFile = new InfoFile (app);
				Directory.CreateDirectory (Path.GetDirectoryName (infoFile.Path));
				File.WriteAllText (infoFile.Path, value);
			}
		}

		/// <returns><c>true</c>, if both the license file and the key information file are gone.</returns>
		public static bool RemovePersistedLicenseInformation ()
		{
			LicenseFile licenseFile = new LicenseFile (app);
			InfoFile infoFile = new InfoFile (app);
			licenseFile.Delete ();
			infoFile.Delete ();
			return ! licenseFile.Exists && ! infoFile.Exists;
		}

		public static void LaunchOurApp (bool realMode)
		{
			app.Launch (realMode);
		}

		/// <summary>
		/// Is the RF analyzer's Silicon Labs USB driver installed?
		/// </summary>
		public static bool IsSiliconLabsDriverInstalled ()
		{
			return Directory.Exists ("/Library/Extensions/SiLabsUSBDriver.kext") || Directory.Exists ("/Library/Extensions/SiLabsUSBDriver64.kext");
		}
	}
}
