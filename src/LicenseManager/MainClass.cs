/*
 * Starts the Cocoa application; if initialization or the run loop throws, a critical alert shows
 * the exception message before Main returns.
 */
using System;
using Foundation;
using AppKit;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
namespace LicenseManager
{
	static class MainClass
	{
		static void Main (string[] args)
		{
			try {
				NSApplication.Init ();
				NSApplication.Main (args);
			} catch (Exception ex) {
				var alert = new NSAlert {
					MessageText = "Launch FAILED",
					InformativeText = "*** ERROR: Main: " + ex.Message,
					AlertStyle = NSAlertStyle.Critical
				};
				alert.RunModal ();
			}
		}
	}
}
