using System;

using TELTATRO.CoreKit;
using TELTATRO.XmlBookViewerKit;

namespace App.XmlBookViewer
{
	static class Program
	{
		/// Starts the book viewer, on the book named on the command line if any
		[STAThread]
		static void Main(string[] args)
		{
			XmlBookViewerMdiEditor editor = new XmlBookViewerMdiEditor();
			TELTATRO.AppKit.Application.Shared.PrimaryEditor = editor;
			editor.Size = new System.Drawing.Size(1000, 700);
			editor.Init();
			if (args.Length > 0)
			{
				editor.Shown += delegate { editor.Open(new Url(args[0])); };
			}
			System.Windows.Forms.Application.Run(editor);
		}
	}
}
