/*
 * Runs the built program as its own process for each job, giving it "Field=value" lines and button
 * names on stdin. The tests check its stdout, which TestMachine.Run ends with "exit" and the exit
 * code. They also check the text added to the open log and the mail log during a run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace LicenseManager.Tests
{
	// The jobs of shared/JOBS.md through the built program, each run with a fresh HOME and its input on stdin. They share this
	// machine (the bundle's ProjectCode file, the driver's folder, the open and mail logs, the running processes), so they stay
	// in this one class, which xunit runs one test at a time.
	public class ProgramTests
	{
		/// <summary>
		/// The first of the two folders that Licensor checks for the driver.
		/// </summary>
		const string Driver = "/Library/Extensions/SiLabsUSBDriver.kext";
		/// <summary>
		/// A field, so that the lambdas given to Mails and Appended can store the transcript while
		/// those helpers return the log text.
		/// </summary>
		string output;

		[Fact]
		public void StartShowsTheWindowForTheAppOfTheProjectCodeFile ()
		{
			string serial = LicenseFile.GetUniqueMachineUUID ();
			output = TestMachine.Run ("");

			Assert.NotEmpty (serial);
			Assert.Contains ("=== License Manager for Touchstone-Pro ===\nSerial No.: " + serial + "\nVersion: 1.0.1\n", output);
			// With empty input the window shows both fields empty and both buttons, and the
			// process exits with code 0 once stdin ends.
			Assert.Contains ("Email address=\nLicense key=\n[Next]\n[Cancel]\nexit 0", output);
		}

		[Fact]
		public void NextRefusesABadEmailAForeignBetaKeyAndAKeyTheServerDoesNotHold ()
		{
			// Three attempts: a key with no email address, then a beta-style key, then a
			// well-formed key that the server does not have.
			string mails = TestMachine.Mails (() => output = TestMachine.Run (
				"License key=abcd-1234\nNext\nEmail address=me@example.com\nLicense key=ABCD-BETA-1\nNext\nLicense key=ABCD-1234\nNext\n"));

			Assert.Contains ("Poorly-formatted email address...", output);
			Assert.Contains ("Sorry -- this is not a valid BETA key.", output);
			Assert.Contains ("Sorry -- license key does not exist.", output);
			Assert.Contains ("License key=ABCD-1234\n", output);
			// Split gives one piece more than the number of matches, so 3 means exactly two
			// failure mails over the three refusals.
			Assert.Equal (3, mails.Split ("Subject: From Touchstone-Pro: LicenseManager: Activation FAILED").Length);
			Assert.Contains ("To: owner@vendor.example", mails);
			Assert.Contains ("<b>License Key:</b> ABCD-1234<br/>", mails);
			Assert.Contains ("Error 404: Invalid License Key", mails);
		}

		[Fact]
		public void CancelLaunchesTheAppInDemoModeOnYesAndNothingOnNo ()
		{
			// The two runs are measured one after the other against the same log: "Yes" adds the
			// open command with -demo, and "No" adds nothing.
			string launched = TestMachine.Appended (TestMachine.OpenLog, () => output = TestMachine.Run ("Cancel\nYes\n"));
			string launchedOnNo = TestMachine.Appended (TestMachine.OpenLog, () => TestMachine.Run ("Cancel\nNo\n"));

			Assert.Contains ("Would you like to run the program in Demo mode?", output);
			Assert.Equal ("open -a \"Touchstone-Pro\" --args -demo\n", launched);
			Assert.Equal ("", launchedOnNo);
		}

		[Fact]
		public void WithoutTheDriverItOffersDemoMode ()
		{
			string launched;
			// Moves the driver away for this run only; the finally block moves it back even if the
			// run fails, because the other tests expect it to be there.
			Directory.Move (Driver, Driver + ".away");
			try {
				launched = TestMachine.Appended (TestMachine.OpenLog, () => output = TestMachine.Run ("Yes\n"));
			} finally {
				Directory.Move (Driver + ".away", Driver);
			}

			Assert.Contains ("An RF analyzer device could not be detected.", output);
			// No "===" header means the license window never opened.
			Assert.DoesNotContain ("===", output);
			Assert.Equal ("open -a \"Touchstone-Pro\" --args -demo\n", launched);
		}

		[Fact]
		public void ItWillNotStartBesideTheRunningApp ()
		{
			// exec -a gives the sleeping process the app's bundle executable path as its command
			// name, so the program sees the app as running.
			var app = Process.Start ("bash", "-c \"exec -a /Applications/Touchstone-Pro.app/Contents/MonoBundle/Touchstone-Pro sleep 30\"");
			try {
				// Waits until exec has replaced bash; until then the command line in /proc still
				// shows bash, and the check could miss the app.
				while (! File.ReadAllText ("/proc/" + app.Id + "/cmdline").Contains ("MonoBundle"))
					Thread.Sleep (10);
				output = TestMachine.Run ("");
			} finally {
				app.Kill ();
			}

			Assert.Equal ("*** Critical: FAILED\nTouchstone-Pro is already running.\nexit 0", output);
		}

		[Fact]
		public void WithoutTheProjectCodeFileItStops ()
		{
			// Passing null deletes ProjectCode.txt for this run; WithProjectCode puts the old text
			// back afterwards.
			TestMachine.WithProjectCode (null, () => output = TestMachine.Run (""));

			Assert.Equal ("*** Critical: FAILED\nCould not find ProjectCode file...\nexit 0", output);
		}

		[Fact]
		public void AnAppThatNeedsNoKeyIsLicensedOnThisMachineAndLaunchedAtEachStart ()
		{
			string home = TestMachine.NewHome ();
			string licenseFile = Path.Combine (home, ".local/share/Touchstone/Touchstone.LIC");
			string first = "", second = "";
			TestMachine.WithProjectCode ("ProjectCode=Touchstone\n", () => {
				first = TestMachine.Appended (TestMachine.OpenLog, () => TestMachine.Run ("", home));
				// Backdates the license file by a day. If the second start rewrote it, the check
				// on its write time would fail.
				File.SetLastWriteTime (licenseFile, DateTime.Now.AddDays (-1));
				second = TestMachine.Appended (TestMachine.OpenLog, () => output = TestMachine.Run ("", home));
			});

			Assert.Equal ("open -a \"Touchstone\"\n", first);
			Assert.Equal ("open -a \"Touchstone\"\n", second);
			Assert.True (File.GetLastWriteTime (licenseFile) < DateTime.Now.AddHours (-1), "the second start kept the stored licence");
		}

		[Fact]
		public void ResetDeactivatesTheStoredLicenseOrSaysThereIsNone ()
		{
			string home = TestMachine.NewHome ();
			// A reset in a fresh HOME, where no license file exists yet.
			string nothing = TestMachine.Run ("", home, "-reset");
			string mails = "";
			TestMachine.WithProjectCode ("ProjectCode=Touchstone\n", () => {
				// The first start creates the license file in this HOME, so the reset that follows
				// has something to deactivate.
				TestMachine.Run ("", home);
				mails = TestMachine.Mails (() => output = TestMachine.Run ("Deactivate\n", home, "-reset"));
			});

			Assert.Contains ("Nothing to reset -- the license key file does not exist.", nothing);
			Assert.Contains ("[Deactivate]", output);
			Assert.Contains ("The license key on this machine has been deactivated.", output);
			Assert.False (File.Exists (Path.Combine (home, ".local/share/Touchstone/Touchstone.LIC")));
			Assert.Contains ("License Key DEACTIVATED", mails);
		}
	}
}
