/*
 * Defines the task DataSet "element" with one table "ele" of five typed columns: done flag,
 * priority, description, day of week and state.
 */
using System;
using System.Data;

namespace simple_todolist
{
	/// <summary>
	/// タスクのデータセット (data.config)
	/// </summary>
	public class element : DataSet
	{
		public readonly DataTable ele;						//	タスク一覧

		public element()
		{
			this.DataSetName = "element";
			ele = this.Tables.Add("ele");
			ele.Columns.Add("check", typeof(bool));			//	完了
			ele.Columns.Add("priority", typeof(int));		//	優先度
			ele.Columns.Add("text", typeof(string));		//	説明
			ele.Columns.Add("dow", typeof(int));			//	曜日
			ele.Columns.Add("condition", typeof(int));		//	状態
		}
	}
}
