/*
 * Shows the chapters of the current XmlBookDocument as a single-column, read-only grid and opens a
 * chapter when its row is double-clicked. InitiateUpdate asks the editor for its current project,
 * falling back to the root editor's project, and calls LoadBook only when that book object differs
 * from the one already shown. LoadBook stores each chapter IUrl in its row's Tag, and the
 * double-click handler reads it back to route a FileOpenThisFileCommand. The mInLoad flag links
 * the two.
 */
using System.Windows.Forms;
using System.ComponentModel;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlBookViewerKit
{
    public class ChaptersPaneView : PaneView, IUIUpdateConsumer
    {
        #region Implementation
        private CustomDataGridView mTable;

        private XmlBookDocument mBook;

		/// <summary>
		/// True only while LoadBook rebuilds the rows, so double-clicks during that time are
		/// ignored.
		/// </summary>
		private bool mInLoad;

        public ChaptersPaneView()
        {
            HelpSystemCSHID = "Chapters_Window";

			this.SuspendLayout();

			this.MinimumSize = new System.Drawing.Size(200,200);

            mTable = new CustomDataGridView();
            mTable.Dock = DockStyle.Fill;
            this.Controls.Add(mTable);

			// Some props from TocView.. maybe not all of these are relevent 
			// 
			mTable.MultiSelect = false;
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToResizeRows = false;
			mTable.RowHeadersVisible = false; 

			// 
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mTable.CellDoubleClick += new DataGridViewCellEventHandler(mTable_CellDoubleClick);

			// Chapter
			//
			DataGridViewTextBoxColumn chapterColumn = new DataGridViewTextBoxColumn();
			chapterColumn.Name = "Chapter";
			chapterColumn.HeaderText = "Chapter";
			chapterColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			chapterColumn.Resizable = DataGridViewTriState.True;
			chapterColumn.ReadOnly = true;
			chapterColumn.Width = 100;
			mTable.Columns.Add(chapterColumn);

			// Filler 
			//
			DataGridViewTextBoxColumn fillerColumn = new DataGridViewTextBoxColumn();
			fillerColumn.Name = "Filler";
			fillerColumn.HeaderText = "";
			fillerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			fillerColumn.Resizable = DataGridViewTriState.NotSet;				// Although it fills out the 'fill', it can't be resized
			fillerColumn.ReadOnly = true;
			mTable.Columns.Add(fillerColumn);

			this.ResumeLayout();
        }

		//
		// set file with file list index
		//
		private void mTable_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (mInLoad) return;

			// MultiSelect is off and selection is by full row, so at most one row is selected and
			// at most one open command is routed.
			foreach (DataGridViewRow row in mTable.SelectedRows)
			{
				// Tag was set to the chapter IUrl by LoadBook; if the Tag is not an IUrl, url is
				// null.
				IUrl url = row.Tag as IUrl;
				
				CommandRouter.TryInvoke(this, this, new FileOpenThisFileCommand(url));
			}
		}

		#endregion
		
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Operations
        /// <summary>
        /// Called as the pane is being closed
        /// </summary>
        /// 
        public override bool PerformClose()
        {
            return base.PerformClose();
        }

		public override void SelectPrimary()
		{
			if (mTable.Enabled)
			{
				mTable.Select();
			}
			else
			{
				Focus();	
			}
			
		}
		#endregion

		#region -=-=-=-=-=-=-=- IUIUpdateConsumer Members -=-=-=-=-=-=-=-
		public void InitiateUpdate()
		{
			XmlBookDocument newBook = CommandRouter.FindEditor(this).GetCurrentProject() as XmlBookDocument;
			if(newBook == null) newBook = CommandRouter.FindEditor(this).RootEditor.GetCurrentProject() as XmlBookDocument;
			// This is a reference comparison, so the same book object does not rebuild the grid. A
			// null book still reaches LoadBook, which then only clears the rows.
			if(newBook != mBook)
			{
				mBook = newBook;
				LoadBook();
			}
		}
		#endregion-=-=-=-=-=-=-=- IUIUpdateConsumer Members -=-=-=-=-=-=-=-
		


		protected void LoadBook()
		{
			mInLoad = true;

			try
			{
				mTable.Rows.Clear();

				if (mBook != null)
				{
					foreach(IUrl chapter in mBook.Chapters)
					{
						// Rows.Add returns the new row's index, which is used to attach the
						// chapter IUrl for the double-click handler.
						int ndx = mTable.Rows.Add(new object[] { chapter.Name});
						mTable.Rows[ndx].Tag = chapter;
					}
				}
			}
			finally
			{
				// This runs in finally, so the flag is cleared even if adding rows throws.
				mInLoad = false;
			}
		}
    }
}
