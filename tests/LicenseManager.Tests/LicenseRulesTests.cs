/*
 * Tests of the license rules, run in this process under the HOME that the module initializer set.
 * Licensor keeps the current app in static state, so each test that goes through it calls Init
 * first. The checks cover the encryption round trip, a license that holds only for this machine's
 * serial, the email and key split of the info file, and how the ProjectCode file picks the app.
 */
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace LicenseManager.Tests
{
	// The rules the start-up checks rest on, in this process (its own HOME), for Touchstone, the app that needs no key.
	public class LicenseRulesTests
	{
		[Fact]
		public void CryptoDecryptsWithItsPasswordOnly ()
		{
			string encrypted = Crypto.Encrypt ("C02XK0ABCDEF", "password-one");

			Assert.NotEqual ("C02XK0ABCDEF", encrypted);
			Assert.Equal ("C02XK0ABCDEF", Crypto.Decrypt (encrypted, "password-one"));
			// A wrong password makes decryption throw instead of returning some other text.
			Assert.Throws<CryptographicException> (() => Crypto.Decrypt (encrypted, "password-two"));
		}

		[Fact]
		public void ALicenseIsValidOnlyForThisMachinesSerial ()
		{
			Licensor.Init ("Touchstone");
			// Writes this machine's serial, encrypted, to the app's .LIC file and creates its
			// folder if needed; validHere is taken before the file is overwritten.
			Licensor.CreateLocalLicenseKeyFromMachineGUID ();
			var app = ZalreniaApp.FromString ("Touchstone");
			bool validHere = Licensor.ComputeDecryptedMachineGuid ();
			// Uses the same app password with a different serial, so decryption still works but
			// the result no longer matches this machine.
			File.WriteAllText (new LicenseFile (app).Path, Crypto.Encrypt ("C02OTHERMAC1", LicenseFile.Password (app)));

			Assert.True (validHere);
			Assert.False (new LicenseFile (app).IsValid);
			// This returns true even though no info file was ever written, because it only checks
			// that both files are absent after deleting.
			Assert.True (Licensor.RemovePersistedLicenseInformation ());
			Assert.Equal ("", Licensor.StoredEncryptedMachineGuid);
		}

		[Fact]
		public void TheInfoFileKeepsTheEmailAndTheKey ()
		{
			Licensor.Init ("Touchstone");
			// The setter writes the text as it is; InfoFile splits it at the colon into email and
			// key.
			Licensor.StoredInfo = "me@example.com:ABCD-1234";
			var infoFile = new InfoFile (ZalreniaApp.FromString ("Touchstone"));

			Assert.Equal ("me@example.com", infoFile.UserEmailAddress);
			Assert.Equal ("ABCD-1234", infoFile.UserLicenseKey);
			infoFile.Delete ();
			Assert.Equal ("", Licensor.StoredInfo);
		}

		[Theory]
		[InlineData ("ProjectCode=Touchstone\n", "Touchstone", false)]
		[InlineData ("ProjectCode=ClearWaves\n", "ClearWaves", true)]
		[InlineData ("ProjectCode=Solitaire\n", "Unknown", false)]
		public void TheProjectCodeFileNamesTheAppAndWhetherItNeedsAKey (string projectCode, string name, bool requiresKey)
		{
			// Uses a temporary file so the bundle's own ProjectCode.txt is not touched.
			string path = Path.GetTempFileName ();
			File.WriteAllText (path, projectCode);
			ZalreniaApp app = ZalreniaApp.FromFile (path);

			Assert.Equal (name, app.ToString ());
			Assert.Equal (requiresKey, app.RequiresLicenseKey);
		}
	}
}
