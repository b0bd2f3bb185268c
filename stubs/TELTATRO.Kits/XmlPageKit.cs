// A plain stand-in for the maker's XmlPageKit renderer, which cannot be had: a flow is laid out
// into the one pager, BoxLayout.
using System.Xml;

using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlTextKit;

namespace TELTATRO.XmlPageKit
{
	public interface IPageFlow
	{
	}

	public interface IPageFlowRendererLoader
	{
		void LoadFlow(IPageFlow flow);
	}

	public class XmlPageFlow : IPageFlow
	{
		public XmlPageFlow(IUrl url)
		{
			Document = new XmlDocument();
			XmlDocumentWrapper.Load(Document, url);
		}

		public XmlDocument Document { get; private set; }

		public PageFlowRenderer FlowRenderer { get; set; }
	}

	public class PageFlowRenderer
	{
		private XmlPageFlow mFlow;

		public PageFlowRenderer(XmlPageFlow flow, object a, object b, object c, object d, object e, BoxDocument.Mode mode, object f)
		{
			mFlow = flow;
			LayoutSettings = new BoxSettings();
		}

		public BoxSettings LayoutSettings { get; private set; }

		public BoxLayout BoxLayout { get; private set; }

		public void Layout()
		{
			BoxLayout = new BoxLayout(mFlow.Document);
		}
	}
}
