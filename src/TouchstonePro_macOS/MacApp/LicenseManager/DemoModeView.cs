/*
 * An AppKit view registered as DemoModeView, which DemoModeViewController uses as its root view;
 * the native-handle and nib-decoding constructors both run the empty Initialize hook.
 */
using System;
using Foundation;
using AppKit;

namespace LicenseManager
{
    [Register ("DemoModeView")]
    public class DemoModeView : NSView
    {
        public DemoModeView (IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public DemoModeView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }
    }
}
