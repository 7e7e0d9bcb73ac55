/*
 * Tests S3Utils's key-file requests by pointing its static folder URL at an HttpListener on
 * loopback. The listener takes the part of each request path after "/keys/" as the key file name.
 * It answers with the status code mapped to that name, for example "/keys/ABCD-1234.1" with 200.
 * The tests check the existence test, the result that a refused delete records, and each app's
 * folder.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace LicenseManager.Tests
{
	// S3Utils against a listener of the test's own on loopback, which answers each key file with the status given for it.
	public class S3UtilsTests
	{
		static HttpListener Listen (Dictionary<string, int> statuses)
		{
			// Binding to port 0 lets the system pick a free port; the socket is then stopped so
			// that HttpListener can take that port.
			var port = new TcpListener (IPAddress.Loopback, 0);
			port.Start ();
			// Every S3Utils call in the test uses this static URL, so it must be set before the
			// calls.
			S3Utils.AmazonFolderURL = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/keys";
			port.Stop ();
			var listener = new HttpListener ();
			listener.Prefixes.Add (S3Utils.AmazonFolderURL + "/");
			listener.Start ();
			Task.Run (() => {
				while (listener.IsListening) {
					HttpListenerContext context;
					// Disposing the listener at the end of the using block makes GetContext throw,
					// and that ends the background loop.
					try { context = listener.GetContext (); } catch (HttpListenerException) { return; }
					context.Response.StatusCode = statuses [context.Request.Url.AbsolutePath.Substring ("/keys/".Length)];
					context.Response.Close ();
				}
			});
			return listener;
		}

		[Fact]
		public void AKeyFileExistsOnlyWhenTheServerAnswers200 ()
		{
			using (Listen (new Dictionary<string, int> { ["ABCD-1234.1"] = 200, ["ABCD-1234.X"] = 404 })) {
				Assert.True (S3Utils.DoesLicenseKeyFileExist ("ABCD-1234.1"));
				Assert.False (S3Utils.DoesLicenseKeyFileExist ("ABCD-1234.X"));
			}
		}

		[Fact]
		public void DeletingAKeyFileTellsWhyTheServerRefused ()
		{
			using (Listen (new Dictionary<string, int> { ["GONE.1"] = 404, ["LOCKED.1"] = 403, ["READONLY.1"] = 405 })) {
				// A 404 makes the delete return false and records the key-not-found result; for
				// 403 and 405 only the recorded result is checked.
				Assert.False (S3Utils.DeleteLicenseKey ("GONE.1"));
				Assert.Equal (LicenseResult.ERROR_404_LICENSE_KEY_NOT_FOUND, S3Utils.LastLicenseResult);
				S3Utils.DeleteLicenseKey ("LOCKED.1");
				Assert.Equal (LicenseResult.ERROR_403_ACCESS_FORBIDDEN, S3Utils.LastLicenseResult);
				S3Utils.DeleteLicenseKey ("READONLY.1");
				Assert.Equal (LicenseResult.ERROR_405_METHOD_NOT_ALLOWED, S3Utils.LastLicenseResult);
			}
		}

		[Fact]
		public void EachAppThatNeedsAKeyHasItsOwnFolder ()
		{
			Assert.Equal ("http://software-registration.example/clearwavesmac-keys-v2", S3Utils.SetAmazonFolderURL ("ClearWaves"));
			// An app that needs no license key gets an empty folder URL.
			Assert.Equal ("", S3Utils.SetAmazonFolderURL ("Touchstone"));
		}
	}
}
