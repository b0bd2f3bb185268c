/*
 * Declares two viewer commands whose text comes from StringResources.Get, given an id and an
 * English default.
 */
using TELTATRO.AppKit;

namespace TELTATRO.XmlBookViewerKit
{
	/// Commands that only the book viewer handles
	public class ViewOpenChaptersPaneCommand : Command
	{
		public ViewOpenChaptersPaneCommand() : base(StringResources.Get(3, "Chapters"))
		{
		}
	}

	public class FilePrintAllCommand : Command
	{
		public FilePrintAllCommand() : base(StringResources.Get(11, "Print All"))
		{
		}
	}
}
