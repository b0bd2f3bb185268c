// A plain stand-in for the maker's XmlKit, which cannot be had: XML files read and written through System.Xml.
using System.Xml;

using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	public class XmlDocumentWrapper
	{
		public XmlDocumentWrapper(XmlDocument doc)
		{
			Document = doc;
		}

		public XmlDocument Document { get; private set; }

		public IUrl SourceUrl { get; set; }

		public static void Load(XmlDocument doc, IUrl url)
		{
			doc.XmlResolver = null;
			doc.Load(url.ToFileSystemPath());
		}

		public static void Save(XmlDocument doc, IUrl url)
		{
			doc.Save(url.ToFileSystemPath());
		}

		public static bool IsXmlFile(IUrl url)
		{
			if (!url.DoesFileExist()) return false;
			try
			{
				Load(new XmlDocument(), url);
				return true;
			}
			catch (XmlException)
			{
				return false;
			}
		}
	}

	public class XmlNodeWrapper
	{
		public static string GetAttributeString(XmlNode node, string name, string fallback)
		{
			XmlAttribute attr = node.Attributes[name];
			return attr == null ? fallback : attr.Value;
		}
	}
}
