// Does the launched app's (Touchstone-Pro's) part, and no more: it opens the dialogs made for it.
// printf 'Yes\nClose\n' | dotnet run --project examples/Dialogs
using System;
using AppKit;
using Foundation;
using LicenseManager;

var main = new MainViewController ();
Console.WriteLine ("Main view: " + main.View.GetType ().Name);

var demoMode = new DemoModeViewController ();
main.PresentViewControllerAsSheet (demoMode);
Console.WriteLine ("Demo mode: " + demoMode.ValueForKey (new NSString ("Result")));

ShowMessageViewController.Line1 = "Sorry -- license key does not exist.";
ShowMessageViewController.Line2 = "Please check the key and try again,";
ShowMessageViewController.Line3 = "or run the program in Demo mode.";
main.PresentViewControllerAsSheet ((NSViewController)NSStoryboard.FromName ("Main", null).InstantiateControllerWithIdentifier ("ShowMessageViewController"));
