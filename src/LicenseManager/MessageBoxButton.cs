/*
 * The sets of buttons a message box can offer.
 */
namespace LicenseManager
{
	public enum MessageBoxButton
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	};
}
