// A plain stand-in for the maker's AppKit application framework, which cannot be had: editors, MDI,
// panes, commands and printing, in real Windows Forms.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlEditorApi;
using TELTATRO.XmlTextKit;

namespace TELTATRO.AppKit
{
	public class Application
	{
		private static Application sShared = new Application();

		public static Application Shared { get { return sShared; } }

		public Editor PrimaryEditor { get; set; }
	}

	public interface IResponder
	{
		bool OnCommand(CommandContext cc);
	}

	public class CommandContext
	{
		public CommandContext(Command command, bool inUpdate)
		{
			Command = command;
			InUpdate = inUpdate;
		}

		public Command Command { get; private set; }
		public bool InUpdate { get; private set; }
		public bool Enabled { get; set; }
		public bool Checked { get; set; }
		public bool Aborted { get; set; }
	}

	/// A user alert: the formatted text is shown in a message box
	public class UserAlert
	{
		public string Text { get; private set; }

		public void Format(string text)
		{
			Text = text;
		}

		public void ReportException()
		{
			MessageBox.Show(Text);
		}
	}

	public class OptionsChangedEventArgs : EventArgs
	{
	}

	public class CustomDataGridView : DataGridView
	{
	}

	public class ThreadProgressDialog : IDisposable
	{
		public event EventHandler BackgroundJob;

		public string Text { get; set; }

		public void InitLocalizedStrings()
		{
		}

		public DialogResult Run(IWin32Window owner)
		{
			if (BackgroundJob != null) BackgroundJob(this, EventArgs.Empty);
			return DialogResult.OK;
		}

		public void Dispose()
		{
		}
	}

	public class Editor : Form, IResponder
	{
		private Editor mRootEditor;
		private Control mBody;
		private PaneDock mPaneDock;
		private UserAlert mUA = new UserAlert();
		internal List<ToolStripItem> mCommandItems = new List<ToolStripItem>();

		public string HelpSystemCSHID { get; set; }
		public bool CanPrint { get; set; }
		public bool CanSave { get; set; }
		public bool CanSaveAs { get; set; }
		public bool CanSaveTo { get; set; }
		public bool SupportsBottomToolStrip { get; set; }
		/// <summary>
		/// Hides Form.Modal, which is read-only and true only while ShowDialog runs; here it is a
		/// plain flag that the caller sets.
		/// </summary>
		public new bool Modal { get; set; }
		public object ExecContext { get; set; }
		public object Registry { get; set; }
		public bool EnableInfoBar { get; set; }
		public bool DelayOpenStartupFile { get; set; }
		public bool SupportsFind { get; set; }
		public bool SupportsBackupsFolder { get; set; }
		public bool SupportsInstantMessages { get; set; }
		public StringList TestFolders { get; set; }
		public string TestFolderPattern { get; set; }
		public string TestFilePattern { get; set; }
		public PrinterSettings PrinterSettings { get; set; }
		public IUrl CurrentUrl { get; set; }

		public bool CanUseMenuStrip { get { return RootEditor == this; } }

		public bool CanUsePanes { get { return this is MdiEditor; } }

		public Editor RootEditor { get { return mRootEditor ?? this; } set { mRootEditor = value; } }

		public Control EditorBody { get { return mBody; } }

		public IPaneDock PaneDock { get { return mPaneDock; } }

		public UserAlert UA { get { return mUA; } }

		public virtual string RegistryRoot { get { return null; } }

		public virtual string TypeLabel { get { return null; } }

		public virtual void Init()
		{
			Text = TypeLabel;
			if (CanUseMenuStrip)
			{
				MenuStrip menu = new MenuStrip();
				BuildMainMenu(menu);
				MainMenuStrip = menu;
				AddDocked(menu);
			}
			BuildToolStrips1();

			mBody = new Panel();
			mBody.Dock = DockStyle.Fill;
			foreach (Control c in Controls)
			{
				if (c is MdiClient) mBody = c;
			}
			if (CanUsePanes)
			{
				mPaneDock = new PaneDock(this);
				AddDefaultPanes(mPaneDock);
				foreach (Control c in Controls)
				{
					if (c is Pane) LoadPaneView((Pane)c);
				}
			}
			AddDocked(mBody);
			PostInitCapabilities();

			if (RootEditor == this) System.Windows.Forms.Application.Idle += OnApplicationIdle;
		}

		/// Later docked controls lie inside the earlier ones
		internal void AddDocked(Control c)
		{
			if (c.Parent != this) Controls.Add(c);
			c.BringToFront();
		}

		private void OnApplicationIdle(object sender, EventArgs e)
		{
			OnEditorIdle(e);
		}

		protected override void Dispose(bool disposing)
		{
			System.Windows.Forms.Application.Idle -= OnApplicationIdle;
			base.Dispose(disposing);
		}

		public virtual void OnEditorIdle(EventArgs e)
		{
			foreach (ToolStripItem item in mCommandItems)
			{
				CommandContext cc = new CommandContext((Command)item.Tag, true);
				OnCommand(cc);
				item.Enabled = cc.Enabled;
				if (item is ToolStripMenuItem) ((ToolStripMenuItem)item).Checked = cc.Checked;
			}
			if (RootEditor != this) return;

			foreach (Control c in Controls)
			{
				Pane pane = c as Pane;
				if (pane != null && pane.View is IUIUpdateConsumer) ((IUIUpdateConsumer)pane.View).InitiateUpdate();
			}
			foreach (Form child in MdiChildren)
			{
				if (child is Editor) ((Editor)child).OnEditorIdle(e);
			}
		}

		public virtual void Open(IUrl url)
		{
			url = OpenConvertedUrl(url);
			if (url != null)
			{
				Open1(url);
				CurrentUrl = url;
				OnOpened();
			}
		}

		public virtual bool OnCommand(CommandContext cc)
		{
			Command c = cc.Command;
			if (!(c is FileOpenCommand || c is FileOpenThisFileCommand || (c is FilePrintCommand && CanPrint) || (c is FileDialogOkCommand && Modal)))
			{
				if (RootEditor != this) return RootEditor.OnCommand(cc);
				cc.Enabled = false;
				return false;
			}
			cc.Enabled = true;
			if (cc.InUpdate) return true;

			if (c is FileOpenCommand)
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					InitOpenFileDialog(dlg);
					if (dlg.ShowDialog(this) == DialogResult.OK) Open(new Url(dlg.FileName));
				}
			}
			else if (c is FileOpenThisFileCommand)
			{
				Open(((FileOpenThisFileCommand)c).Url);
			}
			else if (c is FilePrintCommand)
			{
				Print();
			}
			else
			{
				DialogResult = DialogResult.OK;
			}
			return true;
		}

		private void Print()
		{
			using (PrintDialog dlg = new PrintDialog())
			{
				LoadPrinterSettings();
				if (dlg.ShowDialog(this) != DialogResult.OK) return;
				PrinterSettings = dlg.PrinterSettings;
				SavePrinterSettings();

				using (PrintDocument doc = new PrintDocument())
				{
					doc.PrinterSettings = PrinterSettings;
					doc.BeginPrint += new PrintEventHandler(OnBeginPrint);
					doc.PrintPage += new PrintPageEventHandler(OnPrintPage);
					doc.EndPrint += new PrintEventHandler(OnEndPrint);
					doc.Print();
				}
			}
		}

		protected virtual void OnBeginPrint(object sender, PrintEventArgs e)
		{
		}

		protected virtual void OnEndPrint(object sender, PrintEventArgs e)
		{
		}

		protected virtual void OnPrintPage(object sender, PrintPageEventArgs e)
		{
		}

		public virtual void OnAllOptionsChanged(EventArgs e)
		{
			OnOptionsChanged(new OptionsChangedEventArgs());
		}

		public virtual void OnOptionsChanged(OptionsChangedEventArgs e)
		{
		}

		protected virtual IPaneView NewPaneView(Pane pane)
		{
			return null;
		}

		protected void LoadPaneView(Pane pane)
		{
			IPaneView view = NewPaneView(pane);
			if (view != null) pane.View = view;
		}

		protected virtual void AddDefaultPanes(IPaneDock dock)
		{
		}

		protected virtual void InitOpenFileDialog(OpenFileDialog dlg)
		{
		}

		protected virtual IUrl OpenConvertedUrl(IUrl url)
		{
			return url;
		}

		protected virtual void Open1(IUrl url)
		{
		}

		protected virtual void OnOpened()
		{
		}

		protected internal virtual void OnReopened(IUrl url)
		{
		}

		public virtual bool Opens(string openAs)
		{
			return true;
		}

		public virtual IFindAndReplaceable GetFindAndReplaceable()
		{
			return null;
		}

		public virtual IResponder GetFirstResponder()
		{
			return this;
		}

		protected virtual void PostInitCapabilities()
		{
		}

		public virtual void SelectPrimary()
		{
		}

		public virtual IProject GetCurrentProject()
		{
			return null;
		}

		public virtual bool CloseCurrentProject()
		{
			return true;
		}

		public virtual DocumentPrinter LoadDocumentPrinter(IUrl url)
		{
			return new DocumentPrinter(url);
		}

		protected virtual void LoadPrinterSettings()
		{
		}

		protected virtual void SavePrinterSettings()
		{
		}

		protected virtual void BuildToolStrips1()
		{
			ToolStrip top = new ToolStrip();
			BuildStandardToolStripItems(top);
			AddDocked(top);
			if (SupportsBottomToolStrip)
			{
				ToolStrip bottom = new ToolStrip();
				bottom.Dock = DockStyle.Bottom;
				BuildStandardBottomToolStripItems(bottom);
				AddDocked(bottom);
			}
		}

		protected virtual void BuildStandardToolStripItems(ToolStrip strip)
		{
		}

		protected virtual void BuildStandardBottomToolStripItems(ToolStrip strip)
		{
		}

		protected virtual void BuildMainMenu(MenuStrip menu)
		{
		}

		private ToolStripMenuItem AddMenu(MenuStrip menu, string text)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			menu.Items.Add(item);
			return item;
		}

		protected void BuildFileMenu(MenuStrip menu)
		{
			BuildFileMenuItems(AddMenu(menu, "&File"));
		}

		protected void BuildEditMenu(MenuStrip menu)
		{
			AddMenu(menu, "&Edit");
		}

		protected void BuildViewMenu(MenuStrip menu)
		{
			BuildViewMenuItems(AddMenu(menu, "&View"));
		}

		protected void BuildWindowMenu(MenuStrip menu)
		{
			menu.MdiWindowListItem = AddMenu(menu, "&Window");
		}

		protected void BuildDebugMenu(MenuStrip menu)
		{
			BuildDebugMenuItems(AddMenu(menu, "&Debug"));
		}

		protected void BuildHelpMenu(MenuStrip menu)
		{
			AddMenu(menu, "&Help");
		}

		protected virtual void BuildFileMenuItems(ToolStripMenuItem menu)
		{
			new FileOpenCommand().AddTo(this, menu);
		}

		protected virtual void BuildDebugMenuItems(ToolStripMenuItem menu)
		{
		}

		protected virtual void BuildToolsMenuItems(ToolStripMenuItem menu)
		{
		}

		protected virtual void BuildViewMenuItems(ToolStripMenuItem menu)
		{
		}
	}

	public class MdiEditor : Editor
	{
		public MdiEditor()
		{
			IsMdiContainer = true;
		}

		protected virtual Editor NewContainedEditor(IUrl url)
		{
			return null;
		}

		public override void Open(IUrl url)
		{
			url = OpenConvertedUrl(url);
			if (url != null) OpenContainedEditor(url);
		}

		/// Reopens the contained editor that has the url's file open, else opens a new one
		protected void OpenContainedEditor(IUrl url)
		{
			foreach (Form child in MdiChildren)
			{
				Editor open = child as Editor;
				if (open != null && open.CurrentUrl != null && open.CurrentUrl.ToFileSystemPath() == url.ToFileSystemPath() && open.Opens(url.OpenAs))
				{
					open.OnReopened(url);
					open.Activate();
					return;
				}
			}

			Editor ed = NewContainedEditor(url);
			if (ed == null) return;
			ed.RootEditor = this;
			ed.Modal = Modal;
			ed.Init();
			ed.Open(url);
			ed.MdiParent = this;
			ed.Show();
			ed.SelectPrimary();
		}
	}

	public interface IPaneDock
	{
		Pane InstallPane(Pane pane);
		Pane FindPane(string name);
	}

	/// The panes docked in an editor's window
	internal class PaneDock : IPaneDock
	{
		private Editor mEditor;

		public PaneDock(Editor editor)
		{
			mEditor = editor;
		}

		public Pane InstallPane(Pane pane)
		{
			mEditor.AddDocked(pane);
			mEditor.AddDocked(mEditor.EditorBody);
			return pane;
		}

		public Pane FindPane(string name)
		{
			return mEditor.Controls[name] as Pane;
		}
	}

	public enum PaneState
	{
		MinimumWidth
	}

	public interface IPaneView
	{
		void SelectPrimary();
	}

	public class PaneView : UserControl, IPaneView
	{
		public string HelpSystemCSHID { get; set; }

		public virtual bool PerformClose()
		{
			return true;
		}

		public virtual void SelectPrimary()
		{
		}
	}

	/// A docked panel with a title bar and a close button around its view
	public class Pane : Panel
	{
		private Label mTitleBar = new Label();
		private IPaneView mView;

		public Pane()
		{
			Button close = new Button();
			close.Text = "x";
			close.Width = 20;
			close.Dock = DockStyle.Right;
			close.Click += new EventHandler(OnCloseClick);
			mTitleBar.Dock = DockStyle.Top;
			mTitleBar.ImageAlign = ContentAlignment.MiddleLeft;
			mTitleBar.Controls.Add(close);
			Controls.Add(mTitleBar);
		}

		public string Title { get { return mTitleBar.Text; } set { mTitleBar.Text = value; } }

		public Image Image { get { return mTitleBar.Image; } set { mTitleBar.Image = value; } }

		public PaneState PaneState { get; set; }

		public IPaneView View
		{
			get { return mView; }
			set
			{
				mView = value;
				Control c = (Control)value;
				c.Dock = DockStyle.Fill;
				Controls.Add(c);
				c.BringToFront();
			}
		}

		public void BringPaneToFrontAndFocus()
		{
			Show();
			Focus();
		}

		public void SelectPrimary()
		{
			if (mView != null) mView.SelectPrimary();
		}

		private void OnCloseClick(object sender, EventArgs e)
		{
			PaneView view = mView as PaneView;
			if (view == null || view.PerformClose()) Parent.Controls.Remove(this);
		}
	}

	public class Command
	{
		public Command(string text)
		{
			Text = text;
		}

		public string Text { get; set; }

		public Image Image { get; set; }

		public void AddTo(Editor editor, ToolStrip strip)
		{
			strip.Items.Add(NewItem(editor, new ToolStripButton()));
		}

		public void AddTo(Editor editor, ToolStripMenuItem menu)
		{
			menu.DropDownItems.Add(NewItem(editor, new ToolStripMenuItem()));
		}

		private ToolStripItem NewItem(Editor editor, ToolStripItem item)
		{
			item.Text = Text;
			item.Image = Image;
			item.Tag = this;
			item.Click += delegate { CommandRouter.TryInvoke(editor, editor, this); };
			editor.mCommandItems.Add(item);
			return item;
		}

		public static void AddSeparatorTo(ToolStrip strip)
		{
			strip.Items.Add(new ToolStripSeparator());
		}

		public static void AddSeparatorTo(ToolStripMenuItem menu)
		{
			menu.DropDownItems.Add(new ToolStripSeparator());
		}

		public static void AddLabelTo(ToolStrip strip, string text)
		{
			strip.Items.Add(new ToolStripLabel(text));
		}
	}

	public class FileOpenCommand : Command { public FileOpenCommand() : base("Open...") { } }
	public class FilePrintCommand : Command { public FilePrintCommand() : base("Print...") { } }
	public class MenuSendToCommand : Command { public MenuSendToCommand() : base("Send To") { } }
	public class MenuViewScaleCommand : Command { public MenuViewScaleCommand() : base("Scale") { } }
	public class ViewToggleShowSpaceCommand : Command { public ViewToggleShowSpaceCommand() : base("Show Space") { } }
	public class NavigateFirstPageCommand : Command { public NavigateFirstPageCommand() : base("First Page") { } }
	public class NavigatePreviousPageCommand : Command { public NavigatePreviousPageCommand() : base("Previous Page") { } }
	public class NavigateNextPageCommand : Command { public NavigateNextPageCommand() : base("Next Page") { } }
	public class NavigateLastPageCommand : Command { public NavigateLastPageCommand() : base("Last Page") { } }
	public class NavigatePageIndexCommand : Command { public NavigatePageIndexCommand() : base("Page") { } }
	public class NavigatePageCountCommand : Command { public NavigatePageCountCommand() : base("Page Count") { } }
	public class FileDialogOkCommand : Command { public FileDialogOkCommand() : base("OK") { } }
	public class ViewToggleShowInfoBarCommand : Command { public ViewToggleShowInfoBarCommand() : base("Info Bar") { } }
	public class ViewToggleEnableClearTypeCommand : Command { public ViewToggleEnableClearTypeCommand() : base("ClearType") { } }
	public class MenuViewLayoutCommand : Command { public MenuViewLayoutCommand() : base("Layout") { } }
	public class MenuViewShowCommand : Command { public MenuViewShowCommand() : base("Show") { } }

	public class FileOpenThisFileCommand : Command
	{
		public FileOpenThisFileCommand(IUrl url) : base(url.Name)
		{
			Url = url;
		}

		public IUrl Url { get; private set; }
	}

	public static class CommandRouter
	{
		public static bool TryInvoke(object sender, Control target, Command command)
		{
			Editor editor = FindEditor(target);
			return editor != null && editor.OnCommand(new CommandContext(command, false));
		}

		/// The nearest editor up the parent chain
		public static Editor FindEditor(Control control)
		{
			while (control != null && !(control is Editor)) control = control.Parent;
			return control as Editor;
		}

		public static IResponder GetCurrentResponder(Control control)
		{
			return FindEditor(control);
		}
	}

	/// Prints a url's pages to the printer that its settings name
	public class DocumentPrinter
	{
		public DocumentPrinter(IUrl url)
		{
			Url = url;
		}

		public IUrl Url { get; private set; }

		public PrinterSettings PrinterSettings { get; set; }

		public UserAlert UA { get; set; }

		/// The url's text, a line a page line
		protected virtual BoxLayout Layout()
		{
			return new BoxLayout(File.ReadAllLines(Url.ToFileSystemPath()));
		}

		public virtual bool Print()
		{
			try
			{
				BoxLayout layout = Layout();
				int page = 0;
				using (PrintDocument doc = new PrintDocument())
				{
					doc.PrinterSettings = PrinterSettings;
					doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
					{
						layout.PrintPage(page++, e);
						e.HasMorePages = page < layout.PageCount;
					};
					doc.Print();
				}
				return true;
			}
			catch (Exception ex)
			{
				if (UA != null)
				{
					UA.Format(ex.Message);
					UA.ReportException();
				}
				return false;
			}
		}
	}
}
