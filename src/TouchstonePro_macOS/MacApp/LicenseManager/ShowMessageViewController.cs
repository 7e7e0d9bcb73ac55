/*
 * A message panel with three text lines. Callers set the static Line1 to Line3 before presenting
 * it, ViewWillAppear copies them into the three outlet labels, and the Close button dismisses the
 * panel.
 */
using System;
using Foundation;
using AppKit;

namespace LicenseManager
{
    [Register ("ShowMessageViewController")]
    public class ShowMessageViewController : NSViewController
    {
        /// <summary>
        /// Public fields behind Line1 to Line3. Because they are static, their values carry over
        /// between showings until overwritten.
        /// </summary>
        public static string s_strLine1 = "";
        public static string s_strLine2 = "";
        public static string s_strLine3 = "";

        /// <summary>
        /// A static way for the register feature child view controller to show error messages.
        /// </summary>
        public static string Line1
        {
            get { return s_strLine1; }
            set { s_strLine1 = value; }
        }
        public static string Line2
        {
            get { return s_strLine2; }
            set { s_strLine2 = value; }
        }
        public static string Line3
        {
            get { return s_strLine3; }
            set { s_strLine3 = value; }
        }

        [Outlet]
        NSTextField lblLine1 { get; set; }

        [Outlet]
        NSTextField lblLine2 { get; set; }

        [Outlet]
        NSTextField lblLine3 { get; set; }

        public ShowMessageViewController (IntPtr handle) : base (handle)
        {
        }

        public override void ViewWillAppear()
        {
			// The labels are filled only here, so changing a Line while the panel is open does not
			// update it.
			lblLine1.StringValue = s_strLine1;
			lblLine2.StringValue = s_strLine2;
			lblLine3.StringValue = s_strLine3;
        }

		[Action ("click_Close:")]
		void click_Close(NSObject sender)
		{
			DismissViewController(this);
		}

		void ReleaseDesignerOutlets ()
		{
			// Each outlet is disposed and then set to null, so a repeated call skips it.
			if (lblLine1 != null) {
				lblLine1.Dispose ();
				lblLine1 = null;
			}

			if (lblLine2 != null) {
				lblLine2.Dispose ();
				lblLine2 = null;
			}

			if (lblLine3 != null) {
				lblLine3.Dispose ();
				lblLine3 = null;
			}
		}
	}
}
