using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

using TELTATRO;
using TELTATRO.AppKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlTextApi;
using TELTATRO.CoreKit;
using TELTATRO.XmlEditorApi;
using TELTATRO.XmlTextKit;

namespace TELTATRO.XmlBookViewerKit
{
    /// <summary>
    /// Editor showing one chapter file in a BoxViewHostControl, with paged printing.
    /// </summary>
    public class XmlBookViewer : TELTATRO.AppKit.Editor
    {
        int mCurrentPage;
        BoxViewHostControl mTextControl;

        /// <summary>
        /// Called at start of printing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        protected override void OnBeginPrint(Object sender, PrintEventArgs e)
        {
            // Reset per print job so OnPrintPage always starts from the first page.
            mCurrentPage = 0;

            // Show a modeless progress dialog and hook up our event handler
            using(ThreadProgressDialog dlg = new ThreadProgressDialog())
            {
                dlg.InitLocalizedStrings();
                dlg.Text = StringResources.Get(8, "Paginating...");
                dlg.BackgroundJob += new EventHandler(OnPreparePrintJob);
                DialogResult result = dlg.Run(this);
                // Cancelling the progress dialog cancels the whole print job before any page is
                // printed.
                e.Cancel = (result == DialogResult.Cancel);	// If 'Cancel' then user hit Cancel on progress dialog 
                // Detached before the dialog is disposed.
                dlg.BackgroundJob -= new EventHandler(OnPreparePrintJob);
            }
        }

        protected override void OnEndPrint(Object sender, PrintEventArgs e)
        {
        }

		/// <summary>
		/// Called from a thread of the progress dialog that will have already
		/// been inited and successfully returned from OnBeginPrint
		/// </summary>
		/// 
		private void OnPreparePrintJob(Object sender, EventArgs e)
		{
		}


        /// <summary>
        /// Draw mCurrentPage using output graphics device, then inc
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        protected override void OnPrintPage(Object sender, PrintPageEventArgs e)
        {
            // Covers a layout with zero pages: nothing is printed and the job ends.
            if (mCurrentPage >= mTextControl.BoxLayout.PageCount)
            {
                e.HasMorePages = false;
                return;
            }

            mTextControl.BoxLayout.PrintPage(mCurrentPage, e);

            ++mCurrentPage;

            // Example: PageCount 3 prints pages 0, 1 and 2; after page 2 the counter is 3 and
            // HasMorePages becomes false.
            e.HasMorePages = (mCurrentPage < mTextControl.BoxLayout.PageCount);
        }

        public override void OnAllOptionsChanged(EventArgs e)
        {
            base.OnAllOptionsChanged(e);
        }

        public override void OnOptionsChanged(OptionsChangedEventArgs e)
        {
            base.OnOptionsChanged(e);
            // Options can change before Init has created the control.
            if (mTextControl != null)
            {
                mTextControl.ViewSettings.Load(this.Registry);
                mTextControl.LayoutSettings.Load(this.Registry);
            }
        }

        /// <summary>
        /// If we are not a doc list proxy and some subresource of whats 
        /// open has changed, we want to update that subresource's view
        /// </summary>
        /// 
        public override void OnEditorIdle(EventArgs e)
        {
            // While linked resources are still changing, this pass skips the base idle handling;
            // this check is skipped when the root editor is an IFileInfoProvider.
            if (!(RootEditor is IFileInfoProvider))
            {
                int changeCount = mTextControl.AutoUpdateLinkedResources();
                if (changeCount > 0)
                {
                    return;
                }
            }

            base.OnEditorIdle(e);
        }

        /// <summary>
        /// Create the view we put into our pane
        /// </summary>
        /// 
        protected override IPaneView NewPaneView(Pane pod)
        {
            // Only the "_MainView" pane gets the text control; other panes go to the base.
            if (pod.Name == "_MainView")
            {
                pod.Title = "Xml";
                return mTextControl;
            }

            // Return base's default for all standard panes we don't recognize or instantiate
            return base.NewPaneView(pod);
        }

        /// <summary>
        /// Create a viewer for the passed url if it is an XML file
        /// </summary>
        /// <returns>The new viewer, or null if the url is not ours to view</returns>
        /// 
        public static Editor CreateEditor(IUrl url)
        {
            // Accepts a url with no OpenAs or "viewhtml", and only when it is an XML file; null
            // lets the caller try another editor.
            if (url.OpenAs == "viewhtml" || string.IsNullOrEmpty(url.OpenAs))
            {
                if (XmlDocumentWrapper.IsXmlFile(url))
                {
                    return new XmlBookViewer();
                }
            }

            return null;
        }


        protected override void InitOpenFileDialog(OpenFileDialog dlg)
        {
            // Filter entries are "label|pattern" pairs; the appended part begins with "|" to
            // continue the list. FilterIndex is 1-based, so the first entry is selected.
            dlg.Filter = StringResources.Get(1, "HTML files (*.htm;*.html;*.xhtml)|*.htm;*.html;*.xhtml");
            dlg.Filter += StringResources.Get(2, "|All files (*.*)|*.*");
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }

		protected override void OnOpened()
		{
			base.OnOpened();

			// Find text if we were asked to do so through a FindSelection tag
			if(this.CurrentUrl != null && this.CurrentUrl.Tag is FindSelection) 
			{
				SelectText(this.CurrentUrl.Tag as FindSelection);
			}												
		}

		protected override void OnReopened(IUrl url)
        {
			// Reopening an already open url can still carry a new FindSelection to select.
			if(url.Tag is FindSelection) 
			{
				SelectText(url.Tag as FindSelection);
			}												
        }

        protected override void Open1(IUrl url)
        {
            // View settings are reloaded before the document is loaded, so it opens with the
            // current options.
            mTextControl.ViewSettings.Load(Registry);

            mTextControl.LoadDocument(url);
        }

        /// <summary>
        /// Also accepts "find-replace", which CreateEditor does not check.
        /// </summary>
        public override bool Opens(string openAs)
        {
            // We never 'own' our text view, so don't call the base
            return (openAs == null || openAs == "viewhtml" || openAs == "find-replace");
        }

		/// <summary>
		/// Select the passed text in the current file
		/// </summary>
		/// 
		protected void SelectText(FindSelection sel)
		{
			mTextControl.BoxView.SelectText(sel);
		}

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        protected override void BuildStandardToolStripItems(ToolStrip strip)
        {
            base.BuildStandardToolStripItems(strip);

            Command.AddSeparatorTo(strip);
            new FilePrintCommand().AddTo(this, strip);
			new MenuSendToCommand().AddTo(this, strip);

            Command.AddSeparatorTo(strip);
            new MenuViewScaleCommand().AddTo(this, strip);

            Command.AddSeparatorTo(strip);
            new ViewToggleShowSpaceCommand().AddTo(this, strip);
        }

        protected override void BuildStandardBottomToolStripItems(ToolStrip strip)
        {
            base.BuildStandardBottomToolStripItems(strip);

            Command.AddSeparatorTo(strip);
            new NavigateFirstPageCommand().AddTo(this, strip);
			new NavigatePreviousPageCommand().AddTo(this, strip);
			new NavigateNextPageCommand().AddTo(this, strip);
			new NavigateLastPageCommand().AddTo(this, strip);
            
            Command.AddSeparatorTo(strip);
			new NavigatePageIndexCommand().AddTo(this, strip);
			new NavigatePageCountCommand().AddTo(this, strip);
                        
            Command.AddSeparatorTo(strip);
			new MenuViewScaleCommand().AddTo(this, strip);
		}

        public override string RegistryRoot
        {
            get { return "XmlBookViewer"; }
        }

        public override string TypeLabel
        {
            get { return StringResources.Get(7, "Chapter Viewer"); }
        }
		#region -=-=-=-=-=-=-=- Construction -=-=-=-=-=-=-=-

        public XmlBookViewer()
        {
            CanPrint = true;
            SupportsBottomToolStrip = true;
            HelpSystemCSHID = "Book Viewer";
        }
        /// <summary>
        /// Remove our kids - called from base's public Dispose if !disposing
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Do not dispose children - we don't own them
            base.Dispose(disposing);
        }
        public override IFindAndReplaceable GetFindAndReplaceable()
        {
            // mTextControl exists only after Init.
            return mTextControl.BoxView;
        }
        /// <summary>
        /// Find the best first responder
        /// </summary>
        /// 
        public override IResponder GetFirstResponder()
        {
            if (mTextControl.BoxView != null)
            {
                return CommandRouter.GetCurrentResponder(mTextControl.BoxView);
            }

            return base.GetFirstResponder();
        }  
        public override void Init()
        {
            // A modal viewer borrows the primary editor's icon.
            if (Modal)
            {
                this.Icon = TELTATRO.AppKit.Application.Shared.PrimaryEditor.Icon;
            }
            // Created and configured before base.Init, so it already exists if NewPaneView is
            // asked for the main view.
            mTextControl = new BoxViewHostControl();
            mTextControl.Dock = DockStyle.Fill;
            mTextControl.BackColor = Color.White;
            mTextControl.ExecContext = this.ExecContext;
            mTextControl.InitAsPreviewPrint();
            mTextControl.ViewSettings.Load(this.Registry);
            mTextControl.LayoutSettings.Load(this.Registry);

            base.Init();

            // Without panes the control goes straight into EditorBody. Index 0 puts it at the
            // front of the z-order, so its Fill docking is applied last and takes only the space
            // other docked controls leave.
            if (!CanUsePanes)
            {
                EditorBody.Controls.Add(mTextControl);
                EditorBody.Controls.SetChildIndex(mTextControl, 0);
            }
        }
        /// <summary>
        /// Update our capabilities flags based on whats in contained them
        /// </summary>
        /// 
        protected override void PostInitCapabilities()
        {
            base.PostInitCapabilities();

            // Runs after the base sets capabilities, so these values win: only Save To stays
            // available.
            CanSave = false;
            CanSaveAs = false;
			CanSaveTo = true;
        }

        public override void SelectPrimary()
        {
            mTextControl.SelectPrimary();
        }
		#endregion -=-=-=-=-=-=-=- Properties -=-=-=-=-=-=-=-
    }
}
