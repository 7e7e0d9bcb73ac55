/*
 * Tests that each dialog made for the launched app answers on the console. Present shows a dialog
 * as a sheet from a new MainViewController, with scripted button names on stdin. It returns the
 * dialog's printed transcript. The tests compare that transcript and, for the demo-mode question,
 * the answer the dialog stores under the key "Result".
 */
using System;
using System.IO;
using AppKit;
using Foundation;
using Xunit;

namespace LicenseManager.Tests
{
	// The dialogs made for the launched app, presented from MainViewController as examples/Dialogs does, input and output on the console.
	public class DialogTests
	{
		/// <summary>
		/// Captures everything the dialog writes while it is presented. The finally block puts an
		/// auto-flushing writer on real stdout back even if presenting throws, so later tests print
		/// normally.
		/// </summary>
		static string Present (NSViewController dialog, string input)
		{
			var output = new StringWriter ();
			Console.SetIn (new StringReader (input));
			Console.SetOut (output);
			try {
				new MainViewController ().PresentViewControllerAsSheet (dialog);
			} finally {
				Console.SetOut (new StreamWriter (Console.OpenStandardOutput ()) { AutoFlush = true });
			}
			return output.ToString ();
		}

		[Theory]
		[InlineData ("Yes", "YES")]
		[InlineData ("No", "NO")]
		public void DemoModeAnswersAndCloses (string button, string result)
		{
			var demoMode = new DemoModeViewController ();
			string output = Present (demoMode, button + "\n");

			Assert.Equal ("=== DemoModeViewController ===\n[Yes]\n[No]\n", output);
			// The stored answer is read through key-value coding; pressing "Yes" leaves "YES" and
			// pressing "No" leaves "NO".
			Assert.Equal (result, demoMode.ValueForKey (new NSString ("Result")).ToString ());
		}

		[Fact]
		public void TheMessageShowsItsThreeLinesUntilClosed ()
		{
			ShowMessageViewController.Line1 = "one";
			ShowMessageViewController.Line2 = "two";
			ShowMessageViewController.Line3 = "three";
			var message = (NSViewController)NSStoryboard.FromName ("Main", null).InstantiateControllerWithIdentifier ("ShowMessageViewController");

			// The static lines must be set before the storyboard makes the controller; they print
			// in order between the header and the [Close] button.
			Assert.Equal ("=== ShowMessageViewController ===\none\ntwo\nthree\n[Close]\n", Present (message, "Close\n"));
		}

		[Fact]
		public void TheMainViewIsAMainView ()
		{
			Assert.IsType<MainView> (new MainViewController ().View);
		}
	}
}
