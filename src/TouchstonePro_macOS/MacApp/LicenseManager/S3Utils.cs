/*
 * Static helpers for license handling. SetAmazonFolderURL picks the key-folder URL for an
 * application name. The key-file calls append a filename to that URL to probe it with HEAD or
 * remove it with DELETE, and they record failures in LastLicenseResult. The two
 * InternalSendMessage_* methods fill the shared EmailTitle, EmailSubject and HtmlMessage
 * properties with an HTML report and then call SendHtmlMessage, which reads those same properties
 * and the SMTP settings. All state is static, so SetAmazonFolderURL has to run before the key-file
 * calls, and two reports prepared at once would overwrite each other's fields.
 */
using System;
using System.Net;
using System.Reflection;
using System.Net.Mail;
using System.Security;
using System.Text;

namespace LicenseManager
{
	public class S3Utils
	{
		//------------------------------------------------------

		public static string AmazonFolderURL
		{
			get { return s_strAmazonFolderURL; }
			set { s_strAmazonFolderURL = value; }
		}

		public static LicenseResult LastLicenseResult
		{
			// IsAmazonS3Available and DeleteLicenseKey write this value; DoesLicenseKeyFileExist
			// leaves it untouched.
			get { return s_eLastLicenseResult; }
			set { s_eLastLicenseResult = value; }
		}

		//------------------------------------------------------
		public static string SetAmazonFolderURL(string strWhichApp)
		{
			// The match is exact and case-sensitive. Any other name, null included, falls to
			// default and clears the URL.
			switch (strWhichApp)
			{
				case "Touchstone-Pro":
					AmazonFolderURL = "http://software-registration.example/touchstonemac-keys-v2";
					break;

				case "Touchstone-Mobile":
					AmazonFolderURL = "http://software-registration.example/touchstonemobile-keys-v2";
					break;

				case "ClearWaves":
					AmazonFolderURL = "http://software-registration.example/clearwavesmac-keys-v2";
					break;

				case "IntermodAssist":
					AmazonFolderURL = "http://software-registration.example/intermodassist-keys-v2";
					break;

				case "WifiSurveyor":
					AmazonFolderURL = "http://software-registration.example/wifisurveyor-keys-v2";
					break;

				case "BlueSleuth":
					AmazonFolderURL = "http://software-registration.example/bluesleuth-keys-v2";
					break;

				default:
					AmazonFolderURL = "";
					break;
			}
			
			// Returns the value just stored, so an empty string means the name was not recognised.
			return AmazonFolderURL;
		}
		//------------------------------------------------------
		// Can we reach the Amazon account?  If so, the account is up.
		public static bool IsAmazonS3Available()
		{
			bool bGotIt = false;
            s_eLastLicenseResult = LicenseResult.ERROR_UNKNOWN;

            // WebClient throws WebException for error statuses and network failures, so every
            // failure goes to the catch.
            try
			{
				// Create a new WebClient instance.
				System.Net.WebClient myWebClient = new WebClient();

				//******************
				// This file's existance is our check for server availability.
				System.Uri uriCheck = new System.Uri("http://software-registration.example/amazon-s3-check-file");

				// Set the encoding type so we can use string.contains() to check the result.
				myWebClient.Encoding = System.Text.Encoding.UTF8;

				// We'll throw an exception if this fails. No need to check any other way.
				string sModMessage = myWebClient.DownloadString(uriCheck);

				// Reached only when DownloadString returns. Any successful response counts as
				// available, and the downloaded text is not inspected.
				bGotIt = true;
			}
			catch (Exception e)
			{
				// Analyze the error to see if something abnormal occurred.
				string strErrorMsg = e.Message.ToString();
				if (e.InnerException != null)
				{
					strErrorMsg = e.InnerException.Message.ToString();
				}

				if (strErrorMsg.Contains("404"))
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_404_LICENSE_KEY_NOT_FOUND;
				}
				else if (strErrorMsg.Contains("403"))
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_403_ACCESS_FORBIDDEN;
				}
				else if (strErrorMsg.Contains("405"))
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_405_METHOD_NOT_ALLOWED;
				}
				else
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_UNKNOWN;
				}

                s_eLastLicenseResult = LicenseResult.SUCCESS;

                // This file URL doesn't exist, so give the go ahead to 
                // allow writing the validation file to the server.
                bGotIt = false;
			}

			// A false return covers every failure, from an unreachable host to a missing check
			// file.
			return bGotIt;
		}
		//------------------------------------------------------
		public static bool DeleteLicenseKey(string strLicenseKeyFilename)
		{
			// If it fails, we're probably offline
			bool bGotIt = false;
            // Starts as ERROR_UNKNOWN, so a response that does not throw but is neither 200 nor
            // 204 is reported as unknown, with a false return.
            s_eLastLicenseResult = LicenseResult.ERROR_UNKNOWN;

            // Contstruct the full file URL
            try
			{
				// Joins AmazonFolderURL and the filename with one slash; for example folder
				// <folder> and file ABC.txt give <folder>/ABC.txt.
				HttpWebRequest url = (HttpWebRequest)WebRequest.Create(new System.Uri(s_strAmazonFolderURL + @"/" + strLicenseKeyFilename));
				url.Method = "DELETE";
				url.ContentType = "application/x-www-form-urlencoded";

				HttpWebResponse response = (HttpWebResponse)url.GetResponse();
				// 200 OK and 204 No Content both count as a successful delete. HttpWebRequest
				// throws for 4xx and 5xx replies, so those reach the catch.
				if ((response.StatusCode == HttpStatusCode.OK) || (response.StatusCode == HttpStatusCode.NoContent))
				{
                    s_eLastLicenseResult = LicenseResult.SUCCESS;

                    bGotIt = true;
				}
			}
			catch(Exception ex)
			{
				// Analyze the error to see if something abnormal occurred.
				string strErrorMsg = ex.Message.ToString();
				// When an inner exception exists, its message replaces the outer one for
				// classification.
				if (ex.InnerException != null)
				{
					strErrorMsg = ex.InnerException.Message.ToString();
				}

				// Classification is by substring. For example "The remote server returned an
				// error: (403) Forbidden." contains "403" and maps to ERROR_403_ACCESS_FORBIDDEN.
				// The tests run in the order 404, 403, 405, so the first match wins.
				if (strErrorMsg.Contains("404"))
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_404_LICENSE_KEY_NOT_FOUND;
				}
				else if (strErrorMsg.Contains("403"))
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_403_ACCESS_FORBIDDEN;
				}
				else if (strErrorMsg.Contains("405"))
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_405_METHOD_NOT_ALLOWED;
				}
				else
				{
                    s_eLastLicenseResult = LicenseResult.ERROR_UNKNOWN;
				}

                bGotIt = false;
			}

			return bGotIt;
		}
		//------------------------------------------------------
		// Does the license key file exist on the server?
		public static bool DoesLicenseKeyFileExist(string strLicenseKeyFilename)
		{
			// Returns true only for a 200 reply to a HEAD request, which fetches headers without
			// the file body.
			bool bGotIt = false;
            try
			{
				HttpWebRequest request = WebRequest.Create(new System.Uri(s_strAmazonFolderURL + @"/" + strLicenseKeyFilename)) as HttpWebRequest;
				request.Method = "HEAD";
				HttpWebResponse response = request.GetResponse() as HttpWebResponse;
				bGotIt = (response.StatusCode == HttpStatusCode.OK);
				// Closing the response frees its connection, also when the status is not 200.
				response.Close();
			}
			catch
			{
                // Any failure reads as "does not exist": a 404 for a missing key, a network error,
                // or a bad URL.
                bGotIt = false;
			}

			return bGotIt;
		}
		//------------------------------------------------------
		// Send an email message to assist with analytics
		//------------------------------------------------------
		public static string SmtpMailServer { get; set; } = "mail.vendor.example";
		public static string SmtpSender { get; set; } = "support@vendor.example";
		public static string SmtpPort { get; set; } = "587";
		public static string SmtpUsesSSL { get; set; } = "false";
		/// <summary>
		/// SendHtmlMessage pairs this with FromAddress as the SMTP login.
		/// </summary>
		public static string EmailPassword { get; set; } = "<EMAIL_PASSWORD>";

		public static string FromName
		{
			get { return m_strFromName; }
			set { m_strFromName = value; }
		}
		
		/// <summary>
		/// FromName and FromAddress form the From and Reply-To addresses, and FromAddress is also
		/// the SMTP user name.
		/// </summary>
		public static string FromAddress
		{
			get { return m_strFromAddress; }
			set { m_strFromAddress = value; }
		}

		/// <summary>
		/// HtmlMessage, EmailSubject and EmailTitle are rebuilt by each InternalSendMessage_* call
		/// and read by SendHtmlMessage, so they hold the last message prepared.
		/// </summary>
		public static string HtmlMessage
		{
			get { return m_strHtmlMessage; }			
			set { m_strHtmlMessage = value; }
		}
		
		public static string EmailSubject
		{ 
			get { return m_strEmailSubject; }
		   	set { m_strEmailSubject = value; }
		}
		
		public static string EmailTitle
		{ 
			get { return m_strEmailTitle; }
		   	set { m_strEmailTitle = value; }
		}
		
		public static string DownloadLink
		{
			get { return m_strDownloadLink; }
			set { m_strDownloadLink = value; }
		}

		/// <summary>
		/// DebugMessage1 and DebugMessage2 appear only in the validation report, copied as they
		/// are. They must be set before InternalSendMessage_ValidateLicenseKey runs.
		/// </summary>
		public static string DebugMessage1
		{
			get { return m_strDebugMessage1; }
			set { m_strDebugMessage1 = value; }
		}

		public static string DebugMessage2
		{
			get { return m_strDebugMessage2; }
			set { m_strDebugMessage2 = value; }
		}

		/// <summary>
		/// The return value reflects only exceptions raised while composing the report;
		/// SendHtmlMessage catches its own failures.
		/// </summary>
		public static bool InternalSendMessage_ValidateLicenseKey(string strWhichApp, string strActivationEmail, string strLicenseKey, string strMachineUUID, LicenseResult eErrorCode)
		{
			bool				bGotIt = true;

			try
			{
				// Combines the caller's app name with the entry assembly's name; for example "App"
				// and assembly "Asm" give "App: Asm".
				string			strAppString = strWhichApp + ": " + Assembly.GetEntryAssembly().GetName().Name;
				// The short version string from the bundle's Info.plist becomes the Application
				// Version line.
				string			strApplicationVersion = Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();

				string			strLicenseKeyString = "";

				// Every failure code gets the same FAILED title and subject and differs only in
				// the Error Message line; only SUCCESS changes the title and subject. For example
				// ERROR_403_ACCESS_FORBIDDEN gives the subject "From App: Asm: Activation FAILED"
				// and the error line "Error 403: Access Forbidden".
				switch (eErrorCode)
				{ 
					case LicenseResult.ERROR_404_LICENSE_KEY_NOT_FOUND:
						strLicenseKeyString = "Error 404: Invalid License Key";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.ERROR_MAX_ACTIVATIONS_EXCEEDED:
						strLicenseKeyString = "Error: Maximum Activations Exceeded";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.ERROR_INALID_BETA_KEY:
						strLicenseKeyString = "Error: Invalid BETA Key";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.ERROR_AMAZON_S3_NOT_AVAILABLE:
						strLicenseKeyString = "Error: License Server Not Available";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.ERROR_NO_INTERNET:
						strLicenseKeyString = "Error: No Internet Connection";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.ERROR_403_ACCESS_FORBIDDEN:
						strLicenseKeyString = "Error 403: Access Forbidden";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.ERROR_405_METHOD_NOT_ALLOWED:
						strLicenseKeyString = "Error 405: Method Not Allowed";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
					
					case LicenseResult.SUCCESS:				
						strLicenseKeyString = "Success";
						EmailTitle = "License Key -- Validation SUCCEEDED";
						EmailSubject = "From " + strAppString + ": Activation SUCCEEDED";
						break;
					
					case LicenseResult.ERROR_UNKNOWN:
						strLicenseKeyString = "Error: Unknown";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;

					// Any other LicenseResult value is reported the same way as ERROR_UNKNOWN.
					default:
						strLicenseKeyString = "Error: Unknown";
						EmailTitle = "License Key -- Validation FAILED";
						EmailSubject = "From " + strAppString + ": Activation FAILED";
						break;
				}
				
				// Appended after the switch so every branch gets it, for example "License Key --
				// Validation SUCCEEDED (MacOS)".
				EmailTitle = EmailTitle + " (MacOS)";

				//******************
				//	Background colors: white (#fdfdfd), very light gray (#dcdcdc)
				//  Palette:
				//		Dark gray:	#737373
				//		Header blue:	#557da1

				HtmlMessage = "";

				// The report is a fixed layout with inline styles, built by appending to
				// HtmlMessage: a gray outer wrapper, a 600-pixel container, a blue header holding
				// EmailTitle, then a body cell with the details.
				HtmlMessage += "<body>";
				HtmlMessage += "<div style=\"background-color:#f5f5f5;";
				HtmlMessage += "	width:100%;";
				HtmlMessage += "	-webkit-text-size-adjust:none !important;";
				HtmlMessage += "	margin:0;";
				HtmlMessage += "padding: 30px 0 30px 0;";
				HtmlMessage += "\">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" height=\"100%\" width=\"100%\" style=\"border: 0px solid; \">";
				HtmlMessage += "<tr>";
				HtmlMessage += "<td align=\"center\" valign=\"top\" style=\"text-align: center; vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; \">";

				// The ids on the 600-pixel tables only label the container, header and body
				// sections.
				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"600\" id=\"me41935template_container\" style=\"";
				HtmlMessage += "-webkit-box-shadow:0 0 0 3px rgba(0,0,0,0.025) !important;";
				HtmlMessage += "	box-shadow:0 0 0 3px rgba(0,0,0,0.025) !important;";
				HtmlMessage += "	-webkit-border-radius:6px !important;";
				HtmlMessage += "	border-radius:6px !important;";
				HtmlMessage += "background-color: #fdfdfd;";
				HtmlMessage += "	border: 1px solid #dcdcdc;";
				HtmlMessage += "	-webkit-border-radius:6px !important;";
				HtmlMessage += "	border-radius:6px !important;\">";

				HtmlMessage += "<tr>";
				HtmlMessage += "<td align=\"center\" valign=\"top\" style=\"text-align: center; vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; \">";

				// The header colour is set both as CSS and as bgcolor, so clients that ignore one
				// still show the blue band.
				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"600\" id=\"me41935template_header\" style=\"border: 0px solid; background-color: #557da1;";
				HtmlMessage += "	color: #ffffff;";
				HtmlMessage += "	-webkit-border-top-left-radius:6px !important;";
				HtmlMessage += "	-webkit-border-top-right-radius:6px !important;";
				HtmlMessage += "	border-top-left-radius:6px !important;";
				HtmlMessage += "	border-top-right-radius:6px !important;";
				HtmlMessage += "	border-bottom: 0;";
				HtmlMessage += "	font-family:Arial;";
				HtmlMessage += "	font-weight:bold;";
				HtmlMessage += "	line-height:100%;";
				HtmlMessage += "	vertical-align:middle;\" bgcolor=\"#557da1\">";

				HtmlMessage += "<tr>";
				HtmlMessage += "<td style=\"margin: 0px; padding: 0px; border: 0px solid; \">";
				HtmlMessage += "<h1 style=\"color: #ffffff;";
				HtmlMessage += "	margin:0;";
				HtmlMessage += "	padding: 28px 24px;";
				HtmlMessage += "	text-shadow: 0 1px 0 #7797b4;";
				HtmlMessage += "	display:block;";
				HtmlMessage += "	font-family:Arial;";
				HtmlMessage += "	font-size:30px;";
				HtmlMessage += "	font-weight:bold;";
				HtmlMessage += "	text-align:left;";
				HtmlMessage += "	line-height: 150%;\">";
				// The header text comes from EmailTitle, so the switch and suffix above must run
				// before this point.
				HtmlMessage += EmailTitle;
				HtmlMessage += "</h1>";
				HtmlMessage += "</td>";
				HtmlMessage += "</tr>";

				HtmlMessage += "</table>";

				HtmlMessage += "</td>";	
				HtmlMessage += "</tr>";

				HtmlMessage += "<tr>";
				HtmlMessage += "<td align=\"center\" valign=\"top\" style=\"text-align: center; vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; \">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"600\" id=\"me41935template_body\" style=\"border: 0px solid; \">";
				HtmlMessage += "<tr>";
				HtmlMessage += "<td valign=\"top\" style=\"vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; ";
				HtmlMessage += "	background-color: #fdfdfd;";
				HtmlMessage += "	-webkit-border-radius:6px !important;";
				HtmlMessage += "	border-radius:6px !important;\">";

				// cellpadding 20 and the matching 20px padding set the margin around the message
				// text.
				HtmlMessage += "<table border=\"0\" cellpadding=\"20\" cellspacing=\"0\" width=\"100%\" style=\"border: 0px solid; \">";
				HtmlMessage += "<tr>";
				HtmlMessage += "<td valign=\"top\" style=\"vertical-align: top; margin: 0px; padding: 20px; border: 0px solid; \">";
				
				HtmlMessage += "<div style=\"color: #737373;";
				HtmlMessage += "	font-family:Arial;";
				HtmlMessage += "	font-size:14px;";
				HtmlMessage += "	line-height:150%;";
				HtmlMessage += "	text-align:left;\">";

				HtmlMessage += "<p>Software Vendor,</p>";

				HtmlMessage += "<p>";
				HtmlMessage += "A license key has just been validated by " + strWhichApp + " (MacOS).";
				HtmlMessage += "</p>";
				
				HtmlMessage += "<p>";
				HtmlMessage += "<b>Software License Information:</b>";
				HtmlMessage += "<br/>";
				// Each detail is a label/value line separated by <br/>; string.Format writes a
				// null value as an empty string.
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Activation Email:</b> {0}", strActivationEmail);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>License Key:</b> {0}", strLicenseKey);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Machine ID:</b> {0}", strMachineUUID);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Application Version:</b> {0}", strApplicationVersion);
				HtmlMessage += "<br/>";
				// Filled from strLicenseKeyString, so on success this line reads "Success".
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Error Message:</b> {0}", strLicenseKeyString);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Debug Message #1:</b> {0}", DebugMessage1);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Debug Message #2:</b> {0}", DebugMessage2);
				HtmlMessage += "<br/>";
				HtmlMessage += "</p>";

				// Finish off things
				HtmlMessage += "</div>";
				HtmlMessage += "</div>";
				HtmlMessage += "</body>";

				// Send the message to our email account
				SendHtmlMessage("owner@vendor.example");
			}
			catch (Exception)
			{
				// An exception while composing the report ends here with false, and a partly built
				// HtmlMessage may stay in the shared property.
				bGotIt = false;
			}


			return bGotIt;
		}
		//------------------------------------------------------
		// Send an email message to assist with analytics
		//------------------------------------------------------
		public static bool InternalSendMessage_DeactivateLicenseKey(string strWhichApp, string strActivationEmail, string strLicenseKey, string strMachineUUID)
		{
			// Builds the same layout as the validation report, but with a fixed DEACTIVATED title
			// and subject and no error or debug lines. Like that method, it returns false only
			// when composing throws.
			bool				bGotIt = true;

			try
			{
				string			strAppString = strWhichApp + ": " + Assembly.GetEntryAssembly().GetName().Name;
				string			strApplicationVersion = Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();

				// With no switch here, the (MacOS) suffix is written directly; "App" and "Asm"
				// give the subject "From App: Asm: License Key DEACTIVATED (MacOS)".
				EmailTitle = "License Key -- DEACTIVATED (MacOS)";
				EmailSubject = "From " + strAppString + ": License Key DEACTIVATED (MacOS)";

				//------------------
				HtmlMessage = "";
				// Same template as the validation report, so a change to one layout has to be
				// repeated in the other.
				HtmlMessage += "<body>";
				HtmlMessage += "<div style=\"background-color:#f5f5f5;";
				HtmlMessage += "	width:100%;";
				HtmlMessage += "	-webkit-text-size-adjust:none !important;";
				HtmlMessage += "	margin:0;";
				HtmlMessage += "padding: 30px 0 30px 0;";
				HtmlMessage += "\">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" height=\"100%\" width=\"100%\" style=\"border: 0px solid; \">";
				HtmlMessage += "<tr>";
				HtmlMessage += "<td align=\"center\" valign=\"top\" style=\"text-align: center; vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; \">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"600\" id=\"me41935template_container\" style=\"";
				HtmlMessage += "-webkit-box-shadow:0 0 0 3px rgba(0,0,0,0.025) !important;";
				HtmlMessage += "	box-shadow:0 0 0 3px rgba(0,0,0,0.025) !important;";
				HtmlMessage += "	-webkit-border-radius:6px !important;";
				HtmlMessage += "	border-radius:6px !important;";
				HtmlMessage += "background-color: #fdfdfd;";
				HtmlMessage += "	border: 1px solid #dcdcdc;";
				HtmlMessage += "	-webkit-border-radius:6px !important;";
				HtmlMessage += "	border-radius:6px !important;\">";

				HtmlMessage += "<tr>";
				HtmlMessage += "<td align=\"center\" valign=\"top\" style=\"text-align: center; vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; \">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"600\" id=\"me41935template_header\" style=\"border: 0px solid; background-color: #557da1;";
				HtmlMessage += "	color: #ffffff;";
				HtmlMessage += "	-webkit-border-top-left-radius:6px !important;";
				HtmlMessage += "	-webkit-border-top-right-radius:6px !important;";
				HtmlMessage += "	border-top-left-radius:6px !important;";
				HtmlMessage += "	border-top-right-radius:6px !important;";
				HtmlMessage += "	border-bottom: 0;";
				HtmlMessage += "	font-family:Arial;";
				HtmlMessage += "	font-weight:bold;";
				HtmlMessage += "	line-height:100%;";
				HtmlMessage += "	vertical-align:middle;\" bgcolor=\"#557da1\">";

				HtmlMessage += "<tr>";
				HtmlMessage += "<td style=\"margin: 0px; padding: 0px; border: 0px solid; \">";
				HtmlMessage += "<h1 style=\"color: #ffffff;";
				HtmlMessage += "	margin:0;";
				HtmlMessage += "	padding: 28px 24px;";
				HtmlMessage += "	text-shadow: 0 1px 0 #7797b4;";
				HtmlMessage += "	display:block;";
				HtmlMessage += "	font-family:Arial;";
				HtmlMessage += "	font-size:30px;";
				HtmlMessage += "	font-weight:bold;";
				HtmlMessage += "	text-align:left;";
				HtmlMessage += "	line-height: 150%;\">";
				HtmlMessage += EmailTitle;
				HtmlMessage += "</h1>";
				HtmlMessage += "</td>";
				HtmlMessage += "</tr>";

				HtmlMessage += "</table>";

				HtmlMessage += "</td>";
				HtmlMessage += "</tr>";

				HtmlMessage += "<tr>";
				HtmlMessage += "<td align=\"center\" valign=\"top\" style=\"text-align: center; vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; \">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"600\" id=\"me41935template_body\" style=\"border: 0px solid; \">";
				HtmlMessage += "<tr>";
				HtmlMessage += "<td valign=\"top\" style=\"vertical-align: top; margin: 0px; padding: 0px; border: 0px solid; ";
				HtmlMessage += "	background-color: #fdfdfd;";
				HtmlMessage += "	-webkit-border-radius:6px !important;";
				HtmlMessage += "	border-radius:6px !important;\">";

				HtmlMessage += "<table border=\"0\" cellpadding=\"20\" cellspacing=\"0\" width=\"100%\" style=\"border: 0px solid; \">";
				HtmlMessage += "<tr>";
				HtmlMessage += "<td valign=\"top\" style=\"vertical-align: top; margin: 0px; padding: 20px; border: 0px solid; \">";

				HtmlMessage += "<div style=\"color: #737373;";
				HtmlMessage += "	font-family:Arial;";
				HtmlMessage += "	font-size:14px;";
				HtmlMessage += "	line-height:150%;";
				HtmlMessage += "	text-align:left;\">";

				HtmlMessage += "<p>Software Vendor,</p>";
				
				HtmlMessage += "<p>";
				HtmlMessage += "A license key has just been DEACTIVATED " + strWhichApp + " (MacOS).";
				HtmlMessage += "</p>";

				// Lists only the email, key, machine ID and application version.
				HtmlMessage += "<p>";
				HtmlMessage += "<b>Software License Information:</b>";
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Activation Email:</b> {0}", strActivationEmail);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>License Key:</b> {0}", strLicenseKey);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Machine ID:</b> {0}", strMachineUUID);
				HtmlMessage += "<br/>";
				HtmlMessage += string.Format("&nbsp;&nbsp;&nbsp;&nbsp;<b>Application Version:</b> {0}", strApplicationVersion);
				HtmlMessage += "<br/>";
				HtmlMessage += "</p>";

				// Finish off things
				HtmlMessage += "</div>";
				HtmlMessage += "</div>";
				HtmlMessage += "</body>";

				// Send the message to our email account
				SendHtmlMessage("owner@vendor.example");
			}
			catch (Exception)
			{
				// Any exception while composing ends here with false; SendHtmlMessage failures
				// never reach this catch.
				bGotIt = false;
			}


			return bGotIt;
		}
		//------------------------------------------------------
		private static bool SendHtmlMessage(string strToAddress)
		{
			// Sends the shared HtmlMessage and EmailSubject to one recipient with the current SMTP
			// properties. It returns false on any exception instead of throwing.
			bool bGotIt = true;

			try
			{
				var smtpClient = new System.Net.Mail.SmtpClient(SmtpMailServer);

				//Set the server
				smtpClient.EnableSsl = false;
				// The test is case-sensitive and by substring: "true" turns SSL on, while "True"
				// or "false" leaves it off.
				if (SmtpUsesSSL.Contains("true"))
				{
					smtpClient.EnableSsl = true;
				}

				int nSmtpPort = 26;
				// The port comes from the SmtpPort text; for example "587" gives port 587.
				int.TryParse(SmtpPort, out nSmtpPort);
				smtpClient.Port = nSmtpPort;
				// Turning off default credentials makes the client log in with the explicit
				// FromAddress and EmailPassword pair.
				smtpClient.UseDefaultCredentials = false;

				var credentials = new NetworkCredential(FromAddress, EmailPassword);
				smtpClient.Credentials = credentials;

				// MailAddress throws for an empty or malformed FromAddress or recipient, and the
				// general catch below turns that into false.
				MailAddress fromAddress = new MailAddress(FromAddress, FromName);
				MailAddress toAddress = new MailAddress(strToAddress, "");
				MailMessage msg = new MailMessage(fromAddress, toAddress);

				// Set the reply address to the sender
				MailAddress msgReply = new MailAddress(FromAddress);
				// Replies go to FromAddress rather than to the recipient.
				msg.ReplyTo = msgReply;

				msg.Subject = EmailSubject;
				// UTF-8 for both subject and body keeps non-ASCII names and keys intact, and
				// IsBodyHtml makes clients render the markup.
				msg.SubjectEncoding = System.Text.Encoding.UTF8;
				msg.Body = HtmlMessage;
				msg.BodyEncoding = System.Text.Encoding.UTF8;
				msg.IsBodyHtml = true;
				// Send blocks until the server accepts the message or throws.
				smtpClient.Send(msg);
			}
			catch (System.Net.Mail.SmtpException ex)
			{
				// SMTP-level failures, such as a rejected login or recipient, arrive as
				// SmtpException.
				bGotIt = false;

				AppKit.NSAlert nsalertError = new AppKit.NSAlert();
				nsalertError.MessageText = "Send Mail Error";
				nsalertError.InformativeText = "Smtp Exception has occured: " + ex.Message;
			}
			catch (Exception ex)
			{
				// Any other failure, such as an address format error, is handled here.
				bGotIt = false;

				AppKit.NSAlert nsalertError = new AppKit.NSAlert();
				nsalertError.MessageText = "Send Mail Error";
				nsalertError.InformativeText = "Exception has occured: " + ex.Message;
			}

			return bGotIt;
		}
		//------------------------------------------------------

		private static string s_strAmazonFolderURL = "";
		/// <summary>
		/// Static backing fields shared by every caller in the process; m_strFromName and
		/// m_strFromAddress supply the default sender.
		/// </summary>
		private static LicenseResult s_eLastLicenseResult = LicenseResult.ERROR_UNKNOWN;
		private static string m_strFromName = "Software Vendor";
		private static string m_strFromAddress = "support@vendor.example";
		private static string m_strHtmlMessage = "";
		private static string m_strEmailSubject = "";
		private static string m_strEmailTitle = "";
		private static string m_strDownloadLink = "";
		/// <summary>
		/// "None" shows in the report when no debug text was set.
		/// </summary>
		private static string m_strDebugMessage1 = "None";
		private static string m_strDebugMessage2 = "None";
	}
}
