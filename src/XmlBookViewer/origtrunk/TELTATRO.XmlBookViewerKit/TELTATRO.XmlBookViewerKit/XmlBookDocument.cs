using System;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlBookViewerKit
{
	/// <summary>
	/// Project wrapping a book XML document and a cached list of chapter urls read from its Chapter
	/// elements.
	/// </summary>
	public class XmlBookDocument : IProject
	{
		private XmlDocument mDocument;

		private UrlList mChapters = new UrlList();

		private DateTime mLoadTime;

        private IUrl mSourceUrl;

		public XmlBookDocument()
		{
			mDocument = new XmlDocument();
			// Starts with an empty root element, so Root and Cache work before any Load.
			mDocument.InnerXml = "<TorbeTraBook/>";	// Stub
		}

        public IUrl BaseUrl
        {
            get
            {
                // Null until a source url is set; Cache then passes a null base to each chapter
                // Url.
                if(mSourceUrl == null) return null;
                return mSourceUrl.ToFolder();
            }
        }

		/// <summary>
		/// Chapters contained in the book
		/// </summary>
		/// <remarks>
		/// This just reads the list of chapters from the book and caches them
		/// so clients can get at this information quickly
		/// </remarks>
		/// 
		public UrlList Chapters { get { return mChapters; } }

		public XmlDocument Document { get { return mDocument; } }

		/// <summary>
		/// Logs the UTC date of last change (when the doc was last loaded or saved)
		/// </summary>
		public DateTime LoadTime { get { return mLoadTime; } set { mLoadTime = value; } }

		public XmlNode Root { get { return mDocument.DocumentElement; } }

		public IUrl SourceUrl { get { return mSourceUrl; } set { mSourceUrl = value; } }

		public void AutoReload()
		{
			if(!IsUpToDate())
			{
				Load(mSourceUrl);
			}
		}

		/// <summary>
		/// Occurs when the document is loaded/updated - caches information out of the
		/// document for later access by clients
		/// </summary>
		/// 
		protected void Cache()
		{
			// Cache chapters		
			mChapters.Clear();

			// Only direct children of the root named Chapter count, in document order. Nested ones
			// and those with a missing or empty Link are skipped.
			foreach(XmlNode node in this.Root.ChildNodes)
			{
				if (node.Name == "Chapter")
				{
					string link = XmlNodeWrapper.GetAttributeString(node, "Link", null);
					
					if(!string.IsNullOrEmpty(link))
					{
						// The Link is resolved against the folder of the book file.
						Url url = new Url(this.BaseUrl, link);
                        mChapters.Add(url);
					}
				}

			}
		}

		/// <summary>
		/// Sees if out loaded version of the book differs from the one on disk.
		/// This is used to see if the book should be reloaded, and chapter 
		/// editors updated.
		/// </summary>
		public bool IsUpToDate()
		{
			// With no source url or no file on disk, the book reports up to date, so AutoReload
			// never tries to load it.
			if(mSourceUrl == null) return true;

            if (!mSourceUrl.DoesFileExist())
            {
				return true;
            }

            // Compares the string forms of the times, so times that format the same count as
            // equal, e.g. 10:00:00.2 and 10:00:00.7 under the default format.
            return Url.GetLastWriteTime(this.mSourceUrl.ToFileSystemPath()).ToString().Equals(mLoadTime.ToString());
		}
        

        public void Load(IUrl url)
        {
            XmlDocument doc = new XmlDocument();
            XmlDocumentWrapper.Load(doc, url);

            XmlDocumentWrapper wrapper = new XmlDocumentWrapper(doc);
            wrapper.SourceUrl = url;

            Load(wrapper);
        }

        public void Load(XmlDocumentWrapper doc)
        {
            // The source url and load time change only when the wrapper has a source; otherwise
            // the previous ones are kept.
            if (doc.SourceUrl != null)
            {
                mSourceUrl = new Url(doc.SourceUrl);
                mLoadTime = mSourceUrl.TryGetLastWriteTime();
            }

            mDocument = doc.Document;

            // Runs after mDocument is replaced, so the chapter list reflects the new document.
            Cache();
        }

        public void Save(IUrl url)
        {
            mSourceUrl = url;
            XmlDocumentWrapper.Save(mDocument, url);
            // The time is read after writing, so IsUpToDate treats the just-saved file as current.
            mLoadTime = url.TryGetLastWriteTime();
        }

		/// <summary>
		/// Save the data back to the original URL
		/// </summary>
		/// 
		public void Save()
		{
			this.Save(mSourceUrl);			
		}



	}
}
