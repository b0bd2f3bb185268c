// A plain stand-in for the maker's XmlTextKit renderer, which cannot be had: an XML document's text,
// one line a text node, shown in a read-only text box and printed a fixed number of lines a page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlEditorApi;
using TELTATRO.XmlKit;
using TELTATRO.XmlPageKit;
using TELTATRO.XmlTextApi;

namespace TELTATRO.XmlTextKit
{
	public class BoxLayout
	{
		public const int LinesPerPage = 50;

		private string[] mLines;

		public BoxLayout(string[] lines)
		{
			mLines = lines;
		}

		public BoxLayout(XmlDocument doc)
		{
			List<string> lines = new List<string>();
			foreach (XmlNode node in doc.SelectNodes("//text()"))
			{
				lines.Add(node.Value.Trim());
			}
			mLines = lines.ToArray();
		}

		public string[] Lines { get { return mLines; } }

		public int PageCount { get { return (mLines.Length + LinesPerPage - 1) / LinesPerPage; } }

		public void PrintPage(int page, PrintPageEventArgs e)
		{
			using (Font font = new Font(FontFamily.GenericMonospace, 10))
			{
				float y = e.MarginBounds.Top;
				for (int i = page * LinesPerPage; i < mLines.Length && i < (page + 1) * LinesPerPage; i++)
				{
					e.Graphics.DrawString(mLines[i], font, Brushes.Black, e.MarginBounds.Left, y);
					y += font.GetHeight(e.Graphics);
				}
			}
		}
	}

	/// View and layout settings, as last loaded from a registry
	public class BoxSettings
	{
		public object Registry { get; private set; }

		public bool ResolveVariablesToTheirNames { get; set; }

		public void Load(object registry)
		{
			Registry = registry;
		}
	}

	public class BoxView : TextBox, IFindAndReplaceable
	{
		public BoxView()
		{
			Multiline = true;
			ReadOnly = true;
			ScrollBars = ScrollBars.Vertical;
		}

		public void SelectText(FindSelection sel)
		{
			Select(sel.Start, sel.Length);
		}
	}

	public class BoxViewHostControl : UserControl, IPaneView
	{
		private BoxView mBoxView = new BoxView();
		private BoxSettings mViewSettings = new BoxSettings();
		private BoxSettings mLayoutSettings = new BoxSettings();
		private BoxLayout mBoxLayout = new BoxLayout(new string[0]);
		private IUrl mUrl;
		private DateTime mLoadTime;

		public BoxViewHostControl()
		{
			mBoxView.Dock = DockStyle.Fill;
			Controls.Add(mBoxView);
		}

		public object ExecContext { get; set; }

		public BoxSettings ViewSettings { get { return mViewSettings; } }

		public BoxSettings LayoutSettings { get { return mLayoutSettings; } }

		public BoxView BoxView { get { return mBoxView; } }

		public BoxLayout BoxLayout { get { return mBoxLayout; } }

		public void InitAsPreviewPrint()
		{
		}

		public void LoadDocument(IUrl url)
		{
			XmlDocument doc = new XmlDocument();
			XmlDocumentWrapper.Load(doc, url);
			mUrl = url;
			mLoadTime = url.TryGetLastWriteTime();
			mBoxLayout = new BoxLayout(doc);
			mBoxView.Lines = mBoxLayout.Lines;
		}

		/// Reloads the document when its file changed; returns how many it reloaded
		public int AutoUpdateLinkedResources()
		{
			if (mUrl == null || !mUrl.DoesFileExist() || mUrl.TryGetLastWriteTime() == mLoadTime) return 0;
			LoadDocument(mUrl);
			return 1;
		}

		public void SelectPrimary()
		{
			mBoxView.Select();
		}
	}

	public class XmlDocumentPrinter : DocumentPrinter
	{
		private IPageFlowRendererLoader mLoader;

		private XmlDocumentPrinter(IUrl url, IPageFlowRendererLoader loader) : base(url)
		{
			mLoader = loader;
		}

		public static XmlDocumentPrinter CreateDocumentPrinter(IUrl url, IPageFlowRendererLoader loader)
		{
			if (!XmlDocumentWrapper.IsXmlFile(url)) return null;
			return new XmlDocumentPrinter(url, loader);
		}

		/// The url's pages as the loader lays out its flow
		protected override BoxLayout Layout()
		{
			XmlPageFlow flow = new XmlPageFlow(Url);
			mLoader.LoadFlow(flow);
			return flow.FlowRenderer.BoxLayout;
		}
	}
}
