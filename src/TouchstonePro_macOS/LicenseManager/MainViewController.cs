/*
 * Controller for a MainView. Each of its three construction paths (a native handle, nib decoding,
 * or loading the MainView nib from the main bundle) runs Initialize, and the View property hands
 * back the loaded view as a MainView.
 */
using System;
using Foundation;
using AppKit;

namespace LicenseManager
{
    [Register ("MainViewController")]
    public class MainViewController : NSViewController
    {
        public MainViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public MainViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        public MainViewController () : base ("MainView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }

        //strongly typed view accessor
        public new MainView View {
            get {
                // The cast throws InvalidCastException when the nib's root view is not a MainView.
                return (MainView)base.View;
            }
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
        }
    }
}
