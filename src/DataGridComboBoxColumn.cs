/*
 * Shows a lookup DataView's display text in DataGrid cells and edits them with one hidden
 * drop-down ComboBox bound to that view. Edit hides the base text box, lays the shared combo over
 * whichever cell is being edited and selects the row's raw value. A user's choice tells the grid
 * editing began, and Commit writes the chosen value back; Abort only hides the combo.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace simple_todolist
{
	/// <summary>
	/// コンボボックスで選ぶDataGrid欄
	/// </summary>
	public class DataGridComboBoxColumn : DataGridTextBoxColumn
	{
		private ComboBox combo;								//	編集用コンボボックス

		public DataGridComboBoxColumn(DataView list, string displayMember, string valueMember)
		{
			combo = new ComboBox();
			// DropDownList allows only list entries, so SelectedValue is a list value or null.
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.DataSource = list;
			combo.DisplayMember = displayMember;
			combo.ValueMember = valueMember;
			combo.Visible = false;
			// SelectionChangeCommitted fires on user choices, not when Edit sets SelectedValue in
			// code.
			combo.SelectionChangeCommitted += new EventHandler(this.changed);
		}

		//	値に対応する表示文字列
		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			object value = base.GetColumnValueAtRow(source, rowNum);
			foreach(DataRowView row in (DataView)combo.DataSource)
			{
				// Equals on boxed values needs matching types: a boxed int 2 never equals a boxed
				// long 2, and such a value falls through to the raw value.
				if(row[combo.ValueMember].Equals(value))	return row[combo.DisplayMember];
			}
			return value;
		}

		//	セルの編集開始
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, displayText, cellIsVisible);
			this.TextBox.Visible = false;
			combo.Parent = this.TextBox.Parent;
			combo.BindingContext = combo.Parent.BindingContext;
			combo.Bounds = bounds;
			// The base getter yields the stored value; the override would return display text.
			combo.SelectedValue = base.GetColumnValueAtRow(source, rowNum);
			combo.Visible = cellIsVisible && !readOnly;
			combo.BringToFront();
			combo.Focus();
		}

		//	選んだ値を行に書き戻す
		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if(combo.Visible)
			{
				combo.Visible = false;
				// Nothing selected leaves the row unchanged, yet the commit still reports success.
				if(combo.SelectedValue != null)	SetColumnValueAtRow(dataSource, rowNum, combo.SelectedValue);
			}
			return true;
		}

		//	編集の取り消し
		protected override void Abort(int rowNum)
		{
			combo.Visible = false;
			base.Abort(rowNum);
		}

		//	選択の変更をDataGridに通知
		private void changed(object sender, EventArgs e)
		{
			ColumnStartedEditing(combo);
		}
	}
}
