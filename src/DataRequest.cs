/*
 * Runs SQL and JSON requests against an HTTP data service and turns the replies into DataTables,
 * dictionaries, typed objects or raw strings. Every request is a POST to URL plus a path, with
 * URL-encoded key and secret headers and a JSON body. The SQL paths (Query, QueryList) send {sql,
 * args} to "/data" and expect a Result whose Data holds column metadata and row arrays. The JSON
 * paths (QueryForDataTable, Query<R>, Post) send a caller-built body to a caller-given path. Each
 * request builds a markdown-style log in a StringBuilder, which a finally block writes with the
 * elapsed time.
 */
using NLog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;

namespace Common
{
	/// <summary>
	/// Holds the service base address and credentials; set URL, Key and Secret before any call.
	/// Every request method reads them on each call.
	/// </summary>
	public class DataRequest
	{
		public String URL { get; set; }

		public String Key { get; set; }

		public String Secret { get; set; }

		/// <summary>
		/// Sends sql and args to URL + "/data" and builds a DataTable from the reply. Server
		/// columns come first, in ColumnMeta order, followed by any caller columns. Row values are
		/// copied by position, so the caller columns are not filled by the row loop. With strict
		/// off, every column is an untyped string column and cells are stored as deserialized. With
		/// strict on, JavaType picks the CLR type and each cell goes through Converter.Convert. A
		/// non-"success" status, a blank URL or any network error is logged and rethrown.
		/// </summary>
		public DataTable Query(String sql, Object[] args, DataColumn[] columns, Boolean strict)
		{
			// The timeout is in seconds; it is printed in the log as seconds and multiplied by
			// 1000 for HttpWebRequest, which takes milliseconds, giving 300000 ms.
			Int32 timeout = 300;
			var date = DateTime.Now;
			StringBuilder triggerLog = new StringBuilder();
			triggerLog.AppendLine();
			triggerLog.AppendLine("---");
			triggerLog.AppendLine($"**QUERY {date.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss")}** ");
			triggerLog.AppendLine($"查询条件（超时设置: {timeout}秒）");
			triggerLog.AppendLine("```sql");
			triggerLog.AppendLine(sql);
			triggerLog.AppendLine("```");
			triggerLog.AppendLine("```json");
			triggerLog.AppendLine(JsonConvert.SerializeObject(args));
			triggerLog.AppendLine("```");
			try
			{
				if (String.IsNullOrWhiteSpace(URL))
				{
					throw new Exception("Server url can't be null");
				}
				String url = URL + "/data";
				var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Accept = "application/json";
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.Method = "POST";
				// Key and Secret are URL-encoded as UTF-8 before they go into the headers.
				httpWebRequest.Headers.Add("key", HttpUtility.UrlEncode(Key, Encoding.GetEncoding("UTF-8")));
				httpWebRequest.Headers.Add("secret", HttpUtility.UrlEncode(Secret, Encoding.GetEncoding("UTF-8")));
				httpWebRequest.KeepAlive = true;
				httpWebRequest.Timeout = timeout * 1000;
				var obj = new SQLQueryObject
				{
					sql = sql,
					args = args
				};
				var jsonParam = JsonConvert.SerializeObject(obj);
				var postData = Encoding.GetEncoding("utf-8").GetBytes(jsonParam);
				using (var stream = httpWebRequest.GetRequestStream()) {
					stream.Write(postData, 0, postData.Length);
					stream.Close();
				}
				var httpResponse = httpWebRequest.GetResponse();
				String json;
				using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
				{
					json = streamReader.ReadToEnd();
				}
				// Status must be exactly "success"; anything else takes the else branch, which
				// throws with the server's Message.
				var result = JsonConvert.DeserializeObject<Result<JSONTable>>(json);
				if (result.Status == "success")
				{
					var table = new DataTable();
					var jsonTable = result.Data;
					// DataTable column names must be unique, compared without regard to case, so
					// two metadata entries whose names differ only by case make Columns.Add throw.
					foreach (var meta in jsonTable.ColumnMeta)
					{
						if (!strict)
						{
							table.Columns.Add(meta.Name);
						}
						else
						{
							Type type = null;
							// Only these five Java class names get a numeric or date type; any
							// other JavaType, such as java.lang.String, becomes string.
							if (meta.JavaType.Equals("java.lang.Short"))
							{
								type = typeof(short);
							}
							else if (meta.JavaType.Equals("java.lang.Integer"))
							{
								type = typeof(int);
							}
							else if (meta.JavaType.Equals("java.lang.Long"))
							{
								type = typeof(long);
							}
							else if (meta.JavaType.Equals("java.math.BigDecimal"))
							{
								type = typeof(decimal);
							}
							else if (meta.JavaType.Equals("java.sql.Timestamp"))
							{
								type = typeof(DateTime);
							}
							else
							{
								type = typeof(string);
							}
							table.Columns.Add(meta.Name, type);
						}
					}
					// Caller columns are added after the server columns. For example, with two
					// server columns, one extra column lands at index 2.
					if (columns != null && columns.Length != 0)
					{
						table.Columns.AddRange(columns);
					}
					foreach (var row in jsonTable.Data)
					{
						var dataRow = table.NewRow();
						// The loop is bounded by the row's own length, not the column count. A row
						// longer than the table's column count makes the indexer throw.
						for (int i = 0; i < row.Length; i++)
						{
							if (!strict)
							{
								dataRow[i] = row[i];
							}
							else
							{
								dataRow[i] = Common.Utils.Converter.Convert(row[i], table.Columns[i].DataType);
							}
						}
						table.Rows.Add(dataRow);
					}
					triggerLog.AppendLine("响应内容");
					triggerLog.AppendLine("```");
					// The log records only the row count, not the row contents.
					triggerLog.AppendLine($"{ table?.Rows.Count } 条");
					triggerLog.AppendLine("```");
					return table;
				}
				else
				{
					throw new Exception(result.Message);
				}
			}
			catch (Exception ex)
			{
				triggerLog.AppendLine("异常信息");
				triggerLog.AppendLine("```");
				triggerLog.AppendLine(ex.Message);
				triggerLog.AppendLine("```");
				// The exception has already been appended to the log here; the finally block below
				// writes the log on success and on failure alike.
				throw ex;
			}
			finally
			{
				// The elapsed time is formatted as minutes and seconds only, so 65 seconds prints
				// as "01分05秒" and whole hours are not shown.
				var totalConsumeTime = DateTime.Now.Subtract(date).Duration();
				triggerLog.AppendLine("总共耗时 " + totalConsumeTime.ToString("mm\\分ss\\秒"));
				Logger.Debug(triggerLog);
			}
		}

		/// <summary>
		/// All Query overloads funnel into the four-argument form. Omitting strict means false, and
		/// omitting args sends null, which serializes as JSON null.
		/// </summary>
		public DataTable Query(String sql, Object[] args, DataColumn[] columns) => Query(sql, args, columns, false);

		public DataTable Query(String sql, Object[] args, DataColumn column) => Query(sql, args, new DataColumn[] { column });

		public DataTable Query(String sql, Object[] args, DataColumn column, bool strict) => Query(sql, args, new DataColumn[] { column }, strict);

		/// <summary>
		/// The (DataColumn[])null cast is needed because a bare null would match both the
		/// DataColumn and the DataColumn[] overloads.
		/// </summary>
		public DataTable Query(String sql, Object[] args) => Query(sql, args, (DataColumn[])null);

		public DataTable Query(String sql, Object[] args, Boolean strict) => Query(sql, args, (DataColumn[])null, strict);

		public DataTable Query(String sql, DataColumn[] columns) => Query(sql, null, columns);

		public DataTable Query(String sql, DataColumn[] columns, Boolean strict) => Query(sql, null, columns, strict);

		public DataTable Query(String sql, DataColumn column) => Query(sql, null, new DataColumn[] { column });

		public DataTable Query(String sql, DataColumn column, bool strict) => Query(sql, null, new DataColumn[] { column }, strict);

		public DataTable Query(String sql) => Query(sql, null, (DataColumn[])null);

		public DataTable Query(String sql, Boolean strict) => Query(sql, null, (DataColumn[])null, strict);

		/// <summary>
		/// 查询为单条结果，将SQL设置为：针对该结果集第一行（无论是第一页第一行还是第N页第一行，取决于SQL语句）
		/// </summary>
		public Dictionary<String, Object> QueryDictionary(String sql, Object[] args, Boolean forceKey, Boolean strict)
		{
			// Unlike Query, a blank URL here returns null without throwing.
			if (String.IsNullOrWhiteSpace(URL)) {
				return null;
			}
			// No caller columns are passed, so the dictionary keys are exactly the server's column
			// names.
			var table = Query(sql, args, strict);
			if (table.Rows.Count > 0)
			{
				var row = table.Rows[0];
				var dic = new Dictionary<String, Object>();
				foreach (DataColumn column in table.Columns)
				{
					dic.Add(column.ColumnName, row[column]);
				}
				return dic;
			}
			else if (table.Rows.Count == 0 && forceKey)
			{
				var dic = new Dictionary<String, Object>();
				foreach (DataColumn column in table.Columns)
				{
					dic.Add(column.ColumnName, null);
				}
				return dic;
			}
			else
			{
				return null;
			}
		}

		public Dictionary<String, Object> QueryDictionary(String sql, Object[] args, Boolean forceKey) => QueryDictionary(sql, args, forceKey, false);

		public Dictionary<String, Object> QueryDictionary(String sql, Object[] args) => QueryDictionary(sql, args, false);

		public Dictionary<String, Object> QueryDictionary(String sql, Boolean forceKey) => QueryDictionary(sql, null, forceKey);

		public Dictionary<String, Object> QueryDictionary(String sql, Boolean forceKey, bool strict) => QueryDictionary(sql, null, forceKey, strict);

		public Dictionary<String, Object> QueryDictionary(String sql) => QueryDictionary(sql, null, false);

		/// <summary>
		/// These QueryForDataTable overloads funnel into the four-argument form, with strict
		/// defaulting to false and columns to null.
		/// </summary>
		public DataTable QueryForDataTable(String url, String json, DataColumn column, Boolean strict) {
			return QueryForDataTable(url, json, new DataColumn[] { column }, strict);
		}

		public DataTable QueryForDataTable(String url, String json, DataColumn[] columns)
		{
			return QueryForDataTable(url, json, columns, false);
		}

		public DataTable QueryForDataTable(String url, String json, DataColumn column)
		{
			return QueryForDataTable(url, json, new DataColumn[] { column }, false);
		}

		public DataTable QueryForDataTable(String url, String json) {
			return QueryForDataTable(url, json, (DataColumn[])null, false);
		}
		
		public DataTable QueryForDataTable(String url, String json, Boolean strict) {
			return QueryForDataTable(url, json, (DataColumn[])null, strict);
		}
		
		/// <summary>
		/// Posts a caller-built JSON body to URL + url and builds a DataTable from a JSONTableNew
		/// reply. The status field is not checked; only a non-null result with non-null Data counts
		/// as success. Any other reply is logged as an error and returns null instead of throwing.
		/// </summary>
		public DataTable QueryForDataTable(String url, String json, DataColumn[] columns, Boolean strict)
		{
			var triggerLog = new StringBuilder();
			triggerLog.AppendLine();
			// This goes through Query<R> and NewPost, so a network failure arrives here as a null
			// result after the message box has been shown.
			Result<JSONTableNew> result = Query<JSONTableNew>(url, json);
			if (result != null && result.Data != null) {

				var table = new DataTable();
				var jsonTable = result.Data;
				foreach (var col in jsonTable.Columns)
				{
					if (!strict)
					{
						table.Columns.Add(col.Name);
					}
					else
					{
						Type type = null;
						// SQLType is compared case-sensitively, and only NUMERIC, TIMESTAMP and
						// DATE get a non-string type; every other SQL type, integer types
						// included, becomes string.
						if (col.SQLType.Equals("NUMERIC"))
						{
							type = typeof(decimal);
						}
						else if (col.SQLType.Equals("TIMESTAMP") || col.SQLType.Equals("DATE"))
						{
							type = typeof(DateTime);
						}
						else
						{
							type = typeof(string);
						}
						table.Columns.Add(col.Name, type);
					}
				}
				if (columns != null && columns.Length != 0)
				{
					table.Columns.AddRange(columns);
				}
				// Values are copied by position into the server columns, as in Query, leaving any
				// caller columns after them unset by this loop.
				foreach (var row in jsonTable.Rows)
				{
					var dataRow = table.NewRow();
					for (int i = 0; i < row.Length; i++)
					{
						if (!strict)
						{
							dataRow[i] = row[i];
						}
						else
						{
							dataRow[i] = Common.Utils.Converter.Convert(row[i], table.Columns[i].DataType);
						}
					}
					table.Rows.Add(dataRow);
				}
				triggerLog.AppendLine("```");
				triggerLog.AppendLine($"{ table?.Rows.Count } 条");
				triggerLog.AppendLine("```");
				Logger.Debug(triggerLog);
				return table;
			}
			else {
				triggerLog.AppendLine("```");
				triggerLog.AppendLine($"url:{url} 请求异常");
				triggerLog.AppendLine("```");
				Logger.Error(triggerLog);
				return null;
			}
		}

		/// <summary>
		/// Returns null when NewPost fails or the body is empty; otherwise the reply is
		/// deserialized as Result&lt;R&gt;. The default timeout is in milliseconds, 300000 being
		/// 300 seconds.
		/// </summary>
		public Result<R> Query<R>(String url, String json, int timeout = 300000)
		{
			String text = NewPost(url, json, timeout, false);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			return JsonConvert.DeserializeObject<Result<R>>(text);
		}

		/// <summary>
		/// Runs a non-strict Query and maps only the first row. When there are no rows it returns
		/// default(T): null for reference types and zero or false for value types.
		/// </summary>
		public T QueryOne<T>(string sql, Object[] args = null)
		{
			var table = Query(sql, args);
			if (table.Rows.Count > 0)
			{
				var dr = table.Rows[0];
				var columns = table.Columns;
				var type = typeof(T);
				// For scalar T only the first column of the first row is read.
				if (IsScalar(type))
				{
					return Common.Utils.Converter.Convert<T>(dr[0]);
				}
				else
				{
					// T needs a public parameterless constructor, because
					// Activator.CreateInstance<T> builds the instance before properties are set.
					var tValue = Activator.CreateInstance<T>();
					foreach (DataColumn col in columns)
					{
						var name = col.ColumnName;
						// Each column name is run through PropertyUtils.ToCamelCase and then
						// looked up as a public property name. Columns with no matching property
						// are skipped, and properties with no matching column keep their initial
						// value.
						var prop = PropertyUtils.ToCamelCase(col.ColumnName);
						try
						{
							var property = type.GetProperty(prop);
							if (property != null)
							{
								// A NULL cell gives a non-nullable property its default; a value that
								// can't be converted raises an error naming the column.
								var value = Common.Utils.Converter.Convert(dr[name], property.PropertyType);
								property.SetValue(tValue, value == DBNull.Value ? null : value);
							}
						}
						catch (Exception ex)
						{
							throw new Exception($"Column {name}: {ex.Message}", ex);
						}
					}
					return tValue;
				}
			}
			return default;
		}

		/// <summary>
		/// Sends the same "/data" request as Query but maps each row straight to T without building
		/// a DataTable. No rows give an empty list, and a non-"success" status throws with the
		/// server's Message.
		/// </summary>
		public List<T> QueryList<T>(string sql, Object[] args = null)
		{
			Int32 timeout = 300;
			var date = DateTime.Now;
			StringBuilder triggerLog = new StringBuilder();
			triggerLog.AppendLine();
			triggerLog.AppendLine("---");
			triggerLog.AppendLine($"**QUERY {date.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss")}** ");
			triggerLog.AppendLine($"查询条件（超时设置: {timeout}秒）");
			triggerLog.AppendLine("```sql");
			triggerLog.AppendLine(sql);
			triggerLog.AppendLine("```");
			triggerLog.AppendLine("```json");
			triggerLog.AppendLine(JsonConvert.SerializeObject(args));
			triggerLog.AppendLine("```");
			try
			{
				if (String.IsNullOrWhiteSpace(URL))
				{
					throw new Exception("Server url can't be null");
				}
				String url = URL + "/data";
				var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.Accept = "application/json";
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.Method = "POST";
				httpWebRequest.Headers.Add("key", HttpUtility.UrlEncode(Key, Encoding.GetEncoding("UTF-8")));
				httpWebRequest.Headers.Add("secret", HttpUtility.UrlEncode(Secret, Encoding.GetEncoding("UTF-8")));
				httpWebRequest.KeepAlive = true;
				httpWebRequest.Timeout = timeout * 1000;
				var objParam = new SQLQueryObject { sql = sql, args = args };
				String jsonParam = JsonConvert.SerializeObject(objParam);
				byte[] postData = Encoding.GetEncoding("utf-8").GetBytes(jsonParam);
				using (Stream stream = httpWebRequest.GetRequestStream())
				{
					stream.Write(postData, 0, postData.Length);
					stream.Close();
				}
				var httpResponse = httpWebRequest.GetResponse();
				String json;
				using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
				{
					json = streamReader.ReadToEnd();
				}
				var result = JsonConvert.DeserializeObject<Result<JSONTable>>(json);
				if (result.Status == "success")
				{
					var list = new List<T>();
					var jsonTable = result.Data;
					foreach (var row in jsonTable.Data)
					{
						// The scalar check runs once per row, so a scalar T reads only the first
						// cell of each row.
						var type = typeof(T);
						if (IsScalar(type))
						{
							list.Add(Common.Utils.Converter.Convert<T>(row[0]));
						}
						else
						{
							var tValue = Activator.CreateInstance<T>();
							// Fields are mapped by ColumnMeta rather than by array order, so the
							// metadata order does not have to match the T properties.
							foreach (var meta in jsonTable.ColumnMeta)
							{
								var name = meta.Name;
								var prop = PropertyUtils.ToCamelCase(name);
								try
								{
									var property = type.GetProperty(prop);
									if (property != null)
									{
										// Idx is one-based, so a column with Idx 1 reads row[0]
										// and one with Idx 3 reads row[2].
										var value = Common.Utils.Converter.Convert(row[meta.Idx - 1], property.PropertyType);
										property.SetValue(tValue, value == DBNull.Value ? null : value);
									}
								}
								catch (Exception ex)
								{
									throw new Exception($"Column {name}: {ex.Message}", ex);
								}
							}
							list.Add(tValue);
						}
					}
					triggerLog.AppendLine("响应内容");
					triggerLog.AppendLine("```");
					triggerLog.AppendLine($"{ list.Count } 条");
					triggerLog.AppendLine("```");
					return list;
				}
				else
				{
					throw new Exception(result.Message);
				}
			}
			catch (Exception ex)
			{
				triggerLog.AppendLine("异常信息");
				triggerLog.AppendLine("```");
				triggerLog.AppendLine(ex.Message);
				triggerLog.AppendLine("```");
				throw ex;
			}
			finally
			{
				var totalConsumeTime = DateTime.Now.Subtract(date).Duration();
				triggerLog.AppendLine("总共耗时 " + totalConsumeTime.ToString("mm\\分ss\\秒"));
				Logger.Debug(triggerLog);
			}
		}
		
		/// <summary>
		/// Posts json to URL + url and returns the reply text. Only errors raised while getting or
		/// reading the response are caught; these are shown in a message box and give null. Errors
		/// raised while writing the body are outside the try and reach the caller. printResponse
		/// decides whether the log gets the full text or only its length.
		/// </summary>
		private string NewPost(string url, string json, int timeout, bool printResponse)
		{
			var date = DateTime.Now;
			StringBuilder triggerLog = new StringBuilder();
			triggerLog.AppendLine();
			triggerLog.AppendLine("---");
			triggerLog.AppendLine($"**POST {date.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss")}** ");
			// timeout is in milliseconds here; the log shows it divided by 1000, so 300000 appears
			// as 300.
			triggerLog.AppendLine($"提交内容（URL：{url}   超时设置：{timeout / 1000}秒）");
			triggerLog.AppendLine("```json");
			triggerLog.AppendLine(json);
			triggerLog.AppendLine("```");
			string text = string.Empty;
			var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL + url);
			httpWebRequest.Accept = "application/json";
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "POST";
			httpWebRequest.Headers.Add("key", HttpUtility.UrlEncode(Key, Encoding.GetEncoding("UTF-8")));
			httpWebRequest.Headers.Add("secret", HttpUtility.UrlEncode(Secret, Encoding.GetEncoding("UTF-8")));
			httpWebRequest.KeepAlive = true;
			httpWebRequest.Timeout = timeout;
			// With null or empty json no body is written and ContentLength is left unset.
			if (!string.IsNullOrEmpty(json))
			{
				byte[] bytes = Encoding.UTF8.GetBytes(json);
				httpWebRequest.ContentLength = bytes.Length;
				using (Stream stream = httpWebRequest.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
					stream.Close();
				}
			}
			try
			{
				// GetResponse throws a WebException for HTTP error statuses, so those end in the
				// catch as well.
				var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				System.IO.Stream responseStream = httpWebResponse.GetResponseStream();
				using (StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8))
				{
					text = streamReader.ReadToEnd();
				}
				if (printResponse)
				{
					triggerLog.AppendLine("响应内容");
					triggerLog.AppendLine("```");
					triggerLog.AppendLine(text);
					triggerLog.AppendLine("```");
				}
				else
				{
					triggerLog.AppendLine("响应内容");
					triggerLog.AppendLine("```");
					triggerLog.AppendLine($"字符串长度{text.Length}");
					triggerLog.AppendLine("```");
				}
				return text;
			}
			catch (Exception ex)
			{
				MessageBox.Show("提示-请求异常" + ex.Message);
				return null;
			}
			finally
			{
				var totalConsumeTime = DateTime.Now.Subtract(date).Duration();
				triggerLog.AppendLine("总共耗时 " + totalConsumeTime.ToString("mm\\分ss\\秒"));
				Logger.Debug(triggerLog);
			}
		}
		/// <summary>
		/// Works like NewPost, but the full reply text is always logged, and every failure after
		/// the body is written is logged and rethrown rather than turned into null.
		/// </summary>
		public string Post(string url, string json, int timeout = 300000)
		{
			var date = DateTime.Now;
			StringBuilder triggerLog = new StringBuilder();
			triggerLog.AppendLine();
			triggerLog.AppendLine("---");
			triggerLog.AppendLine($"**POST {date.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss")}** ");
			triggerLog.AppendLine($"提交内容（URL：{url}   超时设置：{timeout / 1000}秒）");
			triggerLog.AppendLine("```json");
			triggerLog.AppendLine(json);
			triggerLog.AppendLine("```");
			string text = string.Empty;
			var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL + url);
			httpWebRequest.Accept = "application/json";
			httpWebRequest.ContentType = "application/json";
			httpWebRequest.Method = "POST";
			httpWebRequest.Headers.Add("key", HttpUtility.UrlEncode(Key, Encoding.GetEncoding("UTF-8")));
			httpWebRequest.Headers.Add("secret", HttpUtility.UrlEncode(Secret, Encoding.GetEncoding("UTF-8")));
			httpWebRequest.KeepAlive = true;
			httpWebRequest.Timeout = timeout;
			if (!string.IsNullOrEmpty(json)) {
				byte[] bytes = Encoding.UTF8.GetBytes(json);
				httpWebRequest.ContentLength = bytes.Length;
				using (Stream stream = httpWebRequest.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
					stream.Close();
				}
			}
			try
			{
				var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				System.IO.Stream responseStream = httpWebResponse.GetResponseStream();
				using (StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8)) {
					text = streamReader.ReadToEnd();
				}
				triggerLog.AppendLine("响应内容");
				triggerLog.AppendLine("```");
				triggerLog.AppendLine(text);
				triggerLog.AppendLine("```");
				return text;
			}
			catch (Exception ex)
			{
				triggerLog.AppendLine("异常信息");
				triggerLog.AppendLine("```");
				triggerLog.AppendLine(ex.Message);
				triggerLog.AppendLine("```");
				throw ex;
			}
			finally
			{
				var totalConsumeTime = DateTime.Now.Subtract(date).Duration();
				triggerLog.AppendLine("总共耗时 " + totalConsumeTime.ToString("mm\\分ss\\秒"));
				Logger.Debug(triggerLog);
			}
		}

		/// <summary>
		/// Deserializes the text from Post as Result&lt;T&gt;; exceptions from Post pass through
		/// unchanged.
		/// </summary>
		public Result<T> Post<T>(String url, String json, int timeout = 300000)
		{
			String text = Post(url, json, timeout);
			if (text == null)
			{
				text = "";
			}
			return JsonConvert.DeserializeObject<Result<T>>(text);
		}

		/// <summary>
		/// 不採用此方法
		/// </summary>
		[Obsolete("后台所有方法应该都是纯Json格式参数，如有例外请及时优化，不允许使用该方法", true)]
		public Result<T> Post<T>(String uri, Dictionary<String, String> dic, int timeout = 300000)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = 0;
			foreach (KeyValuePair<String, String> current in dic)
			{
				if (num > 0)
				{
					stringBuilder.Append("&");
				}
				stringBuilder.AppendFormat("{0}={1}", current.Key, current.Value);
				num++;
			}
			string text = String.Empty;
			var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL + uri);
			httpWebRequest.Method = "POST";
			httpWebRequest.UserAgent = "GR/1.0";
			httpWebRequest.ContentType = "application/x-www-form-urlencoded";
			httpWebRequest.Headers.Add("x-requested-with", "XMLHttpRequest");
			httpWebRequest.Headers.Add("language", "zh_CN");
			httpWebRequest.Timeout = timeout;
			httpWebRequest.ProtocolVersion = new Version(1, 1);
			byte[] bytes = Encoding.UTF8.GetBytes(stringBuilder.ToString());
			httpWebRequest.ContentLength = bytes.Length;
			using (System.IO.Stream stream = httpWebRequest.GetRequestStream())
			{
				stream.Write(bytes, 0, bytes.Length);
				stream.Close();
			}
			var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			System.IO.Stream responseStream = httpWebResponse.GetResponseStream();
			using (StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8)) {
				text = streamReader.ReadToEnd();
			} 
			Logger.Debug("服务器返回：" + text);
			// After the body is read, the response is closed and the request aborted before the
			// text is deserialized.
			if (httpWebResponse != null)
			{
				httpWebResponse.Close();
			}
			if (httpWebRequest != null)
			{
				httpWebRequest.Abort();
			}
			return JsonConvert.DeserializeObject<Result<T>>(text);
		}

		/// <summary>
		/// A scalar T is read from the first cell of a row; any other T is filled property by property.
		/// </summary>
		private static Boolean IsScalar(Type type)
		{
			// Types are matched exactly, so enums, float, byte and Guid are not treated as scalar
			// and go down the property-mapping path instead.
			return type.Equals(typeof(string))
				|| type.Equals(typeof(int))
				|| type.Equals(typeof(int?))
				|| type.Equals(typeof(short))
				|| type.Equals(typeof(short?))
				|| type.Equals(typeof(long))
				|| type.Equals(typeof(long?))
				|| type.Equals(typeof(decimal))
				|| type.Equals(typeof(decimal?))
				|| type.Equals(typeof(Boolean))
				|| type.Equals(typeof(Boolean?))
				|| type.Equals(typeof(DateTime))
				|| type.Equals(typeof(DateTime?))
				|| type.Equals(typeof(double))
				|| type.Equals(typeof(double?));
		}

		
		/// <summary>
		/// One NLog logger is named after the current class; every request method writes its log
		/// through it.
		/// </summary>
		private Logger Logger { get; } = LogManager.GetCurrentClassLogger();
	}

	/// <summary>
	/// The request body for "/data". The lower-case property names are the JSON keys Json.NET
	/// writes, producing {"sql":…,"args":[…]}.
	/// </summary>
	class SQLQueryObject
	{
		public String sql { get; set; }

		public Object[] args { get; set; }
	}
}
