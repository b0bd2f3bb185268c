// A plain stand-in for the maker's CssKit, which cannot be had.
namespace TELTATRO.CssKit
{
	public class BoxDocument
	{
		public enum Mode
		{
			Flow
		}
	}
}
