using Foundation;
using AppKit;
using System.Net;       // for  System.Net.WebRequest
using System.IO;

namespace LicenseManager
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		public AppDelegate ()
		{
		}

		public override void DidFinishLaunching (NSNotification notification)
		{
		}

		/// <summary>
		/// Shows a modal critical alert, then asks the app to terminate once the user dismisses it.
		/// </summary>
		void DisplayErrorAlertAndTerminate (string messageText, string informativeText)
		{
			var alert = new NSAlert {
				MessageText = messageText,
				InformativeText = informativeText,
				AlertStyle = NSAlertStyle.Critical
			};
			alert.RunModal ();
			NSApplication.SharedApplication.Terminate (this);
		}

		void DisplayPromptForDemoMode ()
		{
		}

		void DisplayPromptForLicenseKey ()
		{
		}

		/// <summary>
		/// Returns true only when the HEAD request gets a success response. Error statuses such as
		/// 404, timeouts and unreachable hosts all surface as WebException and yield false.
		/// </summary>
		bool DoesUrlExist(string url)
		{
			bool result = false;
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Method = "HEAD";
			// Timeout is in milliseconds. GetResponse blocks the calling thread for up to this
			// long.
			webRequest.Timeout = 1500;          // Timeout 1.5 secs
			HttpWebResponse response = null;
			try
			{ // Note: it's not actually necessary to send a request for the actual file; any valid URL on that domain, even invalid files, will return a StatusCode of NotFound if the domain does not exist.
				response = (HttpWebResponse)webRequest.GetResponse();
				result = true;
			}
			catch (WebException)
			{
				// Ignored
			}
			finally
			{
				if (response != null)
				{
					response.Close();
				}
			}
			return result;
		}

		public override void WillTerminate (NSNotification notification)
		{
		}

		public override bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			return true;
		}


	}
}
