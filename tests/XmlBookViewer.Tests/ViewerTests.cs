/*
 * Exercises the book viewer end to end through real Windows Forms. Each test writes chapter and
 * book files into its own temporary folder. It then drives a fresh XmlBookViewerMdiEditor through
 * Init, Open, commands and idle passes, and reads the result back from the MDI child viewers,
 * their text boxes and the Chapters pane's grid. Modal dialogs are answered by a timer armed
 * before the blocking call, and printing is checked by counting pages in the files a PDF printer
 * writes under the home folder. Tests run one at a time because each registers its editor in the
 * static Application.Shared, and all of them share the open forms and that output folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlTextApi;
using TELTATRO.XmlTextKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.XmlBookViewerKit.Tests
{
	public class ViewerTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder and its own
		/// editor.
		/// </summary>
		private string mFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		private XmlBookViewerMdiEditor mEditor = new XmlBookViewerMdiEditor();

		public ViewerTests()
		{
			Directory.CreateDirectory(mFolder);
			// Registered as the primary editor, as Main does at start-up.
			TELTATRO.AppKit.Application.Shared.PrimaryEditor = mEditor;
		}

		public void Dispose()
		{
			// Editor.Dispose detaches the Application.Idle handler that Init hooks up for a root
			// editor, so editors of earlier tests are not called on later idle passes.
			mEditor.Dispose();
		}

		/// Writes a chapter with one paragraph a text, and returns its path
		private string Chapter(string name, params string[] texts)
		{
			// Texts go in unescaped, so they must be valid XML text. For example,
			// Chapter("one.xhtml", "First chapter", "It has two lines") writes
			// <html><body><p>First chapter</p><p>It has two lines</p></body></html>, which the
			// viewer shows as two lines.
			string path = Path.Combine(mFolder, name);
			File.WriteAllText(path, "<html><body>" + string.Concat(texts.Select(t => "<p>" + t + "</p>")) + "</body></html>");
			return path;
		}

		private string Book(string name, params string[] links)
		{
			// Writes a TorbeTraBook root with one Chapter element per link, the Link attribute
			// holding the path as given; the book tests check that links are read relative to the
			// book's folder. With no links the book is empty.
			string path = Path.Combine(mFolder, name);
			File.WriteAllText(path, "<TorbeTraBook>" + string.Concat(links.Select(l => "<Chapter Link=\"" + l + "\"/>")) + "</TorbeTraBook>");
			return path;
		}

		/// The main window as the program starts it, on a book of two chapters
		private void Start()
		{
			// The chapters are written before the book is opened, and opening the book gives one
			// viewer, on the first chapter.
			Chapter("one.xhtml", "First chapter", "It has two lines");
			Chapter("two.xhtml", "Second chapter");
			// Init comes before Show and Open, since it builds the menus, panes and MDI body they
			// use.
			mEditor.Init();
			mEditor.Show();
			mEditor.Open(new Url(Book("book.mcbook", "one.xhtml", "two.xhtml")));
		}

		private XmlBookViewer[] Viewers()
		{
			// Only the MDI children that are chapter viewers, in the order MdiChildren gives.
			return mEditor.MdiChildren.OfType<XmlBookViewer>().ToArray();
		}

		private static BoxViewHostControl Host(Editor viewer)
		{
			// Takes the first control of the viewer's body as the host; the cast throws if it is
			// anything else.
			return (BoxViewHostControl)viewer.EditorBody.Controls[0];
		}

		private DataGridView Table()
		{
			// FindPane gives null once the Chapters pane is closed, so this throws then; call it
			// only while the pane is installed.
			return (DataGridView)((Control)mEditor.PaneDock.FindPane("Chapters").View).Controls[0];
		}

		private CommandContext Run(Editor editor, Command command, bool inUpdate)
		{
			// Calls OnCommand directly, without CommandRouter. With inUpdate true the command only
			// reports Enabled and Checked, as on an idle pass; with false it runs.
			CommandContext cc = new CommandContext(command, inUpdate);
			editor.OnCommand(cc);
			return cc;
		}

		/// Answers the next modal dialog, as a user would
		private static void Answer(DialogResult result)
		{
			// Must be armed before the call that opens the dialog, since that call blocks until
			// the dialog closes; the ticks then arrive through the dialog's own message loop.
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += delegate
			{
				// Every 300 ms it looks at the most recently opened form and waits until that form
				// is modal. Setting DialogResult on a modal form closes it, and ShowDialog returns
				// that result.
				Form dialog = System.Windows.Forms.Application.OpenForms[System.Windows.Forms.Application.OpenForms.Count - 1];
				if (!dialog.Modal) return;
				timer.Stop();
				dialog.DialogResult = result;
			};
			timer.Start();
		}

		/// The page counts of the jobs that the PDF printer writes since the given time
		private static int[] Printed(DateTime since, int jobs)
		{
			// Reads HOME, so Path.Combine throws if that variable is unset.
			string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
			// Polls up to 200 times at 300 ms, about a minute. On timeout the empty result makes
			// the caller's equality check fail instead of hanging.
			for (int i = 0; i < 200; i++)
			{
				// Only files written at or after since count, so earlier output in the folder is
				// ignored; they are ordered by write time to match the order of the jobs.
				string[] pdfs = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").Where(f => File.GetLastWriteTimeUtc(f) >= since).OrderBy(f => File.GetLastWriteTimeUtc(f)).ToArray() : new string[0];
				// A file counts as finished once it holds the %%EOF trailer, and every file must
				// be finished.
				if (pdfs.Length >= jobs && pdfs.All(f => File.ReadAllText(f).Contains("%%EOF")))
				{
					// Counts page objects: /Type /Page must be followed by a character other than
					// s, which leaves out the /Type /Pages tree nodes.
					return pdfs.Select(f => System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(f), @"/Type\s*/Page[^s]").Count).ToArray();
				}
				System.Threading.Thread.Sleep(300);
			}
			return new int[0];
		}

		[Fact]
		public void InitShowsMenusAndLoadsTheChaptersPane()
		{
			// Init alone, without Show or any book, must already set the title, the six top menus
			// and the Chapters pane.
			mEditor.Init();
			Assert.Equal("Book Viewer", mEditor.Text);
			Assert.Equal(new[] { "&File", "&Edit", "&View", "&Window", "&Debug", "&Help" }, mEditor.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
			Assert.IsType<ChaptersPaneView>(mEditor.PaneDock.FindPane("Chapters").View);
		}

		[Fact]
		public void PrintPrintsEveryPageOfTheOpenChapter()
		{
			Start();
			// 120 paragraphs give 120 text lines; at 50 lines a page that is (120 + 49) / 50 = 3
			// pages.
			string[] lines = Enumerable.Range(1, 120).Select(i => "Line " + i).ToArray();
			mEditor.Open(new Url(Chapter("long.xhtml", lines)));
			XmlBookViewer viewer = Viewers().Single(v => v.CurrentUrl.Name == "long.xhtml");
			// Taken before printing, so Printed ignores older PDFs.
			DateTime before = DateTime.UtcNow;
			Answer(DialogResult.OK);
			// CommandRouter finds the viewer itself as the nearest editor, so the viewer handles
			// the print.
			Assert.True(CommandRouter.TryInvoke(viewer, viewer, new FilePrintCommand()));
			Assert.Equal(new[] { 3 }, Printed(before, 1));
		}

		[Fact]
		public void OpenShowsTheBooksFirstChapter()
		{
			Start();
			Assert.Equal(new[] { "First chapter", "It has two lines" }, Host(Viewers().Single()).BoxView.Lines);
			Assert.Equal("Chapter Viewer", Viewers().Single().Text);

			OpenFileDialog dlg = new OpenFileDialog();
			// InitOpenFileDialog is protected, hence the reflection call.
			typeof(XmlBookViewer).GetMethod("InitOpenFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Viewers().Single(), new object[] { dlg });
			// Filter holds description and pattern pairs separated by |, and FilterIndex counts
			// from 1, so the patterns of the selected entry sit at 2 * FilterIndex - 1; with
			// FilterIndex 2 that is part 3.
			Assert.Equal(new[] { "*.htm", "*.html", "*.xhtml" }, dlg.Filter.Split('|')[2 * dlg.FilterIndex - 1].Split(';'));
		}

		[Fact]
		public void OpenOpensAViewerOnlyForAChapterOrAnXmlFile()
		{
			mEditor.Init();
			mEditor.Show();
			// An empty book opens no viewer, and neither does a file that does not load as XML,
			// while any XML file opens one.
			mEditor.Open(new Url(Book("empty.mcbook")));
			Assert.Empty(Viewers());
			File.WriteAllText(Path.Combine(mFolder, "notes.txt"), "not < xml");
			mEditor.Open(new Url(Path.Combine(mFolder, "notes.txt")));
			Assert.Empty(Viewers());
			mEditor.Open(new Url(Chapter("plain.xml", "Plain")));
			Assert.Equal("plain.xml", Viewers().Single().CurrentUrl.Name);
		}

		[Fact]
		public void OpeningAnOpenChapterReopensItsViewerAndSelectsTheFoundText()
		{
			Start();
			Url again = new Url(Path.Combine(mFolder, "one.xhtml"));
			// FindSelection(6, 7) covers "chapter" in "First chapter", since "First " is six
			// characters long.
			again.Tag = new FindSelection(6, 7);
			// Opening the chapter that is already open must reuse its viewer, as the Single call
			// checks, and apply the selection carried in the url's Tag.
			CommandRouter.TryInvoke(mEditor, mEditor, new FileOpenThisFileCommand(again));
			Assert.Equal("chapter", Host(Viewers().Single()).BoxView.SelectedText);

			Url other = new Url(Path.Combine(mFolder, "two.xhtml"));
			other.Tag = new FindSelection(0, 6);
			mEditor.Open(other);
			// == compares references, so this finds the viewer only if it keeps the very Url
			// object passed to Open.
			Assert.Equal("Second", Host(Viewers().Single(v => v.CurrentUrl == other)).BoxView.SelectedText);
		}

		[Fact]
		public void IdleShowsAChapterChangedOnDisk()
		{
			Start();
			string path = Chapter("one.xhtml", "Changed");
			// The write time is pushed a minute ahead so it differs from the time recorded at
			// load, even where file times are coarse.
			File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
			// Called on the root editor, the idle pass also reaches each MDI child editor, and the
			// viewer has to pick up the change there.
			mEditor.OnEditorIdle(EventArgs.Empty);
			Assert.Equal(new[] { "Changed" }, Host(Viewers().Single()).BoxView.Lines);
		}

		[Fact]
		public void BookDocumentReloadsAndSaves()
		{
			string path = Book("book.mcbook", "one.xhtml");
			XmlBookDocument book = new XmlBookDocument();
			book.Load(new Url(path));
			Assert.True(book.IsUpToDate());

			// Rewriting the book and moving its write time ahead makes IsUpToDate false until
			// AutoReload reads the book again.
			Book("book.mcbook", "one.xhtml", "two.xhtml");
			File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
			Assert.False(book.IsUpToDate());
			book.AutoReload();
			Assert.Equal(new[] { "one.xhtml", "two.xhtml" }, book.Chapters.Select(c => c.Name));

			Directory.CreateDirectory(Path.Combine(mFolder, "copy"));
			// Saving to a new url and then calling Save with no argument must write to that new
			// location. The reloaded copy resolves its links against the copy folder, so the links
			// are kept relative.
			book.Save(new Url(Path.Combine(mFolder, "copy", "saved.mcbook")));
			book.Save();
			XmlBookDocument saved = new XmlBookDocument();
			saved.Load(book.SourceUrl);
			Assert.Equal(Path.Combine(mFolder, "copy", "two.xhtml"), saved.Chapters[1].ToFileSystemPath());
			Assert.True(saved.IsUpToDate());
		}

		[Fact]
		public void BookChaptersAreLinkedChapterElementsResolvedAgainstTheBook()
		{
			string path = Path.Combine(mFolder, "book.mcbook");
			// Only the last element counts: a Chapter with no Link, a Chapter with an empty Link,
			// a Part element and a comment are all skipped, and the link is resolved against the
			// book's folder.
			File.WriteAllText(path, "<TorbeTraBook><Chapter/><Chapter Link=''/><Part Link='x.xhtml'/><!-- c --><Chapter Link='sub/a.xhtml'/></TorbeTraBook>");
			XmlBookDocument book = new XmlBookDocument();
			book.Load(new Url(path));
			Assert.Equal(Path.Combine(mFolder, "sub", "a.xhtml"), book.Chapters.Single().ToFileSystemPath());
			// A book whose file is gone still reports being up to date.
			File.Delete(path);
			Assert.True(book.IsUpToDate());
		}

		[Fact]
		public void OptionsChangedReloadsTheViewersSettingsFromItsRegistry()
		{
			Start();
			XmlBookViewer viewer = Viewers().Single();
			// Any object will do as the registry, since the checks compare references.
			viewer.Registry = new object();
			viewer.OnAllOptionsChanged(EventArgs.Empty);
			Assert.Same(viewer.Registry, Host(viewer).ViewSettings.Registry);
			Assert.Same(viewer.Registry, Host(viewer).LayoutSettings.Registry);
		}

		[Fact]
		public void ChaptersPaneListsTheOpenBook()
		{
			mEditor.Init();
			// The grid fills on idle passes, not on Open, so each check follows an OnEditorIdle;
			// before any book it has no rows.
			mEditor.OnEditorIdle(EventArgs.Empty);
			Assert.Equal(0, Table().Rows.Count);
			Start();
			mEditor.OnEditorIdle(EventArgs.Empty);
			Assert.Equal(new object[] { "one.xhtml", "two.xhtml" }, Table().Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
			// Opening another book replaces the list rather than adding to it, leaving one row.
			mEditor.Open(new Url(Book("other.mcbook", "two.xhtml")));
			mEditor.OnEditorIdle(EventArgs.Empty);
			Assert.Equal(1, Table().Rows.Count);
		}

		[Fact]
		public void ChaptersPaneFollowsTheRootEditorsBook()
		{
			Start();
			ChaptersPaneView view = new ChaptersPaneView();
			// A second ChaptersPaneView placed inside a viewer rather than the root must still
			// list the root editor's book, with the same rows as the main pane.
			Viewers().Single().EditorBody.Controls.Add(view);
			view.InitiateUpdate();
			mEditor.OnEditorIdle(EventArgs.Empty);
			Assert.Equal(Table().Rows.Count, ((DataGridView)view.Controls[0]).Rows.Count);
		}

		[Fact]
		public void DoubleClickingAChapterOpensIt()
		{
			Start();
			mEditor.OnEditorIdle(EventArgs.Empty);
			// Row 1 is two.xhtml. OnCellDoubleClick is protected, so it is raised through
			// reflection for column 0 of that row.
			Table().Rows[1].Selected = true;
			typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Table(), new object[] { new DataGridViewCellEventArgs(0, 1) });
			// Sorted, since the order of MdiChildren is not what is checked.
			Assert.Equal(new[] { "one.xhtml", "two.xhtml" }, Viewers().Select(v => v.CurrentUrl.Name).OrderBy(n => n));
		}

		[Fact]
		public void ViewChaptersReopensAClosedPane()
		{
			Start();
			Assert.True(Run(mEditor, new ViewOpenChaptersPaneCommand(), true).Checked);
			Pane pane = mEditor.PaneDock.FindPane("Chapters");
			// Clicks the close button inside the pane's title bar label, which removes the pane
			// from its parent.
			pane.Controls.OfType<Label>().Single().Controls.OfType<Button>().Single().PerformClick();
			Assert.Null(mEditor.PaneDock.FindPane("Chapters"));
			Assert.False(Run(mEditor, new ViewOpenChaptersPaneCommand(), true).Checked);

			// Running the command for real installs the pane again, and the next idle pass fills
			// it with the book's two chapters.
			Run(mEditor, new ViewOpenChaptersPaneCommand(), false);
			mEditor.OnEditorIdle(EventArgs.Empty);
			Assert.Equal(2, Table().Rows.Count);
			Assert.True(Run(mEditor, new ViewOpenChaptersPaneCommand(), true).Checked);
		}

		[Fact]
		public void DialogFormHasOkAndItsViewersTakeThePrimaryIcon()
		{
			// Modal and the icon are set before Start, so Init builds the dialog's File menu and
			// tool strip, and the viewer is created with both in force and must take the main
			// window's icon.
			mEditor.Modal = true;
			mEditor.Icon = System.Drawing.SystemIcons.Question;
			Start();
			ToolStripMenuItem file = (ToolStripMenuItem)mEditor.MainMenuStrip.Items[0];
			Assert.Equal(new[] { "OK" }, file.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
			ToolStrip strip = mEditor.Controls.OfType<ToolStrip>().Single(t => !(t is MenuStrip));
			Assert.Equal(new[] { "OK", "Chapters", "Print All" }, strip.Items.OfType<ToolStripButton>().Select(i => i.Text));
			Assert.Same(mEditor.Icon, Viewers().Single().Icon);

			// ShowDialog throws for a form that is already visible, hence the Hide.
			mEditor.Hide();
			Timer ok = new Timer();
			// Clicking OK on the File menu must set DialogResult and end the dialog; the timer
			// ticks once ShowDialog's message loop runs.
			ok.Tick += delegate { ok.Stop(); file.DropDownItems[0].PerformClick(); };
			ok.Start();
			Assert.Equal(DialogResult.OK, mEditor.ShowDialog());
		}

		[Fact]
		public void PrintAllPrintsXmlAndOtherChapters()
		{
			Start();
			// one.xhtml has two text lines, one page; notes.txt has 60 lines, (60 + 49) / 50 = 2
			// pages. So the two jobs, in write order, hold 1 and 2 pages.
			File.WriteAllLines(Path.Combine(mFolder, "notes.txt"), Enumerable.Range(1, 60).Select(i => "Note " + i));
			mEditor.Open(new Url(Book("mixed.mcbook", "one.xhtml", "notes.txt")));
			DateTime before = DateTime.UtcNow;
			Answer(DialogResult.OK);
			CommandContext cc = Run(mEditor, new FilePrintAllCommand(), false);
			Assert.False(cc.Aborted);
			// The printer settings chosen in the dialog are kept on the editor.
			Assert.NotNull(mEditor.PrinterSettings);
			Assert.Equal(new[] { 1, 2 }, Printed(before, 2));
		}

		[Fact]
		public void PrintAllNeedsChaptersThatItCanPrint()
		{
			mEditor.Init();
			// With no book, and with a book that has no chapters, Print All reports itself
			// disabled.
			Assert.False(Run(mEditor, new FilePrintAllCommand(), true).Enabled);
			mEditor.Open(new Url(Book("empty.mcbook")));
			Assert.False(Run(mEditor, new FilePrintAllCommand(), true).Enabled);

			foreach (string kind in new[] { "PDF", "XPS" })
			{
				// A book holding a PDF or XPS chapter beside an XML one aborts, and the alert text
				// names the kind.
				mEditor.Open(new Url(Book("mixed.mcbook", "one.xhtml", "manual." + kind.ToLower())));
				Answer(DialogResult.OK);
				Assert.True(Run(mEditor, new FilePrintAllCommand(), false).Aborted);
				Assert.Contains(kind, mEditor.UA.Text);
			}

			mEditor.Open(new Url(Book("book.mcbook", "one.xhtml")));
			// Cancelling the print dialog also marks the command aborted.
			Answer(DialogResult.Cancel);
			Assert.True(Run(mEditor, new FilePrintAllCommand(), false).Aborted);
		}
	}
}
