// A plain stand-in for the maker's XmlTextApi, which cannot be had.
namespace TELTATRO.XmlTextApi
{
	/// A span of the shown text
	public class FindSelection
	{
		public FindSelection(int start, int length)
		{
			Start = start;
			Length = length;
		}

		public int Start { get; private set; }

		public int Length { get; private set; }
	}
}
