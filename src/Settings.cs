using System;
using System.Drawing;

namespace simple_todolist
{
	/// <summary>
	/// 設定 (setting.config)
	/// </summary>
	public class Settings
	{
		public Size size = new Size(393, 164);				//	ウィンドウサイズ
		public bool display_mode = false;					//	今日の曜日のみ表示
		public bool opacity_mode = false;					//	半透明化
		/// <summary>
		/// When setting.config omits this element, 0.8 is kept, which the start-up test relies on.
		/// </summary>
		public double opacity_value = 0.8;					//	半透明時の不透明度
		public bool topmost = false;						//	常に最前面に表示
		public bool priority = true;						//	優先度表示
		public bool dow = true;								//	曜日表示
	}
}
