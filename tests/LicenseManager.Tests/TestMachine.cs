using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace LicenseManager.Tests
{
	// Runs License Manager as stubs/run starts it (stubs/bin on PATH), from the bundle built beside the tests.
	static class TestMachine
	{
		/// <summary>
		/// Walks up from the output folder to the first one holding stubs/bin.
		/// </summary>
		public static readonly string Stubs = FindStubs (AppContext.BaseDirectory);
		public static readonly string Bundle = AppContext.BaseDirectory;
		public static readonly string OpenLog = Path.Combine (Stubs, "open.log");
		public static readonly string MailLog = Path.Combine (Stubs, "mail.log");

		// In-process tests find this machine's serial and keep their files in a HOME of their own.
		[ModuleInitializer]
		internal static void Prepare ()
		{
			// stubs/bin comes first so its commands shadow the system's, for this process and the
			// ones it starts.
			Environment.SetEnvironmentVariable ("PATH", Path.Combine (Stubs, "bin") + ":" + Environment.GetEnvironmentVariable ("PATH"));
			// A module initializer runs before any test code, so in-process calls see this HOME.
			Environment.SetEnvironmentVariable ("HOME", NewHome ());
		}

		static string FindStubs (string folder)
		{
			// The trailing "/" of BaseDirectory is trimmed, or GetDirectoryName would return the
			// same folder and never move up.
			return Directory.Exists (Path.Combine (folder, "stubs", "bin")) ? Path.Combine (folder, "stubs") : FindStubs (Path.GetDirectoryName (folder.TrimEnd ('/')));
		}

		public static string NewHome ()
		{
			return Directory.CreateTempSubdirectory ("license-manager-").FullName;
		}

		public static string Run (string input, string home = null, params string [] args)
		{
			var info = new ProcessStartInfo ("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
			info.ArgumentList.Add (Path.Combine (Bundle, "LicenseManager.dll"));
			foreach (string arg in args)
				info.ArgumentList.Add (arg);
			// Without a home given, each run gets a fresh one.
			info.Environment ["HOME"] = home ?? NewHome ();
			using (Process process = Process.Start (info)) {
				process.StandardInput.Write (input);
				// Closing stdin gives the program end of input once its answers run out.
				process.StandardInput.Close ();
				// Reading to the end before WaitForExit keeps a full stdout pipe from blocking
				// both sides.
				string output = process.StandardOutput.ReadToEnd ();
				process.WaitForExit ();
				// "exit N" is appended so tests can check the exit code along with the output.
				return output + "exit " + process.ExitCode;
			}
		}

		// What is appended to a log while the action runs.
		public static string Appended (string log, Action action)
		{
			// A log that does not exist yet counts as empty.
			long from = File.Exists (log) ? new FileInfo (log).Length : 0;
			action ();
			if (! File.Exists (log))
				return "";
			using (var stream = File.OpenRead (log)) {
				stream.Seek (from, SeekOrigin.Begin);
				return new StreamReader (stream).ReadToEnd ();
			}
		}

		// The mails that reach the mail server while the action runs: smtpd prints each line as b'...'; the bodies are base64.
		public static string Mails (Action action)
		{
			var mails = new StringBuilder ();
			// Skip(1) drops the text before the first message.
			foreach (string message in Appended (MailLog, action).Split ("---------- MESSAGE FOLLOWS ----------").Skip (1)) {
				var lines = message.Split ('\n').Where (line => line.StartsWith ("b'")).Select (line => line.Substring (2, line.Length - 3)).ToList ();
				// The first blank line separates the headers from the base64 body.
				int blank = lines.IndexOf ("");
				mails.AppendLine (string.Join ("\n", lines.Take (blank)));
				mails.AppendLine (Encoding.UTF8.GetString (Convert.FromBase64String (string.Concat (lines.Skip (blank + 1)))));
			}
			return mails.ToString ();
		}

		// Runs the action with the bundle's ProjectCode file holding the text given, or with none for null.
		public static void WithProjectCode (string text, Action action)
		{
			string path = Path.Combine (Bundle, "ProjectCode.txt");
			// Kept and written back in the finally, even after a null text deleted the file.
			string kept = File.ReadAllText (path);
			try {
				if (text == null)
					File.Delete (path);
				else
					File.WriteAllText (path, text);
				action ();
			} finally {
				File.WriteAllText (path, kept);
			}
		}
	}
}
