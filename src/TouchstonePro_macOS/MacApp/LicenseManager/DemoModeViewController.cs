/*
 * Controller for a yes/no dialog. Before the view appears it places an image behind the dialog's
 * content. Each button stores YES or NO under the key Result and then dismisses the controller, so
 * the presenting code reads the answer after the dialog closes.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using System.IO;

namespace LicenseManager
{
    [Register ("DemoModeViewController")]
    public class DemoModeViewController : NSViewController
    {
		public static NSImage GetBundleImage(string relativePath)
		{
			// Resolves relativePath inside the bundle's Contents/Resources folder; for example
			// "a.png" becomes <bundle path>/Contents/Resources/a.png.
			return new NSImage(Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Resources", relativePath));
		}
		public override void ViewWillAppear()
		{
			base.ViewWillAppear();
			var backdrop = new NSImageView(View.Bounds);
			backdrop.Image = NSImage.ImageNamed("measurement_tools_gray_600x600_00.gif");
			View.AddSubview(backdrop);
			// The view needs WantsLayer before its Layer can be given a ZPosition, and -1 keeps
			// the image behind the dialog's controls.
			backdrop.WantsLayer = true;
			backdrop.Layer.ZPosition = -1;
		}

        public DemoModeViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public DemoModeViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        public DemoModeViewController () : base ("DemoModeView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }
    
        //strongly typed view accessor
        public new DemoModeView View {
            get {
                return (DemoModeView)base.View;
            }
        }

		[Action ("click_No:")]
		void click_No(NSObject sender)
		{
			// Key-value coding stores the answer on the controller, where it can still be read
			// after dismissal.
			SetValueForKey(new NSString("NO"), new NSString("Result"));
			DismissViewController(this);
		}

		[Action ("click_Yes:")]
		void click_Yes(NSObject sender)
		{
			SetValueForKey(new NSString("YES"), new NSString("Result"));
			DismissViewController(this);
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
