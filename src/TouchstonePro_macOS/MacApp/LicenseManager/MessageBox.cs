/*
 * Shows an NSAlert as a sheet on a view's window with a button set chosen by MessageBoxButton,
 * then turns the position of the clicked button back into a MessageBoxResult.
 */
using AppKit;

namespace LicenseManager
{
	public static class MessageBox
	{
		public static MessageBoxResult Show(NSView view, string messageBoxText, 
		                                    string caption, MessageBoxButton buttonType, NSAlertStyle style, 
		                                    NSView viewAccessory = null)
		{
			// Stays Cancel when no case below assigns a value, for example a YesNo alert that
			// returns a code other than First or Second.
			MessageBoxResult result = MessageBoxResult.Cancel;
			
			var alert = new NSAlert
			{
				AlertStyle = style,
				InformativeText = messageBoxText,
				MessageText = caption
			};

			if (viewAccessory != null)
			{
				alert.AccessoryView = viewAccessory;
			}

			switch (buttonType)
			{
				case MessageBoxButton.OK:
					alert.AddButton("OK");
					break;
				case MessageBoxButton.OKCancel:
					alert.AddButton("OK");
					alert.AddButton("Cancel");
					break;
				case MessageBoxButton.YesNo:
					alert.AddButton("Yes");
					alert.AddButton("No");
					break;
				case MessageBoxButton.YesNoCancel:
					alert.AddButton("Yes");
					alert.AddButton("No");
					alert.AddButton("Cancel");
					break;
			}
			
			// Blocks until a button is clicked. view must be non-null because its Window is the
			// sheet's parent. Buttons return First, Second and Third in the order they were added.
			var returnValue = (long)alert.RunSheetModal(view.Window);
			switch (buttonType)
			{
				case MessageBoxButton.OK:
					result = MessageBoxResult.OK;
					break;
				case MessageBoxButton.OKCancel:
					switch (returnValue)
					{
						// Any code other than Second counts as OK, so only the second button gives
						// Cancel.
						case (long)NSAlertButtonReturn.First:
						default:
							result = MessageBoxResult.OK;
							break;
						case (long)NSAlertButtonReturn.Second:
							result = MessageBoxResult.Cancel;
							break;
					} 
					break;
				case MessageBoxButton.YesNo:
					switch (returnValue)
					{
						case (long)NSAlertButtonReturn.First:
							result = MessageBoxResult.Yes;
							break;
						case (long)NSAlertButtonReturn.Second:
							result = MessageBoxResult.No;
							break;

					}
					break;
				case MessageBoxButton.YesNoCancel:
					switch (returnValue)
					{
						// Third maps to Cancel because Cancel is the last of the three buttons
						// added for YesNoCancel.
						case (long)NSAlertButtonReturn.First:
							result = MessageBoxResult.Yes;
							break;
						case (long)NSAlertButtonReturn.Second:
							result = MessageBoxResult.No;
							break;
						case (long)NSAlertButtonReturn.Third:
							result = MessageBoxResult.Cancel;
							break;
					}
					break;
			}

			return result;
		}
	}
}
