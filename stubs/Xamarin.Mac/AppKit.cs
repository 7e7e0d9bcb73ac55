// Stand-in for Xamarin.Mac's AppKit (the macOS host), written here from License Manager's calls; not Apple's or Microsoft's code.
// It loads the storyboard and .xib files as the host does, and the screen is the terminal: a shown window or sheet prints its title
// and its visible views, then reads standard input a line at a time: "<placeholder>=<text>" types into that field, a button's title
// clicks it. An alert prints itself and, with two or more buttons, reads the title of one. End of input quits.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSAlertStyle
	{
		Warning,
		Informational,
		Critical
	}

	public enum NSAlertButtonReturn : long
	{
		First = 1000,
		Second = 1001,
		Third = 1002
	}

	public enum NSWindowButton
	{
		CloseButton,
		MiniaturizeButton,
		ZoomButton
	}

	public class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}
		public virtual void WillTerminate (NSNotification notification)
		{
		}
		public virtual bool ApplicationShouldTerminateAfterLastWindowClosed (NSApplication sender)
		{
			return false;
		}
	}

	public class NSApplication : NSObject
	{
		public static NSApplication SharedApplication { get; } = new NSApplication ();
		public NSApplicationDelegate Delegate { get; set; }

		/// <summary>
		/// Does nothing here, unlike Xamarin.Mac, which sets up its native runtime before any
		/// AppKit call.
		/// </summary>
		public static void Init ()
		{
		}

		// Loads the storyboard that Info.plist names, makes its application delegate and its initial window with
		// the window's content view controller, and shows that window until it closes or the input ends.
		public static void Main (string[] args)
		{
			NibLoader storyboard = NSStoryboard.FromName (NSBundle.MainBundle.ObjectForInfoDictionary ("NSMainStoryboardFile").ToString (), null).Loader;
			storyboard.Instantiate (storyboard.Document.Descendants ("application").First ().Parent);
			XElement windowController = storyboard.Element ((string)storyboard.Document.Root.Attribute ("initialViewController"));
			var window = (NSWindow)storyboard.Instantiate (windowController.Element ("window"));
			XElement content = windowController.Descendants ("segue").First (segue => (string)segue.Attribute ("relationship") == "window.shadowedContentViewController");
			var controller = (NSViewController)storyboard.Instantiate (storyboard.Element ((string)content.Attribute ("destination")));
			controller.View.Window = window;
			controller.ViewWillAppear ();
			SharedApplication.Delegate?.DidFinishLaunching (new NSNotification ());
			Screen.Show (window.Title, controller.View, () => window.IsVisible);
			SharedApplication.Terminate (SharedApplication);
		}

		public void Terminate (NSObject sender)
		{
			Delegate?.WillTerminate (new NSNotification ());
			Environment.Exit (0);
		}
	}

	public class NSStoryboard : NSObject
	{
		internal NibLoader Loader { get; private set; }

		public static NSStoryboard FromName (string name, NSBundle storyboardBundleOrNil)
		{
			return new NSStoryboard { Loader = new NibLoader ((storyboardBundleOrNil ?? NSBundle.MainBundle).PathForResource (name, "storyboard"), null) };
		}
		public NSObject InstantiateControllerWithIdentifier (string identifier)
		{
			return (NSObject)Loader.Instantiate (Loader.Document.Descendants ().First (e => (string)e.Attribute ("storyboardIdentifier") == identifier));
		}
	}

	// Makes the objects of a storyboard or .xib (Xcode's XML): each element of a known kind, by its customClass's [Register] name where
	// it has one; then sets each [Outlet] property from the outlet connections and ties each button to its action's selector.
	class NibLoader
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		readonly Dictionary<string, object> objects = new Dictionary<string, object> ();

		internal NibLoader (string path, NSObject filesOwner)
		{
			Document = XDocument.Load (path);
			objects ["-2"] = filesOwner;
		}
		internal XDocument Document { get; private set; }

		internal XElement Element (string id)
		{
			return Document.Descendants ().First (e => (string)e.Attribute ("id") == id);
		}

		internal object Instantiate (XElement element)
		{
			object made = Build (element, null);
			foreach (XElement connection in element.DescendantsAndSelf ("connections").Elements ()) {
				object source = objects [(string)connection.Parent.Parent.Attribute ("id")];
				if (connection.Name == "outlet" && objects.TryGetValue ((string)connection.Attribute ("destination"), out object value))
					SetOutlet (source, (string)connection.Attribute ("property"), value);
				else if (connection.Name == "action" && source is NSButton button) {
					button.Target = objects [(string)connection.Attribute ("target")];
					button.Action = (string)connection.Attribute ("selector");
				}
			}
			(made as NSViewController)?.ViewDidLoad ();
			return made;
		}

		object Build (XElement element, object parent)
		{
			object made = Make (element);
			if (made != null) {
				objects [(string)element.Attribute ("id")] = made;
				if (parent is NSViewController controller && made is NSView view)
					controller.View = view;
				else if (parent is NSView superview && made is NSView subview)
					superview.AddSubview (subview);
				else if (parent is NSTextField field && made is NSTextFieldCell cell)
					field.Cell = cell;
			}
			foreach (XElement child in element.Elements ())
				Build (child, made ?? parent);
			return made;
		}

		static object Make (XElement element)
		{
			string id = (string)element.Attribute ("id");
			if (id == null || id.StartsWith ("-"))		// placeholders: File's Owner, First Responder, Application
				return null;
			if (element.Name == "application")
				return NSApplication.SharedApplication;
			string customClass = (string)element.Attribute ("customClass");
			Type type = customClass == null ? null : AppDomain.CurrentDomain.GetAssemblies ()
				.Where (assembly => assembly.GetReferencedAssemblies ().Any (reference => reference.Name == "Xamarin.Mac"))
				.SelectMany (assembly => assembly.GetTypes ())
				.FirstOrDefault (t => t.GetCustomAttribute<RegisterAttribute> ()?.Name == customClass);
			type ??= element.Name.LocalName switch {
				"window" => typeof (NSWindow),
				"viewController" => typeof (NSViewController),
				"view" or "customView" => typeof (NSView),
				"textField" => typeof (NSTextField),
				"textFieldCell" => typeof (NSTextFieldCell),
				"button" => typeof (NSButton),
				_ => null
			};
			if (type == null)
				return null;
			ConstructorInfo fromHandle = type.GetConstructor (Members, new [] { typeof (IntPtr) });
			object made = fromHandle != null ? fromHandle.Invoke (new object [] { IntPtr.Zero }) : Activator.CreateInstance (type, true);
			switch (made) {
			case NSWindow window:
				window.Title = (string)element.Attribute ("title");
				break;
			case NSButton button:
				button.Title = (string)element.Element ("buttonCell")?.Attribute ("title");
				break;
			case NSTextFieldCell cell:
				cell.StringValue = (string)element.Attribute ("title") ?? "";
				cell.PlaceholderString = (string)element.Attribute ("placeholderString");
				cell.Editable = (string)element.Attribute ("editable") == "YES";
				break;
			}
			if (made is NSView view)
				view.Hidden = (string)element.Attribute ("hidden") == "YES";
			return made;
		}

		// The outlet's property, declared private or public by the class or a base class ("view" is NSViewController.View).
		static void SetOutlet (object target, string name, object value)
		{
			for (Type type = target.GetType (); type != null; type = type.BaseType) {
				PropertyInfo property = type.GetProperty (name, Members | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
				if (property != null && property.CanWrite) {
					property.SetValue (target, value);
					return;
				}
			}
		}
	}

	static class Screen
	{
		// Shows a window or sheet and takes its input until it closes; end of input quits.
		internal static void Show (string title, NSView root, Func<bool> isOpen)
		{
			Print (title, root);
			while (isOpen ()) {
				string line = ReadLine ();
				int equals = line.IndexOf ('=');
				var views = Visible (root).ToList ();
				NSTextField field = views.OfType<NSTextField> ().FirstOrDefault (f => f.Cell.Editable && equals > 0 && f.Cell.PlaceholderString == line.Substring (0, equals));
				NSButton button = views.OfType<NSButton> ().FirstOrDefault (b => b.Title == line.Trim ());
				if (field != null)
					field.StringValue = line.Substring (equals + 1);
				else if (button != null) {
					button.Click ();
					if (isOpen ())
						Print (title, root);
				} else
					Console.WriteLine ("(no field or button here: {0})", line);
			}
		}

		// The next line of input; end of input quits.
		internal static string ReadLine ()
		{
			string line = Console.ReadLine ();
			if (line == null)
				NSApplication.SharedApplication.Terminate (NSApplication.SharedApplication);
			return line;
		}

		static IEnumerable<NSView> Visible (NSView view)
		{
			return view.Hidden ? Enumerable.Empty<NSView> () : view.Subviews.SelectMany (Visible).Prepend (view);
		}

		static void Print (string title, NSView root)
		{
			Console.WriteLine ("=== {0} ===", title);
			foreach (NSView view in Visible (root)) {
				if (view is NSButton button)
					Console.WriteLine ("[{0}]", button.Title);
				else if (view is NSTextField field && field.Cell.Editable)
					Console.WriteLine ("{0}={1}", field.Cell.PlaceholderString, field.StringValue);
				else if (view is NSTextField label && label.StringValue.Length > 0)
					Console.WriteLine (label.StringValue);
			}
		}
	}

	public class NSViewController : NSObject
	{
		readonly string nibName;
		readonly NSBundle nibBundle;
		NSView view;
		bool presented;

		public NSViewController (IntPtr handle)
		{
		}
		public NSViewController (NSCoder coder)
		{
		}
		public NSViewController (string nibNameOrNull, NSBundle nibBundleOrNull)
		{
			nibName = nibNameOrNull;
			nibBundle = nibBundleOrNull;
		}

		public virtual NSObject RepresentedObject { get; set; }

		// A controller made with a nib name loads that .xib, as its File's Owner, the first time its view is read.
		public NSView View {
			get {
				if (view == null && nibName != null) {
					var nib = new NibLoader ((nibBundle ?? NSBundle.MainBundle).PathForResource (nibName, "xib"), this);
					nib.Instantiate (nib.Document.Root.Element ("objects"));
					ViewDidLoad ();
				}
				return view;
			}
			set { view = value; }
		}

		public virtual void ViewDidLoad ()
		{
		}
		public virtual void ViewWillAppear ()
		{
		}
		public virtual void ViewDidAppear ()
		{
		}

		public void PresentViewControllerAsSheet (NSViewController viewController)
		{
			viewController.presented = true;
			viewController.ViewWillAppear ();
			// Blocks here, reading input until the sheet is dismissed, unlike AppKit, where
			// presenting a sheet returns at once and the sheet runs beside its window.
			Screen.Show (viewController.GetType ().Name, viewController.View, () => viewController.presented);
		}
		public void DismissViewController (NSViewController viewController)
		{
			viewController.presented = false;
		}
	}

	public class NSView : NSObject
	{
		readonly List<NSView> subviews = new List<NSView> ();

		public NSView ()
		{
		}
		public NSView (IntPtr handle)
		{
		}
		public NSView (NSCoder coder)
		{
		}
		public NSView (CGRect frameRect)
		{
			Bounds = frameRect;
		}
		public CGRect Bounds { get; set; }
		public bool Hidden { get; set; }
		public NSWindow Window { get; set; }
		public NSView [] Subviews {
			get { return subviews.ToArray (); }
		}
		public void AddSubview (NSView aView)
		{
			subviews.Add (aView);
		}
		public CALayer Layer { get; set; }
		public bool WantsLayer {
			get { return Layer != null; }
			set { Layer = value ? Layer ?? new CALayer () : null; }
		}
	}

	public class NSWindow : NSObject
	{
		public string Title { get; set; }
		public NSColor BackgroundColor { get; set; }
		public NSMenu Menu { get; set; } = new NSMenu ();
		public bool IsVisible { get; private set; } = true;
		/// <summary>
		/// Does nothing here, unlike AppKit, which moves the window to the middle of the screen.
		/// </summary>
		public void Center ()
		{
		}
		public void Close ()
		{
			IsVisible = false;
		}
		public NSButton StandardWindowButton (NSWindowButton b)
		{
			// Gives a new button that belongs to no window on each call, unlike AppKit, which
			// returns the window's own title-bar button.
			return new NSButton ();
		}
	}

	public class NSMenu : NSObject
	{
		/// <summary>
		/// Does nothing here, unlike AppKit, which removes every item from the menu.
		/// </summary>
		public void RemoveAllItems ()
		{
		}
	}

	public class NSColor : NSObject
	{
		public static NSColor White { get; } = new NSColor ();
	}

	public class NSButton : NSView
	{
		public string Title { get; set; }
		internal object Target { get; set; }
		internal string Action { get; set; }

		// Runs the target's method whose [Action] has the button's selector.
		internal void Click ()
		{
			MethodInfo action = Target?.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault (method => method.GetCustomAttribute<ActionAttribute> ()?.Selector == Action);
			action?.Invoke (Target, new object [] { this });
		}
	}

	public class NSTextField : NSView
	{
		public NSTextFieldCell Cell { get; set; } = new NSTextFieldCell ();
		public string StringValue {
			get { return Cell.StringValue; }
			set { Cell.StringValue = value; }
		}
	}

	public class NSTextFieldCell : NSObject
	{
		public string StringValue { get; set; } = "";
		public string PlaceholderString { get; set; }
		public bool Editable { get; set; }
	}

	public class NSImage : NSObject
	{
		/// <summary>
		/// The file is not read here, unlike AppKit, which loads the image from it.
		/// </summary>
		public NSImage (string fileName)
		{
		}
		public static NSImage ImageNamed (string name)
		{
			string path = NSBundle.MainBundle.PathForResource (name, null);
			return path == null ? null : new NSImage (path);
		}
	}

	public class NSImageView : NSView
	{
		public NSImageView (CGRect frameRect) : base (frameRect)
		{
		}
		public NSImage Image { get; set; }
	}

	public class NSAlert : NSObject
	{
		readonly List<string> buttons = new List<string> ();

		public string MessageText { get; set; }
		public string InformativeText { get; set; }
		public NSAlertStyle AlertStyle { get; set; }
		public NSView AccessoryView { get; set; }
		public void AddButton (string title)
		{
			buttons.Add (title);
		}

		public nint RunModal ()
		{
			Console.WriteLine ("*** {0}: {1}", AlertStyle, MessageText);
			Console.WriteLine (InformativeText?.TrimEnd ());
			if (buttons.Count < 2)
				return (nint)(long)NSAlertButtonReturn.First;
			Console.WriteLine (string.Join (" ", buttons.Select (title => "[" + title + "]")));
			while (true) {
				int index = buttons.IndexOf (Screen.ReadLine ().Trim ());
				if (index >= 0)
					return (nint)((long)NSAlertButtonReturn.First + index);
			}
		}
		/// <summary>
		/// Ignores the window and runs as RunModal, unlike AppKit, which attaches the alert to that
		/// window as a sheet.
		/// </summary>
		public nint RunSheetModal (NSWindow sheetWindow)
		{
			return RunModal ();
		}
	}
}
