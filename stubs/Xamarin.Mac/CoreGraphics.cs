// Stand-in for Xamarin.Mac's CoreGraphics and CoreAnimation (the macOS host), written here from License Manager's calls; nothing is drawn.
namespace CoreGraphics
{
	public struct CGRect
	{
	}
}

namespace CoreAnimation
{
	public class CALayer
	{
		public double ZPosition { get; set; }
	}
}
