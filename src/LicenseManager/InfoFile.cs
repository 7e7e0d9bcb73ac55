/*
 * Finds a per-product .INFO file under local application data, such as
 * <LocalApplicationData>/Touchstone/Touchstone.INFO, and reads its email address and license key
 * once, at construction. The email is the text before the first colon and the key is the text
 * after it. Delete removes the file and blanks both values.
 */
using System;
using System.IO;

namespace LicenseManager
{
	public class InfoFile
	{
		public InfoFile (ZalreniaApp app)
		{
			Path = string.Format ("{0}/{1}/{2}.INFO", Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), app, app);
			// Must run before the two reads, which return empty strings when the file is absent.
			Exists = File.Exists (Path);
			UserEmailAddress = ReadUserEmailAddress ();
			UserLicenseKey = ReadUserLicenseKey ();
		}
		public string Path { get; private set; }
		public bool Exists { get; private set; }
		public string UserEmailAddress { get; private set; }
		public string UserLicenseKey { get; private set; }
		public void Delete ()
		{
			File.Delete (Path);
			Exists = File.Exists (Path);
			UserEmailAddress = "";
			UserLicenseKey = "";
		}
		private string ReadUserEmailAddress ()
		{
			//read the email / license from the .INFO file
			if (!Exists)
				return "";

			return File.ReadAllText(Path).Trim ('\r', '\n', ' ').Split(new char[] { ':' })[0];
		}
		private string ReadUserLicenseKey ()
		{
			//read the email / license from the .INFO file
			if (!Exists)
				return "";

			return File.ReadAllText(Path).Trim ('\r', '\n', ' ').Split(new char[] { ':' })[1];
		}
	}
}
