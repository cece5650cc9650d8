/*
 * Builds Form1 as the program does and drives it through menu clicks, handlers and private fields
 * reached by reflection. Each test gets a fresh random temp folder as current directory, so the
 * data.config and setting.config it writes or reads stay apart from other tests. Dispose moves out
 * of that folder and deletes it. start shows the form and pumps messages so startup handlers run
 * before any assertion, and click pumps again after each PerformClick.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace simple_todolist
{
	/// <summary>
	/// Form1 をプログラムと同じ組み立てで動かすテスト
	/// </summary>
	public class Form1Tests : IDisposable
	{
		/// <summary>
		/// Random per test-class instance, so parallel or repeated runs never share files.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());	//	作業フォルダ

		public Form1Tests()
		{
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
		}

		public void Dispose()
		{
			// Leaves the folder before deleting it, so the process no longer sits inside it.
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(dir, true);
		}

		//	フォームを作って表示
		private static Form1 start()
		{
			Form1 form = new Form1();
			form.Show();
			Application.DoEvents();
			return form;
		}

		//	非公開フィールド
		private static T get<T>(Form1 form, string name)
		{
			// A wrong name makes GetField return null and throws here; a wrong T throws
			// InvalidCastException.
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		//	メニューをクリック
		private static void click(Form1 form, string name)
		{
			get<MenuItem>(form, name).PerformClick();
			Application.DoEvents();
		}

		[Fact]
		public void StartRestoresTasksAndSettings()
		{
			element saved = new element();
			// Values follow element's column order: check, priority, text, dow, condition.
			saved.ele.Rows.Add(new object[] {false, 0, "買い物", 2, 1});
			saved.WriteXml("data.config");
			// The file has no opacity_value, so the 0.8 asserted below comes from the Settings
			// default.
			File.WriteAllText("setting.config", "<Settings><size><Width>500</Width><Height>300</Height></size><opacity_mode>true</opacity_mode><topmost>true</topmost><priority>false</priority><dow>true</dow></Settings>");

			Form1 form = start();
			DataTable ele = get<element>(form, "data").ele;
			Assert.Equal("買い物", ele.Rows[0]["text"]);
			Assert.Equal(2, ele.Rows[0]["dow"]);
			Assert.Equal(0.8, form.Opacity, 2);
			Assert.True(form.TopMost);
			// priority is false in the file, so this menu item must start unchecked.
			Assert.False(get<MenuItem>(form, "menuItem9").Checked);
			form.Dispose();
		}

		[Fact]
		public void QuitSavesTasksAndSettings()
		{
			Form1 form = start();
			get<element>(form, "data").ele.Rows.Add(new object[] {true, 1, "掃除", 4, 0});
			// Turns topmost on, then turns off the item checked at 218, then quits; the second
			// start must read both files back.
			click(form, "menuItem8");
			click(form, "menuItem11");
			click(form, "menuItem4");

			Form1 next = start();
			DataRow row = get<element>(next, "data").ele.Rows[0];
			Assert.Equal(new object[] {true, 1, "掃除", 4, 0}, row.ItemArray);
			Assert.True(next.TopMost);
			Assert.False(get<MenuItem>(next, "menuItem11").Checked);
			next.Dispose();
		}

		[Fact]
		public void QuitSavesTaskStillBeingAdded()
		{
			Form1 form = start();
			DataGrid grid = get<DataGrid>(form, "dataGrid1");
			CurrencyManager manager = (CurrencyManager)grid.BindingContext[grid.DataSource];
			// AddNew leaves a pending row; the test checks that quitting still writes it.
			manager.AddNew();
			((DataRowView)manager.Current)["text"] = "洗濯";
			//	Application.Run の外では Mono が Closing を二度送るので、最初の onclosing が書いたものを読む
			string written = null;
			form.Closing += delegate { if(written == null)	written = File.ReadAllText("data.config"); };
			click(form, "menuItem4");
			Assert.Contains("洗濯", written);
		}

		[Fact]
		public void ResizeKeepsSizeAndFitsDescription()
		{
			Form1 form = start();
			// A non-minimized window lets the Size assignment take effect.
			form.WindowState = FormWindowState.Normal;
			form.Size = new Size(600, 300);
			Application.DoEvents();
			Assert.Equal(form.Size, get<Size>(form, "size"));
			DataGrid grid = get<DataGrid>(form, "dataGrid1");
			GridColumnStylesCollection columns = grid.TableStyles[0].GridColumnStyles;
			int width = grid.TableStyles[0].RowHeaderWidth;
			foreach(DataGridColumnStyle column in columns)	width += column.Width;
			// Row header plus every column must fill the grid's client width exactly.
			Assert.Equal(grid.ClientSize.Width, width);
			int text = columns["text"].Width;
			click(form, "menuItem9");
			// After the click, the text column is expected to be exactly 30 pixels wider.
			Assert.Equal(text + 30, columns["text"].Width);
			form.Dispose();
		}

		[Fact]
		public void DayMenusListTodayThenAll()
		{
			Form1 form = start();
			DataTable ele = get<element>(form, "data").ele;
			// Shifts DayOfWeek so Monday is 0 and Sunday 6: Sunday (0) gives 6, Monday (1) gives
			// 0.
			int today = ((int)DateTime.Now.DayOfWeek + 6) % 7;
			ele.Rows.Add(new object[] {false, 2, "今日", today, 4});
			ele.Rows.Add(new object[] {false, 2, "明日", (today + 1) % 7, 4});
			click(form, "menuItem1");
			// Assert.Single fails unless the filter leaves exactly one row.
			Assert.Equal("今日", ((DataRowView)Assert.Single(ele.DefaultView))["text"]);
			Assert.True(get<Settings>(form, "setting").display_mode);
			click(form, "menuItem2");
			Assert.Equal(2, ele.DefaultView.Count);
			Assert.False(get<Settings>(form, "setting").display_mode);
			form.Dispose();
		}

		[Fact]
		public void MenusToggleOpacityTopMostAndColumns()
		{
			Form1 form = start();
			GridColumnStylesCollection columns = get<DataGrid>(form, "dataGrid1").TableStyles[0].GridColumnStyles;
			click(form, "menuItem7");
			Assert.Equal(0.8, form.Opacity, 2);
			click(form, "menuItem7");
			Assert.Equal(1.0, form.Opacity, 2);
			click(form, "menuItem8");
			Assert.True(form.TopMost);
			click(form, "menuItem8");
			Assert.False(form.TopMost);
			click(form, "menuItem9");
			click(form, "menuItem11");
			Assert.Equal(0, columns["priority"].Width);
			Assert.Equal(0, columns["dow"].Width);
			click(form, "menuItem9");
			click(form, "menuItem11");
			Assert.Equal(40, columns["priority"].Width);
			Assert.Equal(50, columns["dow"].Width);
			form.Dispose();
		}

		[Fact]
		public void TrayMenuShowsAndHidesAndCountsUrgentTasks()
		{
			//	起動直後と同じ最小化のまま「表示」を押す
			Form1 form = new Form1();
			DataTable ele = get<element>(form, "data").ele;
			ele.Rows.Add(new object[] {true, 0, "会議", 0, 0});
			ele.Rows.Add(new object[] {false, 1, "資料", 0, 0});
			ele.Rows.Add(new object[] {false, 1, "返信", 0, 0});
			MenuItem show = get<MenuItem>(form, "menuItem3");
			click(form, "menuItem3");
			Assert.True(form.Visible);
			Assert.Equal("隠す", show.Text);
			Assert.Equal("SimpleToDoList" + Environment.NewLine + " - 優先度が\"最高\"のタスクが1件あります。" + Environment.NewLine + " - 優先度が\"高\"のタスクが2件あります。", get<NotifyIcon>(form, "notifyIcon1").Text);
			click(form, "menuItem3");
			Assert.False(form.Visible);
			Assert.Equal("表示", show.Text);
			form.Dispose();
		}

		[Fact]
		public void TrayClickCountsUnfinishedUrgentTasks()
		{
			Form1 form = start();
			DataTable ele = get<element>(form, "data").ele;
			ele.Rows.Add(new object[] {true, 0, "会議", 0, 0});
			ele.Rows.Add(new object[] {false, 0, "資料", 0, 0});
			ele.Rows.Add(new object[] {true, 1, "返信", 0, 0});
			// notify_click is private, so it is invoked directly with a null sender.
			typeof(Form1).GetMethod("notify_click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] {null, EventArgs.Empty});
			// Two priority 0 rows give a count of 1, and the checked priority 1 row adds no "高"
			// line.
			Assert.Equal("SimpleToDoList" + Environment.NewLine + " - 優先度が\"最高\"のタスクが1件あります。", get<NotifyIcon>(form, "notifyIcon1").Text);
			form.Dispose();
		}

		[Fact]
		public void TooltipHoldsWholeDescription()
		{
			Form1 form = start();
			DataTable ele = get<element>(form, "data").ele;
			// 4 characters padded with dots to 120.
			string text = "長い説明".PadRight(120, '.');
			ele.Rows.Add(new object[] {false, 2, "短い", 0, 4});
			ele.Rows.Add(new object[] {false, 2, text, 0, 4});
			DataGrid grid = get<DataGrid>(form, "dataGrid1");
			MethodInfo mousemove = typeof(Form1).GetMethod("mousemove", BindingFlags.NonPublic | BindingFlags.Instance);
			for(int row = 0; row < 2; row++)
			{
				Rectangle cell = grid.GetCellBounds(row, 3);
				// The real cursor is moved 5 pixels into the cell, since the event args passed
				// carry zero coordinates.
				Cursor.Position = grid.PointToScreen(new Point(cell.X + 5, cell.Y + cell.Height / 2));
				mousemove.Invoke(form, new object[] {grid, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0)});
			}
			// After both moves the tooltip must hold the whole 120-character text.
			Assert.Equal(text, get<ToolTip>(form, "toolTip1").GetToolTip(grid));
			form.Dispose();
		}

		[Fact]
		public void ComboColumnShowsTextAndWritesChosenValue()
		{
			Form1 form = start();
			DataTable ele = get<element>(form, "data").ele;
			ele.Rows.Add(new object[] {false, 1, "電話", 0, 2});
			DataGrid grid = get<DataGrid>(form, "dataGrid1");
			DataGridColumnStyle condition = grid.TableStyles[0].GridColumnStyles["condition"];
			// GetColumnValueAtRow is protected, so reflection calls it; value 2 must come back as
			// display text.
			Assert.Equal("待機中", condition.GetType().GetMethod("GetColumnValueAtRow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(condition, new object[] {grid.BindingContext[grid.DataSource], 0}));

			// Making column 2 current starts Edit and shows the combo inside the grid.
			grid.CurrentCell = new DataGridCell(0, 2);
			ComboBox combo = null;
			foreach(Control c in grid.Controls)	if(c is ComboBox && c.Visible)	combo = (ComboBox)c;
			combo.SelectedValue = 3;
			// Leaving the cell makes the grid commit, writing the combo's value 3 back to the row.
			grid.CurrentCell = new DataGridCell(0, 3);
			Assert.Equal(3, ele.Rows[0]["condition"]);
			form.Dispose();
		}
	}
}
