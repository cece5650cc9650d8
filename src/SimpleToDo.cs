/*
 * Runs a single-instance tray to-do list: a grid bound to a task table with check, priority,
 * state, description and weekday columns, saved with its settings in two XML files in the working
 * directory. Load reads both files, builds the column styles and replays saved options through the
 * same menu handlers the user clicks, and closing commits any edit and writes both files back. The
 * tray icon and the title-bar close button toggle the window between hidden-minimized and shown in
 * the screen corner nearest the cursor, and refresh the tray icon and text from counts of highest
 * and high priority tasks. OnResize keeps the description column filling whatever width the other
 * columns leave, and is rerun whenever a filter or column width changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;

namespace simple_todolist
{
	/// <summary>
	/// フォーム
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		// ホットキー取得用API
        [DllImport("user32.dll")]
        private static extern int RegisterHotKey(IntPtr HWnd,
                                                 int ID,
                                                 int MOD_KEY,
                                                 int KEY);
        /// <summary>
        /// Paired with RegisterHotKey: the same window handle and ID must be given to release a
        /// hotkey.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int UnregisterHotKey(IntPtr HWnd,
                                                   int ID);
		// 修飾キー  A なら Alt B なら Control C なら Shift とか押しながら
		private const int MOD_ALT = 0x0001;
		private const int MOD_CONTROL = 0x0002;
		private const int MOD_SHIFT = 0x0004;
		// ホットキーのメッセージ
		private const int WM_HOTKEY = 0x0312;
		// 押されたホットキーを区別するのに使ったりする 識別番号 ホットキー登録やら解除をする際に使う ほかのソフトや自分のソフトでかぶらなければなんでもよさげ
		private const int HOTKEY_ID = 0x0924;

		/// <summary>
		/// Subclass used only so OnResize can ask whether the vertical scroll bar is showing.
		/// </summary>
		private myDataGrid dataGrid1;						//	表示用データグリッド
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		internal System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem11;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Task data; its table "ele" feeds the grid through its DefaultView, whose RowFilter and
		/// Sort change what the grid shows.
		/// </summary>
		private element data = new element();				//	データ格納先
		private Settings setting = new Settings();			//	設定格納先
		/// <summary>
		/// Stays null until Form1_Load builds it, and OnResize returns early while it is null.
		/// </summary>
		private DataGridTableStyle ts;						//	DataGridのフォーマット用
		/// <summary>
		/// Last non-minimized window size, recorded in OnResize; onclosing saves this, not the
		/// current Size, so a minimized close keeps the real size.
		/// </summary>
		private Size size;									//	ウィンドウサイズ
		/// <summary>
		/// Previous hit test from mousemove, used to act only when the cursor moves to a different
		/// row.
		/// </summary>
		DataGrid.HitTestInfo last_hti = null;				//	ポップアップさせるセルの選定用

		public Form1()
		{
			InitializeComponent();
		}

		// 終了処理
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// 初期化
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.dataGrid1 = new simple_todolist.myDataGrid();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu2 = new System.Windows.Forms.ContextMenu();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.AlternatingBackColor = System.Drawing.Color.LightGray;
			this.dataGrid1.BackColor = System.Drawing.Color.Gainsboro;
			this.dataGrid1.BackgroundColor = System.Drawing.Color.Silver;
			this.dataGrid1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGrid1.CaptionBackColor = System.Drawing.Color.LightSteelBlue;
			this.dataGrid1.CaptionForeColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.ContextMenu = this.contextMenu1;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGrid1.FlatMode = true;
			this.dataGrid1.Font = new System.Drawing.Font("Tahoma", 8F);
			this.dataGrid1.ForeColor = System.Drawing.Color.Black;
			this.dataGrid1.GridLineColor = System.Drawing.Color.DimGray;
			this.dataGrid1.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.dataGrid1.HeaderBackColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.HeaderFont = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
			this.dataGrid1.HeaderForeColor = System.Drawing.Color.White;
			this.dataGrid1.LinkColor = System.Drawing.Color.MidnightBlue;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ParentRowsBackColor = System.Drawing.Color.DarkGray;
			this.dataGrid1.ParentRowsForeColor = System.Drawing.Color.Black;
			this.dataGrid1.SelectionBackColor = System.Drawing.Color.CadetBlue;
			this.dataGrid1.SelectionForeColor = System.Drawing.Color.White;
			this.dataGrid1.Size = new System.Drawing.Size(385, 137);
			this.dataGrid1.TabIndex = 0;
			this.toolTip1.SetToolTip(this.dataGrid1, "テスト");
			this.dataGrid1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mousemove);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem2,
																						 this.menuItem6,
																						 this.menuItem7,
																						 this.menuItem8});
			this.contextMenu1.Popup += new System.EventHandler(this.popup);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.RadioCheck = true;
			this.menuItem1.Text = "normal(&N)";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Checked = true;
			this.menuItem2.Index = 1;
			this.menuItem2.RadioCheck = true;
			this.menuItem2.Text = "全ての曜日を表示(&A)";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 3;
			this.menuItem7.Text = "半透明化(&T)";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 4;
			this.menuItem8.Text = "常に最前面に表示";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu2;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "SimpleToDoList";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notify_doubleclick);
			this.notifyIcon1.Click += new System.EventHandler(this.notify_click);
			// 
			// contextMenu2
			// 
			this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem3,
																						 this.menuItem4,
																						 this.menuItem5});
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "表示(&S)";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "閉じる(&C)";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "作者HPへ(&A)";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Checked = true;
			this.menuItem9.Index = -1;
			this.menuItem9.Text = "優先度";
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Checked = true;
			this.menuItem11.Index = -1;
			this.menuItem11.Text = "曜日";
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(385, 137);
			this.Controls.Add(this.dataGrid1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "SimpleToDoList";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.onclosing);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mouseup);
			this.Closed += new System.EventHandler(this.closed);
			this.Deactivate += new System.EventHandler(this.deactivate);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// メイン
		/// </summary>
		[STAThread]
		static void Main()
		{
			//	プロセスの立ち上げ回数のチェック
			if(Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
			{
				// A second copy finds at least two processes with this name and exits before
				// creating a form.
				return;
			}
			Application.Run(new Form1());
		}

		/// <summary>
		/// X押された
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// 閉じるボタンは隠すだけ
			if (m.Msg == 0x0112)
			{
				// Messages matching these two values go to the show/hide toggle and never reach
				// the base handler, so the form stays alive and only hides.
				if (m.WParam.ToInt32() == 61536)
				{ 
					this.notify_doubleclick(new object(), new EventArgs());
					return;
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// リサイズ
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			//	テーブルスタイルの設定前と最小化中は調整しない
			if(ts == null || this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
			{
				return;
			}
			// Example at the starting layout: 385 - 15 (row header) - 20 - 30 - 50 - 40 = 230 for
			// the description, minus the scroll bar width when it is visible.
			size = this.Size;
			//	説明欄の幅 = グリッドの幅 - 行ヘッダ - 他の欄 - 縦スクロールバー
			int width = this.dataGrid1.ClientSize.Width - ts.RowHeaderWidth;
			foreach(DataGridColumnStyle cs in ts.GridColumnStyles)
			{
				// Hidden columns have width 0 here, so their space goes to the description.
				if(cs.MappingName != "text")	width -= cs.Width;
			}
			if(this.dataGrid1.VertScrollBar_Visible)	width -= SystemInformation.VerticalScrollBarWidth;
			ts.GridColumnStyles["text"].Width = width;
		}

		/// <summary>
		/// フォーム初期化
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// 前回データの復元
			try
			{
				// Any failure in this block is swallowed, so a missing or broken file leaves the
				// defaults already set in the field initializers.
				data.ReadXml("data.config");		//	データ
				//	設定
				XmlSerializer ser = new XmlSerializer(typeof(Settings));
				FileStream fs  = new FileStream("setting.config",FileMode.Open);
				setting = (Settings)ser.Deserialize(fs);
				fs.Close();
			}
			catch{}

			//	dataGrid1のフォーマット設定
			dataGrid1.SuspendLayout();
			// スタイルをセット
			ts = new DataGridTableStyle();
			// Must equal the table name for the style to apply; mousemove also looks the style up
			// by this name.
			ts.MappingName = "ele";

			// チェック欄
			System.Windows.Forms.DataGridBoolColumn dcCheck = new DataGridBoolColumn();
			dcCheck.HeaderText = "";
			dcCheck.MappingName = "check";
			dcCheck.AllowNull = false;
			dcCheck.NullValue = false;
			dcCheck.Width = 20;
			// Column styles are added in the order check, priority, condition, text, dow;
			// menuItem9_Click and menuItem11_Click depend on indexes 1 and 4.
			ts.GridColumnStyles.Add(dcCheck);
			// 行追加時の初期値設定
			data.ele.Columns["check"].DefaultValue = false;

			// 優先度欄
			DataTable combo1 = new DataTable("ComboBox");
			combo1.Columns.Add ("DisplayMember", typeof(string));
			combo1.Columns.Add ("ValueMember", typeof(int));
			combo1.Rows.Add (new object[] {"最高", 0});
			combo1.Rows.Add (new object[] {"高", 1});
			// Value 2 shows as a blank; 0 is the highest and 3 the lowest.
			combo1.Rows.Add (new object[] {"", 2});
			combo1.Rows.Add (new object[] {"低", 3});

			DataGridComboBoxColumn dcPriority = new DataGridComboBoxColumn (combo1.DefaultView, "DisplayMember", "ValueMember");
			dcPriority.MappingName = "priority";
			dcPriority.HeaderText = "";
			dcPriority.NullText = "";
			dcPriority.Width = 30;
			ts.GridColumnStyles.Add(dcPriority);

			// 状態欄
			DataTable combo2 = new DataTable("ComboBox");
			combo2.Columns.Add ("DisplayMember", typeof(string));
			combo2.Columns.Add ("ValueMember", typeof(int));
			combo2.Rows.Add (new object[] {"実行中", 0});
			combo2.Rows.Add (new object[] {"保留", 1});
			combo2.Rows.Add (new object[] {"待機中", 2});
			combo2.Rows.Add (new object[] {"完了", 3});
			combo2.Rows.Add (new object[] {"", 4});

			DataGridComboBoxColumn dcCondition = new DataGridComboBoxColumn (combo2.DefaultView, "DisplayMember", "ValueMember");
			dcCondition.MappingName = "condition";
			dcCondition.HeaderText = "状態";
			dcCondition.NullText = "";
			dcCondition.Width = 50;
			ts.GridColumnStyles.Add(dcCondition);

			// 説明文字欄
			DataGridTextBoxColumnEx dcText = new DataGridTextBoxColumnEx();
			dcText.HeaderText = "説明";
			dcText.MappingName = "text";
			dcText.NullText = "新しいタスク";
			dcText.Width = 210;
			ts.GridColumnStyles.Add(dcText);

			// 曜日欄
			DataTable combo3 = new DataTable("combo");
			combo3.Columns.Add ("DisplayMember", typeof(string));
			combo3.Columns.Add ("ValueMember", typeof(int));
			// Values 0 to 6 run Monday to Sunday, matching get_dow_int so the today filter
			// compares like values; 7 shows as a blank.
			combo3.Rows.Add (new object[] {"Mon", 0});
			combo3.Rows.Add (new object[] {"Tues", 1});
			combo3.Rows.Add (new object[] {"Wed", 2});
			combo3.Rows.Add (new object[] {"Thu", 3});
			combo3.Rows.Add (new object[] {"Fri", 4});
			combo3.Rows.Add (new object[] {"Sat", 5});
			combo3.Rows.Add (new object[] {"Sun", 6});
			combo3.Rows.Add (new object[] {"", 7});

			DataGridComboBoxColumn dcDow = new DataGridComboBoxColumn (combo3.DefaultView, "DisplayMember", "ValueMember");
			dcDow.MappingName = "dow";
			dcDow.HeaderText = "曜日";
			dcDow.NullText = "";
			dcDow.Width = 40;
			ts.GridColumnStyles.Add(dcDow);

			//	row headerを狭く
			ts.RowHeaderWidth = 15;
			//	Datagridにテーブルスタイルを追加
			dataGrid1.TableStyles.Add(ts);

			//	Datagridにデータをバインド
			dataGrid1.SetDataBinding(data.ele.DefaultView , "");
			dataGrid1.CaptionVisible = false; 
			dataGrid1.ResumeLayout();

			//	適用
			size = setting.size;
			// Set before the menu handlers below so their OnResize calls size the description
			// column for the restored window.
			this.Size = setting.size;
			if(setting.display_mode)
			{
				//	今日の曜日のみ表示
				this.menuItem1_Click(new object(),new EventArgs());
			}
			else
			{
				//	全ての曜日を表示
				this.menuItem2_Click(new object(),new EventArgs());
			}
			// These handlers toggle, so each is called once, only when the saved option differs
			// from the designer default (opacity and topmost start off, priority and weekday start
			// on).
			if(setting.opacity_mode)
			{
				//	半透明オン
				menuItem7_Click(new object(),new EventArgs());
			}
			if(setting.topmost)
			{
				//	常に最前面に表示
				menuItem8_Click(new object(),new EventArgs());
			}
			if(!setting.priority)
			{
				//	優先度表示しない
				menuItem9_Click(new object(),new EventArgs());
			}
			if(!setting.dow)
			{
				//	曜日表示しない
				menuItem11_Click(new object(),new EventArgs());
			}
		}

		/// <summary>
		/// フォーム終了処理
		/// </summary>
		private void onclosing(object sender, CancelEventArgs e)
		{
			//	設定
			this.Focus();
			// Commits a cell still being edited so WriteXml below includes it.
			this.dataGrid1.BindingContext[this.data.ele.DefaultView, ""].EndCurrentEdit();
			//	データ
			data.WriteXml("data.config");
			// display_mode needs no copy here because menuItem1_Click and menuItem2_Click already
			// store it.
			setting.size = this.size;
			setting.opacity_mode = this.menuItem7.Checked;
			setting.topmost = this.menuItem8.Checked;
			setting.priority = this.menuItem9.Checked;
			setting.dow = this.menuItem11.Checked;
			XmlSerializer ser = new XmlSerializer(typeof(Settings));
			FileStream fs = new FileStream("setting.config",FileMode.Create);
			ser.Serialize(fs,this.setting);
			fs.Close();

			//	アイコンを隠す
			notifyIcon1.Visible = false;	//	トレイアイコン

		}	


		/// <summary>
		/// トレイアイコンをダブルクリック
		/// </summary>
		private void notify_doubleclick(object sender, System.EventArgs e)
		{
			//	画面サイズ
			int x,y,maxy,maxx;
			x = Cursor.Position.X;
			y = Cursor.Position.Y;
			// Working area of the screen the form is on, so the taskbar is excluded from the
			// corner positions.
			maxy = Screen.GetWorkingArea(this).Height;
			maxx = Screen.GetWorkingArea(this).Width;

			// Example: on a 1920x1040 area a cursor at (1800, 1020) falls in the bottom-right
			// branch, placing the form at (1920 - width, 1040 - height); a cursor with x or y of 0
			// matches no branch and keeps the old location.
			if(this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
			{
				//	カーソルの現在位置がウィンドウの画面中央から考えて左上にあるなら左上に、右上にあるなら右上に表示
				if(0 < x&&x < maxx/2 && 0 < y && y < maxy/2)	this.SetDesktopLocation(0,0);
				else if(0 < x&&x < maxx/2 && maxy/2 <= y)		this.SetDesktopLocation(0,maxy - this.size.Height);
				else if(maxx/2 <= x&& 0 < y && y < maxy/2 )		this.SetDesktopLocation(maxx - this.size.Width,0);
				else if(maxx/2 <= x&&maxy/2 <= y)				this.SetDesktopLocation(maxx - this.size.Width,maxy - this.size.Height);

				this.Show();
				this.WindowState = System.Windows.Forms.FormWindowState.Normal;
				this.contextMenu2.MenuItems[0].Text = "隠す";
			}
			else
			{
				// Hidden and minimized again, the form reopens through the minimized branch on the
				// next call.
				System.Windows.Forms.Application.DoEvents();	//	未処理のイベントがクリアされるように
				this.Hide();
				this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
				this.contextMenu2.MenuItems[0].Text = "表示";
			}

			if(this.menuItem9.Checked)
			{
				//	優先度を表示していれば
				DataView dv = (DataView)this.dataGrid1.DataSource;
				// FindRows searches on the view's sort key, so sorting by priority must come
				// first; it also reorders the grid itself.
				dv.Sort = "priority DESC";
				// Counts only rows passing the current RowFilter and includes checked rows, unlike
				// notify_click, which counts unchecked rows across the whole table.
				int rowN1 = dv.FindRows("0").Length;
				int rowN2 = dv.FindRows("1").Length;
				if(rowN1 != 0)
					{
						System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
						// The icon chosen reflects the most urgent level present: pp3 for any
						// highest, pp2 for high only, pp otherwise.
						this.Icon = new Icon(asm.GetManifestResourceStream("simple_todolist.pp3.ico"));
						this.notifyIcon1.Text = "SimpleToDoList" + Environment.NewLine + " - 優先度が\"最高\"のタスクが" + rowN1 + "件あります。";	//	未完了のタスクをトレイバルーンに反映いさせる
						if(rowN2 != 0)	this.notifyIcon1.Text += Environment.NewLine + " - 優先度が\"高\"のタスクが" + rowN2 + "件あります。";	//	未完了のタスクをトレイバルーンに反映いさせる
					}
				else
					{
						if(rowN2 != 0)
							{
								System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
								this.Icon = new Icon(asm.GetManifestResourceStream("simple_todolist.pp2.ico"));
								this.notifyIcon1.Text = "SimpleToDoList" + Environment.NewLine + " - 優先度が\"高\"のタスクが" + rowN2 + "件あります。";	//	未完了のタスクをトレイバルーンに反映いさせる
							}
						else
							{
								System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
								this.Icon = new Icon(asm.GetManifestResourceStream("simple_todolist.pp.ico"));
								this.notifyIcon1.Text = "SimpleToDoList";
							}
					}
				
			}

		}

		//	非表示
		private void deactivate(object sender, System.EventArgs e)
		{
			// A minimized form that loses activation is hidden, so it never lingers as a minimized
			// window.
			if(this.WindowState == System.Windows.Forms.FormWindowState.Minimized)
			{
				System.Windows.Forms.Application.DoEvents();	//	未処理のイベントがクリアされるように
				this.Hide();
				this.contextMenu2.MenuItems[0].Text = "表示";
			}
		}

		//	全ての日を表示
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.menuItem2.Checked = true;
			this.menuItem1.Checked = false;
			// An empty filter shows every row, including those with no weekday.
			this.data.ele.DefaultView.RowFilter  = "";
			OnResize(new EventArgs());	//	行高さの自動調整を実行
			setting.display_mode = false;
		}

		//	今日のみ
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.menuItem2.Checked = false;
			this.menuItem1.Checked = true;
			// For a Wednesday this gives "dow ='2'", so only rows tagged Wednesday show and
			// blank-weekday rows (7) are hidden.
			this.data.ele.DefaultView.RowFilter  = "dow ='" + get_dow_int(System.DateTime.Now) + "'";
			// The visible row count can change the scroll bar, which changes the width left for
			// the description.
			OnResize(new EventArgs());	//	行高さの自動調整を実行
			setting.display_mode = true;
		}

		//	今日の曜日を取得
		private int get_dow_int(DateTime dt)
		{
			// DayOfWeek numbers Sunday as 0; matching names here yields a Monday-first 0 to 6
			// instead.
			switch(dt.DayOfWeek.ToString())
			{
				case "Monday":
					return 0;
				case "Tuesday":
					return 1;
				case "Wednesday":
					return 2;
				case "Thursday":
					return 3;
				case "Friday":
					return 4;
				case "Saturday":
					return 5;
				case "Sunday":
					return 6;
			}
			return 0;
		}

		//	表示
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			//	トレイアイコンをダブルクリック処理
			this.notify_doubleclick(new object(),new EventArgs());
		}

		//	閉じる
		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			// Calling Close directly bypasses the WndProc intercept, so the form really closes and
			// onclosing saves data and settings.
			Close();
		}

		//	サイト
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			// Passes the address to the shell, which opens it with the default handler.
			Process.Start("http://author.example/");
		}

		//	半透明化
		private void menuItem7_Click(object sender, System.EventArgs e)
		{

			//	透明にしない設定だったら
			if(this.menuItem7.Checked)
			{
				this.menuItem7.Checked = false;
				this.Opacity = 1.0;
			}
			else
			{
				this.menuItem7.Checked = true;
				// The level comes from the loaded settings; turning off always restores full
				// opacity.
				this.Opacity = setting.opacity_value;
			}
		}

		/// <summary>
		/// Runs after the form has closed, while Handle still refers to this window.
		/// </summary>
		private void closed(object sender, System.EventArgs e)
		{
			//	ホットキー解除
		    UnregisterHotKey(Handle, HOTKEY_ID);
		}

		// マウスポインタが移動した時に発生
		private void mousemove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(this.toolTip1 != null)
			{
				Point pt = this.dataGrid1.PointToClient(Cursor.Position);		//	カーソルのグリッド上の位置
				DataGrid.HitTestInfo hti = this.dataGrid1.HitTest(pt);
				//	カーソルがセルの境い目にない＆カーソルの行が変わっているなら
				if(hti != null && this.last_hti != null && hti.Row != this.last_hti.Row && -1 < hti.Row && hti.Row < this.data.ele.Rows.Count)
				{
					// トゥールチップが表示されているなら
					if(this.toolTip1.Active)
					{
						this.toolTip1.Active = false;
					}
					try
					{
						Graphics g = Graphics.FromHwnd(this.dataGrid1.Handle);
						DataGridTableStyle ts = this.dataGrid1.TableStyles["ele"];
						// Reset on every measured move, keeping the row header at the width
						// OnResize subtracts.
						ts.RowHeaderWidth = 15;
						StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
						//	文字列の横幅を確認
						string disp_str = ((DataRowView)((CurrencyManager)this.dataGrid1.BindingContext[this.dataGrid1.DataSource]).List[hti.Row]).Row[2].ToString();
						float width  = (g.MeasureString(disp_str, this.dataGrid1.Font, this.dataGrid1.Width , sf)).Width;
						//	文字列の横幅がセルの横幅より長ければツールチップ表示
						if((int)width + 4 > ts.GridColumnStyles["text"].Width)
						{
							this.toolTip1.SetToolTip(this.dataGrid1,disp_str);
							this.toolTip1.Active = true;
						}
					}
					catch(System.Exception)
					{
					}
				}
				// Updated on every move, even when nothing was measured.
				last_hti = hti;
			}
		}

		// 最前面に表示
		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			if(this.menuItem8.Checked)
			{
				this.menuItem8.Checked = false;
				this.TopMost = false;
			}
			else
			{
				this.menuItem8.Checked = true;
				this.TopMost = true;
			}
		}

		// トレイアイコンをクリック
		private void notify_click(object sender, EventArgs e)
		{
			//	優先度を表示していれば
			if(this.menuItem9.Checked)
			{
				DataView dv = (DataView)this.dataGrid1.DataSource;
				// Counts unchecked highest and high tasks across the whole table, ignoring the
				// grid's filter.
				int rowN1 = dv.Table.Select("priority = '0' AND check = False").Length;
				int rowN2 = dv.Table.Select("priority = '1' AND check = False").Length;
				if(rowN1 != 0)
				{
					System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
					this.Icon = new Icon(asm.GetManifestResourceStream("simple_todolist.pp3.ico"));
					this.notifyIcon1.Text = "SimpleToDoList" + Environment.NewLine + " - 優先度が\"最高\"のタスクが" + rowN1 + "件あります。";	//	未完了のタスクをトレイバルーンに反映いさせる
					if(rowN2 != 0)	this.notifyIcon1.Text += Environment.NewLine + " - 優先度が\"高\"のタスクが" + rowN2 + "件あります。";	//	未完了のタスクをトレイバルーンに反映いさせる
				}
				else
				{
					if(rowN2 != 0)
					{
						System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
						this.Icon = new Icon(asm.GetManifestResourceStream("simple_todolist.pp2.ico"));
						this.notifyIcon1.Text = "SimpleToDoList" + Environment.NewLine + " - 優先度が\"高\"のタスクが" + rowN2 + "件あります。";	//	未完了のタスクをトレイバルーンに反映いさせる
					}
					else
					{
						System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
						this.Icon = new Icon(asm.GetManifestResourceStream("simple_todolist.pp.ico"));
						this.notifyIcon1.Text = "SimpleToDoList";
					}
				}
				
			}
			// Brings the form forward after a single click, whether or not counts were refreshed.
			this.Activate();
		}

		//	優先度表示
		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			if(this.menuItem9.Checked)
			{
				this.menuItem9.Checked = false;
				// Width 0 hides the priority column; OnResize then gives its width to the
				// description.
				this.dataGrid1.TableStyles[0].GridColumnStyles[1].Width = 0;
			}
			else
			{
				this.menuItem9.Checked = true;
				// Restores to 40, wider than the 30 set in Form1_Load.
				this.dataGrid1.TableStyles[0].GridColumnStyles[1].Width = 40;
			}
			OnResize(new EventArgs());	//	行高さの自動調整を実行
		}

		//	曜日表示
		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			if(this.menuItem11.Checked)
			{
				this.menuItem11.Checked = false;
				// Index 4 is the weekday column; restoring sets 50, not the initial 40.
				this.dataGrid1.TableStyles[0].GridColumnStyles[4].Width = 0;
			}
			else
			{
				this.menuItem11.Checked = true;
				this.dataGrid1.TableStyles[0].GridColumnStyles[4].Width = 50;
			}
			OnResize(new EventArgs());	//	行高さの自動調整を実行
		}

		//	右クリックイベント
		private void popup(object sender, System.EventArgs e)
		{
			//	大本のメニューアイテムをクリアして今クリックされたコントロールごとに表示できるメニューを動的に追加
			Point pt = this.dataGrid1.PointToClient(Cursor.Position);		//	カーソルのグリッド上の位置
			// Right-clicking a column header offers the column toggles, anywhere else the view
			// options.
			DataGrid.HitTestInfo hti = this.dataGrid1.HitTest(pt);
			if(hti.Type == DataGrid.HitTestType.ColumnHeader)
			{
				this.contextMenu1.MenuItems.Clear();
				// menuItem9 and menuItem11 start with Index -1 because they belong to no menu
				// until added here.
				this.contextMenu1.MenuItems.Add(this.menuItem9);
				this.contextMenu1.MenuItems.Add(this.menuItem11);
			}
			else
			{
				this.contextMenu1.MenuItems.Clear();
				this.contextMenu1.MenuItems.Add(this.menuItem1);
				this.contextMenu1.MenuItems.Add(this.menuItem2);
				this.contextMenu1.MenuItems.Add(this.menuItem6);
				this.contextMenu1.MenuItems.Add(this.menuItem7);
				this.contextMenu1.MenuItems.Add(this.menuItem8);
			}
		}

        private void mouseup(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Passes the form's mouse coordinates straight to the grid's hit test.
            DataGrid.HitTestInfo hti = dataGrid1.HitTest(e.X, e.Y);
            if(hti.Type == DataGrid.HitTestType.ColumnHeader)
                dataGrid1.SetDataBinding(dataGrid1.DataSource , "");	//	Datagridにデータをバインド
        }

	}

	//	自製DataGrid
	public class myDataGrid : System.Windows.Forms.DataGrid
	{
		/// <summary>
		/// Exposes the protected scroll bar's visibility so OnResize can subtract its width only
		/// when it shows.
		/// </summary>
		public bool VertScrollBar_Visible
		{
			get { return this.VertScrollBar.Visible; }
		}
	}

}
