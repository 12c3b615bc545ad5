/*
 * Lets a left click on a cell or row header select whole rows, with Ctrl toggling and Shift ranges
 * when AllowMutliSelect is true. Clicks on a bool column first pass through an edit on that cell
 * and the base handler.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace Galsato.Mark.Ellatec.Plugins.SongBrowserPlugin
{
	public class MyDataGrid : System.Windows.Forms.DataGrid
	{
		private bool allowMultiSelect = false;

		[System.ComponentModel.BrowsableAttribute(true)]
		public bool AllowMutliSelect
		{
			get{return this.allowMultiSelect;}
			set{this.allowMultiSelect = value;}
		}
		private int oldSelectedRow = -1;
		private System.ComponentModel.Container components = null;

		public MyDataGrid()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		protected override void OnMouseDown( System.Windows.Forms.MouseEventArgs e )
		{
			try{
				if(e.Button == System.Windows.Forms.MouseButtons.Left){
					HitTestInfo h = this.HitTest(new Point(e.X,e.Y));
					switch(h.Type)
					{
						case System.Windows.Forms.DataGrid.HitTestType.Cell:
						case System.Windows.Forms.DataGrid.HitTestType.RowHeader:
							if(h.Column>-1){
								// Assumes at least one table style exists.
								DataGridTableStyle tableStyle =
									TableStyles[0];
								DataGridColumnStyle columnStyle =
									tableStyle.GridColumnStyles[h.Column];
								// Only an exact DataGridBoolColumn gets the edit cycle and base
								// handling.
								if(columnStyle.GetType() ==
									typeof(System.Windows.Forms.DataGridBoolColumn)){
									this.Select(h.Row);
									tableStyle.BeginEdit(columnStyle, h.Row);
									tableStyle.EndEdit(columnStyle, h.Row, true);
									base.OnMouseDown (e);
								}
							}
							// Unless multi-select with Ctrl applies, all selected rows are cleared
							// first, so one row or range remains.
							if(!this.allowMultiSelect || Control.ModifierKeys!=Keys.Control){
								int numOfRows;
								// The source must be a DataView or DataTable; any other type
								// throws into the catch.
								if(this.DataSource.GetType().FullName=="System.Data.DataView")
									numOfRows = ((DataView)this.DataSource).Count;
								else
									numOfRows = ((DataTable)this.DataSource).Rows.Count;
								for(int i=0;i<numOfRows;i++){
									if(this.IsSelected(i)){
                                        this.UnSelect(i);
									}
								}
							}
							this.CurrentCell = new DataGridCell(h.Row,0);
							// Shift extends from the row of the last plain or Ctrl click; the
							// anchor is not moved, so repeated Shift clicks share it. With no
							// anchor yet, a Shift click selects its row as a plain click does.
							if(this.allowMultiSelect && Control.ModifierKeys==Keys.Shift && this.oldSelectedRow > -1)
								if(h.Row > this.oldSelectedRow)
									for(int i=this.oldSelectedRow;i<=h.Row;i++)
										this.Select(i);
								else
									for(int i=h.Row;i<=this.oldSelectedRow;i++)
										this.Select(i);
							else{
								// Ctrl on a selected row deselects it; otherwise the row is
								// selected. Both reset the Shift anchor.
								if(Control.ModifierKeys==Keys.Control && this.IsSelected(h.Row))
									UnSelect(h.Row);
								else
									this.Select(h.Row);
								this.oldSelectedRow = h.Row;
							}
							// Return skips the base handler for handled clicks.
							return;
					}
				}
			}catch(Exception ex){
				// Errors are shown as a message box, then the click falls through to the base
				// handler.
				MessageBox.Show(ex.Message);
			}
			base.OnMouseDown (e);
		}
	}
}
