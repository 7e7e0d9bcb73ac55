/*
 * The possible outcomes of a message box, including None.
 */
namespace LicenseManager
{
	public enum MessageBoxResult
	{
		None,
		OK,
		Cancel,
		Yes,
		No
	};
}
