/*
 * Shows a large result set through a paged N49WindowedDataSet. An inner DataGridView displays the
 * rows currently loaded, while a separate vertical scroll bar gives the position in the whole
 * record set. Moving the bar calls the data set's GoTo; the data set's OnScroll event moves the
 * bar back to its Index, and OnNumRowsChanged resizes the bar's range. The Up and Down keys step
 * the data set with MoveNext and MovePrevious instead of moving the grid's selection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Diagnostics;


namespace DorleBex {
	public class WindowedGrid : System.Windows.Forms.UserControl {

		#region UserMembers

		/// <summary>
		/// The inner grid only scrolls horizontally; vertical movement goes through vScrollBar.
		/// </summary>
		private WindowedDataGridView mGrid = new WindowedDataGridView();
        private VScrollBar vScrollBar;
		private System.ComponentModel.IContainer components = null;
		#endregion //UserMembers

		#region Events

			/// <summary>
			/// Handlers are attached to the inner grid, so the sender they receive is that grid,
			/// not this control.
			/// </summary>
			public event DataGridViewCellEventHandler CellDoubleClick {
				add {
					mGrid.CellDoubleClick += value;
				}
				remove {
					mGrid.CellDoubleClick -= value;
				}
			}


			public event DataGridViewCellMouseEventHandler CellMouseDoubleClick {
				add {
					mGrid.CellMouseDoubleClick += value;
				}
				remove {
					mGrid.CellMouseDoubleClick -= value;
				}
			}


			public event DataGridViewCellEventHandler CellValueChanged {
				add {
					mGrid.CellValueChanged += value;
				}
				remove {
					mGrid.CellValueChanged -= value;
				}
			}


			public event DataGridViewCellFormattingEventHandler CellFormatting {
				add {
					mGrid.CellFormatting += value;
				}
				remove {
					mGrid.CellFormatting -= value;
				}
			}


			public event KeyPressEventHandler GridKeyPressed {
				add {
					mGrid.GridKeyPressed += value;
				}
				remove {
					mGrid.GridKeyPressed -= value;
				}
			}
		#endregion //Events

		#region Indexers

        /// <summary>
        /// Hands callers the inner grid itself, for example where an API needs a DataGridView.
        /// </summary>
        public static implicit operator DataGridView(WindowedGrid grd) {
            return grd.mGrid;
        }
		#endregion //Indexers

		#region Accessors

        public DataGridViewRow CurrentRow {
            get { return mGrid.CurrentRow; }
        }


        public DataGridViewColumnCollection Columns {
            get { return mGrid.Columns; }
        }


        public bool AutoGenerateColumns {
            get { return mGrid.AutoGenerateColumns; }
            set { mGrid.AutoGenerateColumns = value; }
        }


        public DataGridViewSelectionMode SelectionMode {
            get { return mGrid.SelectionMode; }
            set { mGrid.SelectionMode = value; }
        }


        public bool AllowUserToResizeRows {
            get { return mGrid.AllowUserToResizeRows; }
            set { mGrid.AllowUserToResizeRows = value; }
        }


        public bool AllowUserToDeleteRows {
            get { return mGrid.AllowUserToDeleteRows; }
            set { mGrid.AllowUserToDeleteRows = value; }
        }


        public bool AllowUserToAddRows {
            get { return mGrid.AllowUserToAddRows; }
            set { mGrid.AllowUserToAddRows = value; }
        }


        public bool ReadOnly {
            get { return mGrid.ReadOnly; }
            set { mGrid.ReadOnly = value; }
        }

        public bool RowHeadersVisible {
            get { return mGrid.RowHeadersVisible; }
            set { mGrid.RowHeadersVisible = value; }
        }

        /// <summary>
        /// Assigning a non-null data set moves the bar to one less than its Index, floored at
        /// Minimum (Index 5 gives 4, Index 0 gives 0), and subscribes to its OnScroll. Assigning
        /// null leaves the inner grid's previous binding displayed.
        /// </summary>
        public N49WindowedDataSet DataSource {
			get { return mGrid.DataSource; }
			set {
				mGrid.DataSource = value;
				if (value != null) {
					int row = mGrid.DataSource.Index;
					vScrollBar.Value = Math.Max(row - 1, vScrollBar.Minimum);
					mGrid.DataSource.OnScroll += new EventHandler(DataSource_OnScroll);
				}
			}
		}


		/// <summary>
		/// Index of the first selected row within the loaded window, or -1 when nothing is
		/// selected.
		/// </summary>
		public int RowIndex {
			get {
				if (mGrid.SelectedRows == null || mGrid.SelectedRows.Count == 0) {
					return -1;
				}
				return mGrid.SelectedRows[0].Index;
			}
		}


		public DataGridViewRowCollection Rows {
			get { return mGrid.Rows; }
		}

        /// <summary>
        /// Force End Edit Events on underlying grid
        /// </summary>
        /// <returns></returns>
        public bool EndEdit() {
            return mGrid.EndEdit();
        }

        /// <summary>
		/// Returns the cell in the correct column, converts from 
		/// vScroll coords to grid coordinates
		/// </summary>
		/// <param name="columnIndex">Column index</param>
		/// <param name="rowIndex">vScroll index</param>
		/// <returns>Cell object found in grid</returns>
		public DataGridViewCell this[int columnIndex, int rowIndex] {
			get {
				// rowIndex is passed to the inner grid unchanged, so it counts rows of the
				// displayed window.
				return mGrid[columnIndex, rowIndex];
			}
		}

        public DataGridViewCell this[string columnIndex, int rowIndex] {
            get {
                return mGrid.Rows[rowIndex].Cells[columnIndex];
            }
        }

		/// <summary>
		/// Number of rows per page actually being displayed
		/// </summary>
		public int RowCount {
			get {
				return mGrid.RowCount;
			}
		}

		#endregion //Accessors

		#region CustomControlMethods

		public WindowedGrid() {
			// InitializeComponent must run first, because it creates vScrollBar, which the rest of
			// the constructor uses.
			InitializeComponent();
			(mGrid as System.ComponentModel.ISupportInitialize).BeginInit();

			this.SuspendLayout();

			mGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			mGrid.Location = new System.Drawing.Point(0, 0);
			mGrid.Name = "dataGridView1";
			// The grid starts at the control's size and, anchored on all four sides, follows later
			// resizes.
			mGrid.Size = this.Size;
			mGrid.TabIndex = 0;
            mGrid.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            mGrid.ScrollBars = ScrollBars.Horizontal;
            mGrid.MultiSelect = false;
            mGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mGrid.BackgroundColor = Color.White;
			this.Controls.Add(mGrid);

			(mGrid as System.ComponentModel.ISupportInitialize).EndInit();
			this.ResumeLayout(false);

            // The designer leaves the bar hidden, so it is shown here. OnResize places it before
            // the grid is narrowed by the bar's width, so the bar is not covered.
            vScrollBar.Visible = true;
            OnResize(EventArgs.Empty);
			((DataGridView)mGrid).Width = ((DataGridView)mGrid).Width - vScrollBar.Width;

			// Subscribed after setup, so the handler, which reads mGrid.DataSource, only fires for
			// data sets assigned later.
			mGrid.DataSourceChanged += new EventHandler(mGrid_DataSourceChanged);
		}


		/// <summary>
		/// Raised when the inner grid's binding changes. WindowedDataGridView.DataSource stores the
		/// data set before that binding changes, so mGrid.DataSource is non-null here.
		/// </summary>
		void mGrid_DataSourceChanged(object sender, EventArgs e) {
			vScrollBar.Maximum = mGrid.DataSource.RecordCount;
			// A user can only reach Maximum - LargeChange + 1, so LargeChange - 1 is added. With
			// 100 records and a LargeChange of 10, Maximum is 109 and the last reachable Value is
			// 100.
			vScrollBar.Maximum += vScrollBar.LargeChange - 1;
            mGrid.DataSource.OnNumRowsChanged += new NumRowsChanged(DataSource_OnNumRowsChanged);
		}


		private Cursor mOldCursor = Cursors.Default;


		/// <summary>
		/// Restores the cursor saved in mOldCursor.
		/// </summary>
		private void DataSource_PagingComplete(object sender, int Index) {
			Cursor = mOldCursor;
		}


		private void DataSource_OnNumRowsChanged(object sender, long NumRows) {
			// A Value past the new row count is reset to Minimum before the range shrinks. For
			// example, Value 80 with NumRows 50 goes to 0, and Maximum becomes 50 + LargeChange -
			// 1.
			if (vScrollBar.Value > NumRows) {
				vScrollBar.Value = vScrollBar.Minimum;
			}
			vScrollBar.Maximum = (int)NumRows;
			vScrollBar.Maximum += vScrollBar.LargeChange - 1;
		}

        protected override void OnResize(EventArgs e) {
			 base.OnResize(e);
            // Pins the bar to the full height of the right edge, with its left side at the client
            // width minus the bar's own width.
            vScrollBar.Top = 0;
			vScrollBar.Height = ClientRectangle.Bottom - ClientRectangle.Top;
			vScrollBar.Left = ClientRectangle.Right - (vScrollBar.ClientRectangle.Right - vScrollBar.ClientRectangle.Left);
		}

		
		private void DataSource_OnScroll(object sender, EventArgs e) {
			// Setting Value in code does not raise the Scroll event, so this does not loop back
			// into GoTo. DoEvents lets the bar repaint while paging continues.
			vScrollBar.Value = Math.Max(mGrid.DataSource.Index, 0);
			System.Windows.Forms.Application.DoEvents();
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e) {
			// ThumbTrack and EndScroll are ignored, so dragging the thumb navigates only when it
			// is released (ThumbPosition).
			switch (e.Type) {
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.SmallIncrement:
				case ScrollEventType.LargeDecrement:
				case ScrollEventType.LargeIncrement:
				case ScrollEventType.ThumbPosition:
				case ScrollEventType.First:
				case ScrollEventType.Last:
                    if (mGrid.DataSource != null) {
                        // When GoTo returns false, the wait cursor is set for one DoEvents pass
                        // and then the previous cursor is restored.
                        if (!mGrid.DataSource.GoTo(vScrollBar.Value)) {
                            mOldCursor = Cursor;
                            Cursor = Cursors.WaitCursor;
                            Application.DoEvents();
                            Cursor = mOldCursor;
                        }
                    }
					break;
			}
		}

		#endregion //Methods

		#region Generated_Code

		/// <summary>
		/// Disposes the designer components; mGrid and vScrollBar are in Controls and are disposed
		/// with the control by the base call.
		/// </summary>
		protected override void Dispose(bool disposing) {

			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		
		#region Windows_Form_Designer_generated_code

		/// <summary>
		/// THIS SECTION OF CODE IS AUTO-GENERATED
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // vScrollBar
            // 
            this.vScrollBar.Location = new System.Drawing.Point(558, 63);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(20, 218);
            this.vScrollBar.TabIndex = 0;
            this.vScrollBar.Visible = false;
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
            // 
            // WindowedGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vScrollBar);
            this.Name = "WindowedGrid";
            this.Size = new System.Drawing.Size(664, 329);
            this.ResumeLayout(false);

		}
		#endregion //Windows_Form_Designer_generated_code

		#region InternalClasses

		/// <summary>
		/// Abstracts directly from the DataGridView in order to provide
		/// proper bindings for the WindowedDataSet
		/// </summary>
		private class WindowedDataGridView : DataGridView {

			#region UserMembers
			N49WindowedDataSet mDataSet;

			/// <summary>
			/// Returns -1 when no data set is bound.
			/// </summary>
			private long WindowSize {
				get {
					if (mDataSet == null) {
						return -1;
					}
					return mDataSet.WindowSize;
				}
			}
			#endregion //UserMembers

			#region Events


            public event KeyPressEventHandler GridKeyPressed;
			#endregion //Events

			#region Indexers


			#endregion //Indexers

			#region Accessors


			/// <summary>
			/// Hides DataGridView.DataSource with the windowed type. The value is stored before
			/// base.DataSource is set, because that assignment raises DataSourceChanged, whose
			/// handler reads it back.
			/// </summary>
			public N49WindowedDataSet DataSource {
				get {
					return mDataSet;
				}
				set {
					// Checked only in debug builds and by exact type, so a subclass of either
					// allowed type would trip the assertion.
					Debug.Assert(value == null || value.GetType().Equals(typeof(N49BindingSource))
						|| value.GetType().Equals(typeof(N49WindowedDataSet)),
						"DataSet is unwindowed");

					mDataSet = value;
					if (mDataSet != null) {
						base.DataSource = mDataSet.DataSource;
					}
				}
			}


			#endregion //Accessors

			#region CustomControlMethods


			public WindowedDataGridView()
				: base() {
				// Defaults to single-line headers, no new-row line and no row headers; the outer
				// control's properties can change the last two.
				ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
                AllowUserToAddRows = false;
                RowHeadersVisible = false;
			}
			#endregion //CustomControlMethods

			#region Methods
			/// <summary>
			/// GridKeyPressed is raised for every key, carrying the key code without modifiers,
			/// converted to a char.
			/// </summary>
			protected override void OnKeyDown(KeyEventArgs e) {
				if (GridKeyPressed != null) {
					KeyPressEventArgs k = new KeyPressEventArgs(Convert.ToChar(e.KeyCode));
					GridKeyPressed(this, k);
				}
				// With no data set, Keys.None sends every key to the default branch.
				switch (DataSource == null ? Keys.None : e.KeyCode) {
					// Up and Down move the data set's current record and skip the grid's own
					// handling, so these keys do not move the grid's selection.
					case Keys.Down:
						DataSource.MoveNext();
						break;
					case Keys.Up:
						DataSource.MovePrevious();
						break;
					default:
						base.OnKeyDown(e);
						break;
				}
			}


			#endregion //Methods

		}
		#endregion //InternalClasses
		#endregion //Generated_Code
	}
}
