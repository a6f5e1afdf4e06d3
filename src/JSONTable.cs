using Newtonsoft.Json;
using System;

namespace Common
{
	/// <summary>
	/// JSON格式的表格
	/// </summary>
	public class JSONTable
	{
		/// <summary>
		/// 列数量
		/// </summary>
		public int ColumnCount
		{
			set;
			get;
		}
		/// <summary>
		/// 列名称
		/// </summary>
		public string[] ColumnNames
		{
			set;
			get;
		}
		/// <summary>
		/// 列元数据
		/// </summary>
		public ColumnMeta[] ColumnMeta
		{
			set;
			get;
		}
		/// <summary>
		/// 列数据
		/// </summary>
		public object[][] Data
		{
			get;set;
		}
	}

	/// <summary>
	/// Newer table payload; JsonProperty fixes each JSON key to its lower-case name.
	/// </summary>
	public class JSONTableNew {
		/// <summary>
		/// 列元数据
		/// </summary>
		[JsonProperty("columns")]
		public ColumnMetaNew[] Columns {
			set;
			get;
		}
		/// <summary>
		/// 列数据
		/// </summary>
		[JsonProperty("rows")]
		public object[][] Rows {
			// Cells are untyped; readers must convert each one using its column's type.
			get; set;
		}
	}

	public class ColumnMetaNew {
		/// <summary>
		/// 列索引
		/// </summary>
		[JsonProperty("idx")]
		public int Idx {
			set;
			get;
		}
		/// <summary>
		/// 列名称
		/// </summary>
		[JsonProperty("name")]
		public String Name {
			set;
			get;
		}

		/// <summary>
		/// 列数据类型
		/// </summary>
		[JsonProperty("dbType")]
		public string DBType {
			set;
			get;
		}
		[JsonProperty("sqlType")]
		public string SQLType {
			set;
			get;
		}
		/// <summary>
		/// 列显示大小
		/// </summary>
		[JsonProperty("displaySize")]
		public int DisplaySize {
			// An absent key leaves 0 in these int fields, the same as a real zero.
			set;
			get;
		}
		[JsonProperty("precision")]
		public int Precision {
			set;
			get;
		}
		[JsonProperty("scale")]
		public int Scale {
			set;
			get;
		}
	}

}
