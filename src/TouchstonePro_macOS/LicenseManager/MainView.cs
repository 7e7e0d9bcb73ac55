/*
 * An AppKit view exposed to Objective-C under the name MainView so that nib or storyboard loading
 * can create it, with both constructors running one empty Initialize hook.
 */
using System;
using Foundation;
using AppKit;

namespace LicenseManager
{
    [Register ("MainView")]
    public class MainView : NSView
    {
        public MainView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public MainView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }
    }
}
