/*
 * Runs the license window. When the view appears it reads the project code, then checks for a
 * running instance, the server folder, reset mode, the device driver, any stored license and the
 * beta state. Many of these checks launch the licensed or demo app, or stop, and then terminate
 * the manager. If none of them ends the run, the form stays open: click_Next validates the typed
 * key by probing server files named after it, and click_Deactivate removes the stored license.
 * State is shared through Licensor's static properties and the BetaLicenseKey user default.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using System.IO;
using System.Net;       // for  System.Net.WebRequest
using System.Text;		// for StringBuilder()

namespace LicenseManager
{
	[Register ("ViewController")]
	public class ViewController : NSViewController
	{
		public ViewController (IntPtr handle) : base (handle)
		{
			string betaLicenseKey = NSUserDefaults.StandardUserDefaults.StringForKey ("BetaLicenseKey");
			if (betaLicenseKey == null) {
				// Seeding "" means later StringForKey reads of BetaLicenseKey return a string, so
				// the Equals calls in frmMain_LoadPart2 do not meet null.
				NSUserDefaults.StandardUserDefaults.SetString ("", "BetaLicenseKey");
				NSUserDefaults.StandardUserDefaults.Synchronize ();
			}
		}

		public override NSObject RepresentedObject {
			get {
				return base.RepresentedObject;
			}
			set {
				base.RepresentedObject = value;
				// Update the view, if already loaded.
			}
		}

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
		}

		public override void ViewWillAppear ()
		{
			// The base ViewWillAppear call is made inside frmMain_LoadPart1. Part1 sets up the
			// window and labels before Part2 runs its checks, any of which may terminate.
			frmMain_LoadPart1 ();
			frmMain_LoadPart2 ();
		}

		[Outlet]
		NSButton btnCancel { get; set; }

		[Outlet]
		NSButton btnDeactivate { get; set; }

		[Outlet]
		NSButton btnNext { get; set; }

		[Outlet]
		NSTextField lblDeactivate { get; set; }

		[Outlet]
		NSTextField lblSerialNo { get; set; }

		[Outlet]
		NSTextField lblVersion { get; set; }

		[Outlet]
		NSTextField txtActivationEmail { get; set; }

		[Outlet]
		NSTextField txtLicenseKey { get; set; }

		[Outlet]
		NSTextField txtLine1 { get; set; }

		[Outlet]
		NSTextField txtLine2 { get; set; }

		[Outlet]
		NSTextFieldCell txtLine3 { get; set; }

		[Action ("click_Cancel:")]
		void click_Cancel (Foundation.NSObject sender)
		{
			// Yes launches the app with false, the demo choice the prompt offers. With either
			// answer the window closes and the manager terminates.
			var fubar = MessageBox.Show (View, "Would you like to run the program in Demo mode?\n", "DEMO MODE?", MessageBoxButton.YesNo, NSAlertStyle.Warning, null);
			if (fubar == MessageBoxResult.Yes) {
				Licensor.LaunchOurApp (false);
			}
			if (View != null && View.Window != null) {
				View.Window.Close ();
			}
			NSApplication.SharedApplication.Terminate (this);
		}

		[Action ("click_Deactivate:")]
		void click_Deactivate (Foundation.NSObject sender)
		{
			try {
				string email = "UNKNOWN", licenseKey = "UNKNOWN";
				string encryptedMachineGUID = Licensor.StoredEncryptedMachineGuid;
				string keyInfo = Licensor.StoredInfo;
				if (keyInfo.Length > 0) {
					String[] strlist = keyInfo.ToString().Split(':');
					if (strlist.Length == 2) {
						email = strlist [0];
						licenseKey = strlist [1];
					}
				}

				// Short-circuit order matters. The GUID is decrypted only when one is stored, the
				// stored information is removed only if decryption worked, and the server is told
				// only after removal succeeds.
				if (encryptedMachineGUID.Length >0 && Licensor.ComputeDecryptedMachineGuid () && Licensor.RemovePersistedLicenseInformation ()) {
					S3Utils.InternalSendMessage_DeactivateLicenseKey (Licensor.WhichApp, email, licenseKey, Licensor.GetUniqueMachineUUID ());
					var yyy = new NSAlert {
						MessageText = "SUCCESS",
						InformativeText = "The license key on this machine has been deactivated.\n\n" +
						"Code: " + Licensor.WhichApp + "-" + Licensor.GetUniqueMachineUUID (),
						AlertStyle = NSAlertStyle.Informational
					};
					yyy.RunModal ();

					// After a deactivation the controls are hidden and reset mode ends, so the
					// same license cannot be deactivated twice from this window.
					Licensor.IsResetMode = false;
					btnDeactivate.Hidden = true;
					lblDeactivate.Hidden = true;
				}

			} 
			catch (Exception) {
			}
		}

		[Action ("click_Next:")]
		void click_Next (Foundation.NSObject sender)
		{
			bool flag = false;
			string keyToFind = "";
			// The field is upper-cased in place, so every later read of StringValue, and
			// licenseKey_As_Entered captured next, is already upper case.
			txtLicenseKey.StringValue = txtLicenseKey.StringValue.ToUpper ();
			string licenseKey_As_Entered = txtLicenseKey.StringValue;
			//------------------------------
			string emailAddrStr = txtActivationEmail.StringValue;
			// The only format check is for an '@', so "a@" passes.
			if (! emailAddrStr.Contains ("@")) {
				var alert = new NSAlert {
					MessageText = "FAILED",
					InformativeText = "Poorly-formatted email address...",
					AlertStyle = NSAlertStyle.Critical
				};
				alert.RunModal ();
				return;
			}
			//------------------------------
			S3Utils.LastLicenseResult = LicenseResult.ERROR_UNKNOWN;
			if (! S3Utils.IsAmazonS3Available ()) {
				var alert = new NSAlert {
					MessageText = "FAILED",
					InformativeText = "Sorry -- the license server is not available.",
					AlertStyle = NSAlertStyle.Critical
				};
				alert.RunModal ();
				S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.ERROR_AMAZON_S3_NOT_AVAILABLE);
				return;
			}
			//------------------------------
			Licensor.IsBetaLicenseKey = false;
			// A key containing "-BETA-" is accepted only if it equals CurrentBetaLicenseKey,
			// ignoring case; any other beta-looking key stops here.
			if (licenseKey_As_Entered.ToUpper ().Contains ("-BETA-")) {
				if (licenseKey_As_Entered.ToUpper ().Equals (Licensor.CurrentBetaLicenseKey, StringComparison.OrdinalIgnoreCase)) {
					Licensor.IsBetaLicenseKey = true;
				} else {
					S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.ERROR_MAX_ACTIVATIONS_EXCEEDED);
					S3Utils.LastLicenseResult = LicenseResult.ERROR_INALID_BETA_KEY;
					var alert = new NSAlert {
						MessageText = "FAILED",
						InformativeText = "Sorry -- this is not a valid BETA key.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					return;
				}
			}
			//------------------------------
			if (Licensor.IsBetaLicenseKey && Licensor.IsBetaProgramStillActive) {
				keyToFind = txtLicenseKey.StringValue;
				if (S3Utils.DoesLicenseKeyFileExist (keyToFind)) {
					// Saving the key lets frmMain_LoadPart2 launch directly on later runs while
					// the beta program stays active.
					NSUserDefaults.StandardUserDefaults.SetString (this.txtLicenseKey.StringValue, "BetaLicenseKey");
					NSUserDefaults.StandardUserDefaults.Synchronize ();
					S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.SUCCESS);
					flag = true;
					S3Utils.LastLicenseResult = LicenseResult.SUCCESS;
					var alert = new NSAlert {
						MessageText = "SUCCESS",
						InformativeText = "The BETA license key has been successfully validated.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					Licensor.LaunchOurApp (true);
					if (View != null && View.Window != null) {
						View.Window.Close ();
					}
					NSApplication.SharedApplication.Terminate (this);
					return;
				}
				else {
					S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.ERROR_MAX_ACTIVATIONS_EXCEEDED);
					S3Utils.LastLicenseResult = LicenseResult.ERROR_INALID_BETA_KEY;
					var alert = new NSAlert {
						MessageText = "FAILED",
						InformativeText = "Sorry -- this is not a valid BETA key.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					return;
				}
			}
			if (! Licensor.IsBetaLicenseKey) {
				//------------------------------
				keyToFind = txtLicenseKey.StringValue + ".X";       // First check if license key has been deactivated...
				if (S3Utils.DoesLicenseKeyFileExist (keyToFind)) {
					var alert = new NSAlert {
						MessageText = "DEACTIVATED LICENSE KEY",
						InformativeText = "Sorry -- this license key has been deactivated and is no longer valid.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					if (View != null && View.Window != null) {
						View.Window.Close ();
					}
					NSApplication.SharedApplication.Terminate (this);
					return;
				}
					//------------------------------
					//------------------------------
					// Start with the highest base level license key
					for (int licenseKeyIdx = 3; licenseKeyIdx >=1 ; licenseKeyIdx--)
				{
					// Probes "ABC.3", then "ABC.2", then "ABC.1", and the first file found is
					// used.
					keyToFind = txtLicenseKey.StringValue + "." + licenseKeyIdx.ToString ();
					//------------------------------
					if (S3Utils.DoesLicenseKeyFileExist (keyToFind)) {
						//------------------------------
						Licensor.CreateLocalLicenseKeyFromMachineGUID ();
						// StoredInfo is kept as "email:key". frmMain_LoadPart2 and
						// click_Deactivate split it on ':', so an address containing ':' would
						// read back as UNKNOWN.
						Licensor.StoredInfo = emailAddrStr + ":" + txtLicenseKey.StringValue;
						NSUserDefaults.StandardUserDefaults.SetString ("", "BetaLicenseKey");
						NSUserDefaults.StandardUserDefaults.Synchronize ();
						//------------------------------
						if (! Licensor.ComputeDecryptedMachineGuid ()) {
							var alert = new NSAlert {
								MessageText = "FAILED",
								InformativeText = "Internal Error -- Could not create a local license file.",
								AlertStyle = NSAlertStyle.Critical
							};
							alert.RunModal ();
							return;
						}
						// The server file is deleted only after the local license decrypts. If the
						// local license fails, the method returns above and the file stays on the
						// server.
						S3Utils.DeleteLicenseKey (keyToFind);
						S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.SUCCESS);
						flag = true;
						S3Utils.LastLicenseResult = LicenseResult.SUCCESS;
						var alert2 = new NSAlert {
							MessageText = "SUCCESS",
							InformativeText = "The license key has been successfully validated.",
							AlertStyle = NSAlertStyle.Critical
						};
						alert2.RunModal ();
						Licensor.LaunchOurApp (true);
						if (View != null && View.Window != null) {
							View.Window.Close ();
						}
						NSApplication.SharedApplication.Terminate (this);
						return;
					}
				}
			}
			// Every successful path returns earlier, so this block runs whenever no usable file
			// was found.
			if(! flag) {
				// A ".0" file means the key exists but has no activations left. No file at all
				// means the key is unknown.
				keyToFind = txtLicenseKey.StringValue + ".0";
				//------------------------------
				if (S3Utils.DoesLicenseKeyFileExist (keyToFind)) {
					S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.ERROR_MAX_ACTIVATIONS_EXCEEDED);
					S3Utils.LastLicenseResult = LicenseResult.ERROR_MAX_ACTIVATIONS_EXCEEDED;
					var alert = new NSAlert {
						MessageText = "FAILED",
						InformativeText = "Sorry -- maximum activations have been exceeded.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					return;
				}
				else {
					S3Utils.InternalSendMessage_ValidateLicenseKey (Licensor.WhichApp, emailAddrStr, licenseKey_As_Entered, Licensor.GetUniqueMachineUUID(), LicenseResult.ERROR_404_LICENSE_KEY_NOT_FOUND);
					S3Utils.LastLicenseResult = LicenseResult.ERROR_404_LICENSE_KEY_NOT_FOUND;
					var alert = new NSAlert {
						MessageText = "FAILED",
						InformativeText = "Sorry -- license key does not exist.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					return;
				}
			}
		}

		
		/// <summary>
		/// Disposes and nulls each outlet, and the null checks make a second call harmless.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (btnCancel != null) {
				btnCancel.Dispose ();
				btnCancel = null;
			}
			if (btnDeactivate != null) {
				btnDeactivate.Dispose ();
				btnDeactivate = null;
			}
			if (btnNext != null) {
				btnNext.Dispose ();
				btnNext = null;
			}
			if (lblDeactivate != null) {
				lblDeactivate.Dispose ();
				lblDeactivate = null;
			}
			if (lblSerialNo != null) {
				lblSerialNo.Dispose ();
				lblSerialNo = null;
			}
			if (lblVersion != null) {
				lblVersion.Dispose ();
				lblVersion = null;
			}
			if (txtActivationEmail != null) {
				txtActivationEmail.Dispose ();
				txtActivationEmail = null;
			}
			if (txtLicenseKey != null) {
				txtLicenseKey.Dispose ();
				txtLicenseKey = null;
			}
			if (txtLine1 != null) {
				txtLine1.Dispose ();
				txtLine1 = null;
			}
			if (txtLine2 != null) {
				txtLine2.Dispose ();
				txtLine2 = null;
			}
			if (txtLine3 != null) {
				txtLine3.Dispose ();
				txtLine3 = null;
			}
		}

		/// <summary>
		/// Shows the window centered and white, without title-bar buttons or menus, so the form's
		/// buttons are the only way out.
		/// </summary>
		private void frmMain_LoadPart1()
		{
			//---------------
			base.ViewWillAppear ();
			View.Window.BackgroundColor = NSColor.White;
			View.Window.Center ();
			//---------------
			// Removes close, minimize and maximize buttons
			View.Window.StandardWindowButton (NSWindowButton.CloseButton).Hidden = true;
			View.Window.StandardWindowButton (NSWindowButton.MiniaturizeButton).Hidden = true;
			View.Window.StandardWindowButton (NSWindowButton.ZoomButton).Hidden = true;
			//------------
			View.Window.Menu.RemoveAllItems ();		// Gets rid of MENUs
			//---------------
			lblSerialNo.StringValue = "Serial No.: " + Licensor.GetUniqueMachineUUID ();
			// Needs CFBundleShortVersionString in the bundle's Info.plist, because ToString is
			// called on the result directly.
			var nsver = NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleShortVersionString");
			string currentVersionStr = nsver.ToString ();

			// For example "XXXX42" becomes "42", and the label reads "Version: 1.0.42".
			currentVersionStr = currentVersionStr.Replace ("XXXX", "");
			lblVersion.StringValue = "Version: 1.0." + currentVersionStr;
			//---------------
		}
		/// <summary>
		/// Checks run in this order, and most that succeed or fail end the run: project code,
		/// running instance, server folder, reset flag, device driver, server deactivation of a
		/// stored key, stored license launch, license-free launch, then beta handling. If none ends
		/// the run, the form stays for key entry.
		/// </summary>
		private void frmMain_LoadPart2 ()
		{
			//---------------
			string whichApp = "";
			if(! Licensor.RetrieveWhichAppFromFile(ref whichApp)) {
				var alert = new NSAlert {
					MessageText = "FAILED",
					InformativeText = "Could not find ProjectCode file...",
					AlertStyle = NSAlertStyle.Critical
				};
				alert.RunModal ();
				NSApplication.SharedApplication.Terminate (this);
			}
			else {
				//------------
				Licensor.WhichApp = whichApp;
				// Licensor.Init runs only after WhichApp is set, and all later Licensor and
				// S3Utils calls use that app code.
				View.Window.Title = "License Manager for " + whichApp;
				//------------
				Licensor.Init (Licensor.WhichApp);
			}
			//---------------
			if (Licensor.IsAppAlreadyRunning (whichApp)) {
				var alert = new NSAlert {
					MessageText = "FAILED",
					InformativeText = string.Format("{0} is already running.", whichApp),
					AlertStyle = NSAlertStyle.Critical
				};
				alert.RunModal ();
				NSApplication.SharedApplication.Terminate (this);
				return;
			}
			//------------
			if (Licensor.DoesAppRequireLicenseKey) {
				// A folder URL shorter than 5 characters counts as invalid, and the manager exits.
				if(S3Utils.SetAmazonFolderURL(whichApp).Length < 5) {
					var alert = new NSAlert {
						MessageText = "FAILED",
						InformativeText = "Internal Error: Invalid license server folder URL.",
						AlertStyle = NSAlertStyle.Critical
					};
					alert.RunModal ();
					NSApplication.SharedApplication.Terminate (this);
					return;
				}
			}
			//------------
			Licensor.IsResetMode = false;
			btnDeactivate.Hidden = true;
			lblDeactivate.Hidden = true;
			//------------
			foreach (string arg in System.Environment.GetCommandLineArgs()) {
				if (arg == "-reset") {
					Licensor.IsResetMode = true;
					if (Licensor.StoredEncryptedMachineGuid.Length > 0) {
						if (Licensor.ComputeDecryptedMachineGuid ()) {
							btnDeactivate.Hidden = false;
							lblDeactivate.Hidden = false;
						}
					}
					else {
						var alert = new NSAlert {
							MessageText = "RESET",
							InformativeText = "Nothing to reset -- the license key file does not exist.\nThe application will now exit.",
							AlertStyle = NSAlertStyle.Warning
						};
						alert.RunModal ();
						if (View != null && View.Window != null) {
							View.Window.Close ();
						}
						NSApplication.SharedApplication.Terminate (this);
						return;
					}
				}
			}
			//------------
			if (! Licensor.IsSiliconLabsDriverInstalled()) {
				// A missing driver always ends the run; Yes first launches the demo.
				var fubar = MessageBox.Show (View, "An RF analyzer device could not be detected. Would you like to run the program in Demo mode?\n", "DEMO MODE?", MessageBoxButton.YesNo, NSAlertStyle.Warning, null);
					if (fubar == MessageBoxResult.Yes) {
						Licensor.LaunchOurApp (false);
					}
					if (View != null && View.Window != null) {
						View.Window.Close ();
					}
					NSApplication.SharedApplication.Terminate (this);
					return;
			}
			//------------
			// Key already exists -- DO NOT DELETE KEY file from license server, so that other computers will eventually 
			//                       search through all active locks.
			string encryptedMachineGUID = Licensor.StoredEncryptedMachineGuid;
			// With a stored license and a reachable server, finding the "key.X" marker removes the
			// local license, reports it and exits.
			if (encryptedMachineGUID.Length > 0) {
				if (Licensor.ComputeDecryptedMachineGuid ()) {
					if (S3Utils.IsAmazonS3Available ()) {
						string email = "UNKNOWN", licenseKey = "UNKNOWN";
						string keyInfo = Licensor.StoredInfo;
						if (keyInfo.Length > 0) {
							String[] strlist = keyInfo.ToString().Split(':');
							if (strlist.Length == 2) {
								email = strlist [0];
								licenseKey = strlist [1];
							}
						}
						if(S3Utils.DoesLicenseKeyFileExist(licenseKey + ".X")) {
							if (Licensor.RemovePersistedLicenseInformation ()) {
								S3Utils.InternalSendMessage_DeactivateLicenseKey (Licensor.WhichApp, email, licenseKey, Licensor.GetUniqueMachineUUID ());
							}
							var xfubar = new NSAlert {
								MessageText = "LICENSE KEY DEACTIVATED",
								InformativeText = "The license key has been deactivated.",
								AlertStyle = NSAlertStyle.Critical
							};
							xfubar.RunModal ();
							if (View != null && View.Window != null) {
								View.Window.Close ();
							}
							NSApplication.SharedApplication.Terminate (this);
						}
					}
				}
			}

			//------------
			if (! Licensor.IsResetMode && encryptedMachineGUID.Length > 0) {
				// A stored, decryptable license clears the beta default. If the server is
				// unreachable the app launches on the local license alone.
				if (Licensor.ComputeDecryptedMachineGuid ()) {
					NSUserDefaults.StandardUserDefaults.SetString ("", "BetaLicenseKey");
					NSUserDefaults.StandardUserDefaults.Synchronize ();
					if (! S3Utils.IsAmazonS3Available ()) {		// Fall back to local license...
						Licensor.LaunchOurApp (true);
						if (View != null && View.Window != null) {
							View.Window.Close ();
						}
						NSApplication.SharedApplication.Terminate (this);
						return;
					}
					//------------
					string[] strings = Licensor.StoredInfo.Split(':');
					string keyToFind = (strings.Length >= 2) ? strings[1] : "";
					if (keyToFind.Length > 0) {
						// Any successful HEAD response means the key is listed as deactivated. The
						// local license is removed and the manager exits without launching.
						if (DoesUrlExist (string.Format (@"http://license-registration.example/deactivated-keys/{0}", keyToFind))) {
							Licensor.RemovePersistedLicenseInformation ();
							NSApplication.SharedApplication.Terminate (this);
							return;
						}
					}
					//------------
					Licensor.LaunchOurApp (true);
					if (View != null && View.Window != null) {
						View.Window.Close ();
					}
					NSApplication.SharedApplication.Terminate (this);
					return;
				}
			}

			// No license key required: create a local license and launch.
			if (! Licensor.IsResetMode && ! Licensor.DoesAppRequireLicenseKey) {
				// Apps that need no key get a local license created and launch straight away,
				// unless reset mode is on.
				Licensor.CreateLocalLicenseKeyFromMachineGUID ();
				Licensor.LaunchOurApp (true);
				if (View != null && View.Window != null) {
					View.Window.Close ();
				}
				NSApplication.SharedApplication.Terminate (this);
				return;
			}
			//------------
			//--------------		Test the situation when the user has been given a BETA license key, but our internet connection is unavailable...
			if (NSUserDefaults.StandardUserDefaults.StringForKey ("BetaLicenseKey").Equals (Licensor.CurrentBetaLicenseKey, StringComparison.OrdinalIgnoreCase) && ! S3Utils.IsAmazonS3Available ()) {
				// A saved beta key that matches cannot be confirmed offline, so only the demo is
				// offered.
				var fubar = MessageBox.Show (View, "Sorry -- the Beta program requires an Internet connection and the ability to communicate with the remote license server. \n\nWould you like to run the program in Demo mode?\n", "DEMO MODE?", MessageBoxButton.YesNo, NSAlertStyle.Warning, null);
				if (fubar == MessageBoxResult.Yes) {
					Licensor.LaunchOurApp (false);
				}
				if (View != null && View.Window != null) {
					View.Window.Close ();
				}
				NSApplication.SharedApplication.Terminate (this);
				return;
			}
			//--------------
			Licensor.IsBetaProgramStillActive = false;
			// The beta program counts as active while a file named after the current beta key
			// exists. click_Next relies on this flag.
			if (S3Utils.DoesLicenseKeyFileExist (Licensor.CurrentBetaLicenseKey)) {
				Licensor.IsBetaProgramStillActive = true;
				if (NSUserDefaults.StandardUserDefaults.StringForKey ("BetaLicenseKey").Equals (Licensor.CurrentBetaLicenseKey, StringComparison.OrdinalIgnoreCase)) {
					Licensor.LaunchOurApp (true);
					if (View != null && View.Window != null) {
						View.Window.Close ();
					}
					NSApplication.SharedApplication.Terminate (this);
					return;
				}
			}
			else {
				// When the beta program has ended, the saved key is cleared so it stops matching
				// on later launches.
				NSUserDefaults.StandardUserDefaults.SetString ("", "BetaLicenseKey");
				NSUserDefaults.StandardUserDefaults.Synchronize ();
			}
		}

		/// <summary>
		/// Sends a HEAD request with a 1.5 second timeout and returns true only when a response
		/// arrives. A WebException, which covers error statuses such as 404, timeouts and name
		/// failures, gives false. A malformed URL throws from Create, before the try.
		/// </summary>
		private bool DoesUrlExist(string url)
		{
			bool result = false;
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
			webRequest.Method = "HEAD";
			webRequest.Timeout = 1500;          // Timeout 1.5 secs 
			HttpWebResponse response = null;
			try
			{ // Note: it's not actually necessary to send a request for the actual file; any valid URL on that domain, even invalid files, will return a StatusCode of NotFound if the domain does not exist.
				response = (HttpWebResponse)webRequest.GetResponse();
				result = true;
			}
			catch (WebException)
			{
			}
			finally
			{
				if (response != null)
				{
					// Closing the response frees its connection, even when the method returns
					// false.
					response.Close();
				}
			}
			return result;
		}

	}
}
