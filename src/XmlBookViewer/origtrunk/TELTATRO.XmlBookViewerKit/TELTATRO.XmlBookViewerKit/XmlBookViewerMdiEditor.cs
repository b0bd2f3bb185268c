using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlPageKit;

using TELTATRO.XmlEditorApi;
using TELTATRO.XmlTextApi;
using TELTATRO.XmlTextKit;

namespace TELTATRO.XmlBookViewerKit
{
	/// <summary>
	/// MDI editor that opens a .mcbook file as the current project and shows its chapters in
	/// contained editors.
	/// </summary>
	public class XmlBookViewerMdiEditor : MdiEditor, IPageFlowRendererLoader
	{
		public XmlBookViewerMdiEditor()
		{
		    DelayOpenStartupFile = true;
            SupportsFind = true;
            SupportsBackupsFolder = false;
            SupportsInstantMessages = false;
        }
		
        protected bool OnFilePrintAllCommand(CommandContext cc)
        {
            // The update pass only sets the enabled state; the execute path below relies on a book
            // with at least one chapter.
            if (cc.InUpdate)
            {
                cc.Enabled = (mBook != null && mBook.Chapters.Count >0);
                return true;
            }

            UrlList list = mBook.Chapters;

			// PDF support is not yet adequate
            if(list.FindFileWithExtensionIn("pdf") != null)
            {
                UA.Format(StringResources.Get(9, "\"Print All\" is currently not supported for PDF documents"));
                UA.ReportException();
                cc.Aborted = true;
                return true;
            }

			// XPS support is not yet adequate
            if(list.FindFileWithExtensionIn("xps") != null)
            {
                UA.Format(StringResources.Get(10, "\"Print All\" is currently not supported for XPS documents"));
                UA.ReportException();
                cc.Aborted = true;
                return true;
            }

            using (PrintDialog dlg = new PrintDialog())
            {
                LoadPrinterSettings();
				
                if (dlg.ShowDialog(this) ==	DialogResult.Cancel)
                {
                    cc.Aborted = true;
                    return true;
                }

                // The chosen settings are saved and passed to every chapter printer, so all
                // chapters go to the same printer.
                PrinterSettings = dlg.PrinterSettings;
                SavePrinterSettings();

                foreach (IUrl url in list)
                {
					// Our LoadDocumentPrinter takes us to XmlDocumentPrinter if the target
					// is an XML-type document the Xml text control can display.
					// Otherwise, we'd better ensure that our default DocumentPrinter can
					// print that URL...
                    DocumentPrinter printer = LoadDocumentPrinter(url);

                    printer.PrinterSettings = PrinterSettings;
                    printer.UA = UA;

                    // The first failed chapter stops the loop; chapters already sent stay printed.
                    if (!printer.Print())
                    {
                        cc.Aborted = true;
                        break;
                    }
                }
            }

            return true;
        }


		public override DocumentPrinter LoadDocumentPrinter(IUrl url)
		{
			// XmlDocumentPrinter is tried first; the base printer is used only when it returns
			// null.
			DocumentPrinter dp = TELTATRO.XmlTextKit.XmlDocumentPrinter.CreateDocumentPrinter(url, this);

			if(dp != null) return dp;

			return base.LoadDocumentPrinter(url);
		}



		/// <summary>
		/// Add our default panes and then_also_ add the Chapter List 
		/// </summary>
		/// <param name="podDock"></param>
		/// 
		protected override void AddDefaultPanes(IPaneDock podDock)
		{
			// The chapters pane is added after the base's default panes.
			base.AddDefaultPanes(podDock);
			XmlBookViewerMdiEditor.InstallChaptersPane(podDock);
		}




        /// <summary>
        /// Try to create a component host given the passed host kind
        /// </summary>
        /// 
        protected override IPaneView NewPaneView(Pane pane)
        {
            // Only the "Chapters" pane is created here; every other name falls through to the
            // base.
            IPaneView v = CreatePaneView(pane);
            if (v != null)
            {
                return v;
            }

            // Return base's default for all standard panes we don't recognize or instantiate
            return base.NewPaneView(pane);
        }

        /// <summary>
        /// Create a Pretty list View 'pane view' for our pane
        /// </summary>
        public static IPaneView CreateChaptersPaneView(Pane pane)
        {
            // Set our pane title here
            pane.Title = StringResources.Get(3, "Chapters");
            pane.Image = new ViewOpenChaptersPaneCommand().Image;
            return new ChaptersPaneView();
        }

        /// <summary>
        /// Create a Main View 'pane view' for our pane
        /// </summary>
        public static IPaneView CreatePaneView(Pane pane)
        {
            // Must match the name used in InstallChaptersPane and FindPane.
            if (pane.Name == "Chapters")
            {
                return CreateChaptersPaneView(pane);
            }
            return null;
        }

		/// <summary>
		/// Install a chapters pane into the passed dock
		/// </summary>
        public static Pane InstallChaptersPane(IPaneDock dock)
        {
			Pane pane = new Pane();
			pane.Name = "Chapters";
			pane.Dock = DockStyle.Left;		// Where we want
			pane.PaneState = PaneState.MinimumWidth;

			pane.Width = 250;				// preferred dims
			pane.Height = 200;

			return dock.InstallPane(pane);									
        }

		/// <summary>
		/// Handle the command
		/// </summary>
		/// 
		protected bool OnViewOpenChaptersPaneCommand(CommandContext cc)
		{
			// With no pane dock, returns false without touching cc.
			if (PaneDock == null) return false;
			
			Pane pod = PaneDock.FindPane("Chapters");	// name of pane

			if (cc.InUpdate) 
			{
				cc.Enabled = true;
				// The check mark shows whether the chapters pane is currently installed.
				cc.Checked = (pod != null);
				return true;
			}
	
			if (pod != null) 
			{
				pod.BringPaneToFrontAndFocus();
				pod.SelectPrimary();
				return true;
			} 
			
			// Install the pane if its not there
			pod = InstallChaptersPane(PaneDock);
			// A newly installed pane needs its view loaded before it can take focus.
			LoadPaneView(pod);
			pod.BringPaneToFrontAndFocus();
			pod.SelectPrimary();
			return true;
		}									

        /// <summary>
        /// Lay out the passed flow with a new renderer and attach it
        /// </summary>
        public virtual void LoadFlow(IPageFlow flowObject)
        {
            XmlPageFlow f = flowObject as XmlPageFlow;
            PageFlowRenderer r = new PageFlowRenderer(f, null, null, null, null, null, BoxDocument.Mode.Flow, null);
            // Set before Layout so the layout uses it.
            r.LayoutSettings.ResolveVariablesToTheirNames = true;
            r.Layout();
            f.FlowRenderer = r;
        }

        public override string RegistryRoot
        {
            get { return "XmlBookViewerMdiEditor"; }
        }


        public override string TypeLabel
        {
            get { return StringResources.Get(4, "Book Viewer"); }
        }


		#region -=-=-=-=-=-=-=- Construction -=-=-=-=-=-=-=-
        /// <summary>
        /// Remove our kids - called from base's public Dispose if !disposing
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Do not dispose children - we don't own them
            base.Dispose(disposing);
        }

		
		
		public override void Init()
		{
			// Test folders and patterns are set before base.Init so it sees them.
			base.TestFolders = new StringList();
			base.TestFolders.Add(@"R:\TELTATRO\Source.Net\ApplicationsTestXEdit\App.XmlBookViewerTester\TestFolder");
			base.TestFolderPattern = "*.mcbookf";
			base.TestFilePattern = "*.mcbook";
			
			base.Init();
		}
		#endregion -=-=-=-=-=-=-=- Properties -=-=-=-=-=-=-=-

		#region -=-=-=-=-=-=-=- Overrides -=-=-=-=-=-=-=-

        public override bool OnCommand(CommandContext cc)
        {
            // Only the chapters-pane and Print All commands are handled here; the rest go to the
            // base.
            if (cc.Command is ViewOpenChaptersPaneCommand)
            {
                return OnViewOpenChaptersPaneCommand(cc);
            }
			else if(cc.Command is FilePrintAllCommand)
			{
				return OnFilePrintAllCommand(cc);
			}

            return base.OnCommand(cc);
        }

        /// <summary>
        /// Standard menu implementations
        /// </summary>
        protected override void BuildMainMenu(MenuStrip menu)
        {
            BuildFileMenu(menu);
            BuildEditMenu(menu);
            BuildViewMenu(menu);
            BuildWindowMenu(menu);

			BuildDebugMenu(menu);   
            BuildHelpMenu(menu);
        }

        protected override void BuildFileMenuItems(ToolStripMenuItem menu)
        {
            // In modal mode the File menu holds only OK.
            if (Modal)
            {
                // No 'exit' in unembedded modal
                new FileDialogOkCommand().AddTo(this, menu);
            }
            else
            {
                base.BuildFileMenuItems(menu);
            }
        }

        protected override void BuildDebugMenuItems(ToolStripMenuItem menu)
        {
            base.BuildDebugMenuItems(menu);
        }

        protected override void BuildToolsMenuItems(ToolStripMenuItem menu)
        {
            base.BuildToolsMenuItems(menu);
        }
        
        /// <summary>
        /// Build a menu, base has other items already here
        /// </summary>
        protected override void BuildViewMenuItems(ToolStripMenuItem menu)
        {
            base.BuildViewMenuItems(menu);

            Command.AddSeparatorTo(menu);
            new ViewOpenChaptersPaneCommand().AddTo(this, menu);

            // View Options...
            Command.AddSeparatorTo(menu);
            new ViewToggleShowSpaceCommand().AddTo(this, menu);
            new ViewToggleEnableClearTypeCommand().AddTo(this, menu);

            // View resolution...
            Command.AddSeparatorTo(menu);
            new MenuViewLayoutCommand().AddTo(this, menu);
            new MenuViewScaleCommand().AddTo(this, menu);
            new MenuViewShowCommand().AddTo(this, menu);
        }

		protected override void InitOpenFileDialog(OpenFileDialog dlg)
		{
			dlg.Filter = StringResources.Get(5, "TorbeTra Book files (*.mcbook)|*.mcbook");
			dlg.Filter += StringResources.Get(2, "|All files (*.*)|*.*");
			dlg.FilterIndex = 1;
			dlg.RestoreDirectory = true;
		}
        protected override Editor NewContainedEditor(IUrl url)
        {
			Editor ed = XmlBookViewer.CreateEditor(url);
            if (ed != null)
            {
                return ed;
            }
            return base.NewContainedEditor(url);
        }

		XmlBookDocument mBook;

		/// <summary>
		/// Open the file and its cotents
		/// </summary>
		/// 
        protected override IUrl OpenConvertedUrl(IUrl url)
        {
			// Book files need to be treated special
			if(url.HasExtensionIn("mcbook") && url.OpenAs != "text" && url.OpenAs != "xml")
			{
				// If closing the current project is refused, nothing is opened.
				if(!CloseCurrentProject()) return null;

				XmlBookDocument newbook = new XmlBookDocument();

				newbook.Load(url);
				// Assigned only after Load returns, so a failed load leaves no book current, since
				// the old one was already closed.
				mBook = newbook;

				// Open the first file in the book
				if(mBook.Chapters.Count > 0)
				{
					// Only the first chapter opens automatically; the others are opened from the
					// chapters pane.
					OpenContainedEditor(mBook.Chapters[0]);
				}
				
				// Null hands no url to the standard open; the book file itself gets no editor.
				return null;
			}

			// Does the standard app. open
			return base.OpenConvertedUrl(url);
        }

		/// <summary>
		/// Close the current project. This is a base editor service used in
		/// OpenConvertedUrl
		/// </summary>
		public override bool CloseCurrentProject()
		{
			// Only drops the book reference; no open chapter editors are closed here, and it never
			// refuses.
			mBook = null;
			return true;
		}

		/// <summary>
		/// Return the currently open project in whole
		/// </summary>
		/// 
		public override IProject GetCurrentProject()
		{
			return mBook;
		}

		protected override void BuildStandardToolStripItems(System.Windows.Forms.ToolStrip strip)
		{
			// The modal strip is built here without the base items and ends with Print All. The
			// non-modal strip appends Print All after the base items.
			if (Modal)
			{
				// Add the label, if any
				if (!CanUseMenuStrip && TypeLabel != null)
				{
					Command.AddLabelTo(strip, TypeLabel);
				}
				
				if (EnableInfoBar)
				{
					new ViewToggleShowInfoBarCommand().AddTo(this, strip);
					Command.AddSeparatorTo(strip);
				}
					
				new FileDialogOkCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new ViewOpenChaptersPaneCommand().AddTo(this, strip);
				Command.AddSeparatorTo(strip);
				new FilePrintAllCommand().AddTo(this, strip);

				return;
			}

			base.BuildStandardToolStripItems(strip);
			Command.AddSeparatorTo(strip);
			new FilePrintAllCommand().AddTo(this, strip);
		}
		
		protected override void BuildToolStrips1()
		{
			base.BuildToolStrips1();
		}

		#endregion -=-=-=-=-=-=-=- Overrides -=-=-=-=-=-=-=-
	}
}
