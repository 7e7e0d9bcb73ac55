// Stand-in for Xamarin.Mac's Foundation (the macOS host), written here from License Manager's calls; not Apple's or Microsoft's code.
// The main bundle is the program's output folder; user defaults are kept in a file under $HOME.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Foundation
{
	[AttributeUsage (AttributeTargets.Class)]
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}
		public string Name { get; private set; }
	}

	public class ExportAttribute : Attribute
	{
		public ExportAttribute (string selector)
		{
			Selector = selector;
		}
		public string Selector { get; private set; }
	}

	public class ActionAttribute : ExportAttribute
	{
		public ActionAttribute (string selector) : base (selector)
		{
		}
	}

	[AttributeUsage (AttributeTargets.Property)]
	public class OutletAttribute : Attribute
	{
	}

	public class NSObject : IDisposable
	{
		readonly Dictionary<string, NSObject> values = new Dictionary<string, NSObject> ();

		// Key-value coding
		public virtual void SetValueForKey (NSObject value, NSString key)
		{
			values [key.ToString ()] = value;
		}
		public virtual NSObject ValueForKey (NSString key)
		{
			// A key that was never set gives null here, unlike Foundation, whose NSObject raises
			// an undefined-key exception.
			values.TryGetValue (key.ToString (), out NSObject value);
			return value;
		}
		/// <summary>
		/// Does nothing here, unlike Xamarin.Mac, which releases the native object.
		/// </summary>
		public void Dispose ()
		{
		}
	}

	public class NSString : NSObject
	{
		readonly string value;
		public NSString (string str)
		{
			value = str;
		}
		public override string ToString ()
		{
			return value;
		}
	}

	public class NSNotification : NSObject
	{
	}

	public class NSCoder : NSObject
	{
	}

	public class NSDictionary : NSObject
	{
		readonly Dictionary<string, NSObject> items = new Dictionary<string, NSObject> ();

		// Reads a property list (Info.plist): its top dictionary's keys with their values as strings.
		internal static NSDictionary FromPlist (string path)
		{
			var dictionary = new NSDictionary ();
			var entries = XDocument.Load (path).Root.Element ("dict").Elements ().ToList ();
			// Every value becomes an NSString here, unlike Foundation, which keeps numbers,
			// booleans, arrays and nested dictionaries as their own types.
			for (int i = 0; i + 1 < entries.Count; i += 2)
				dictionary.items [entries [i].Value] = new NSString (entries [i + 1].Value);
			return dictionary;
		}
		public NSObject this [string key] {
			get {
				items.TryGetValue (key, out NSObject value);
				return value;
			}
		}
	}

	public class NSBundle : NSObject
	{
		NSDictionary infoDictionary;
		NSBundle (string path)
		{
			BundlePath = path;
		}
		public static NSBundle MainBundle { get; } = new NSBundle (AppContext.BaseDirectory.TrimEnd ('/'));
		public string BundlePath { get; private set; }
		public NSDictionary InfoDictionary {
			get { return infoDictionary ??= NSDictionary.FromPlist (Path.Combine (BundlePath, "Info.plist")); }
		}
		public NSObject ObjectForInfoDictionary (string key)
		{
			return InfoDictionary [key];
		}
		public string PathForResource (string name, string ofType)
		{
			string path = Path.Combine (BundlePath, string.IsNullOrEmpty (ofType) ? name : name + "." + ofType);
			return File.Exists (path) ? path : null;
		}
	}

	public class NSUserDefaults : NSObject
	{
		readonly string path;
		readonly Dictionary<string, string> values = new Dictionary<string, string> ();
		NSUserDefaults (string path)
		{
			this.path = path;
			if (File.Exists (path))
				foreach (string line in File.ReadAllLines (path))
					values [line.Substring (0, line.IndexOf ('='))] = line.Substring (line.IndexOf ('=') + 1);
		}
		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile),
			"Library", "Preferences", NSBundle.MainBundle.ObjectForInfoDictionary ("CFBundleIdentifier") + ".defaults"));
		public string StringForKey (string defaultName)
		{
			values.TryGetValue (defaultName, out string value);
			return value;
		}
		public void SetString (string value, string defaultName)
		{
			values [defaultName] = value;
		}
		public bool Synchronize ()
		{
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			File.WriteAllLines (path, values.Select (pair => pair.Key + "=" + pair.Value));
			return true;
		}
	}
}
