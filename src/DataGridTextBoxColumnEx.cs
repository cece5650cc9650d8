using System;
using System.Windows.Forms;

namespace simple_todolist
{
	/// <summary>
	/// 説明文字欄
	/// </summary>
	public class DataGridTextBoxColumnEx : DataGridTextBoxColumn
	{
	}
}
