// A plain stand-in for the maker's XmlEditorApi, which cannot be had.
namespace TELTATRO.XmlEditorApi
{
	public interface IFindAndReplaceable
	{
	}
}
