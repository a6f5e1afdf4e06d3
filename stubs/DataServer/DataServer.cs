// Stand-in for the Java data server that DataRequest talks to, which can't be had here: it answers
// POST /data with real SQL run on an in-memory SQLite database seeded from a SQL file.
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
	public class DataServer
	{
		private readonly HttpListener listener = new HttpListener();

		private readonly SqliteConnection connection = new SqliteConnection("Data Source=:memory:");

		private readonly String key;

		private readonly String secret;

		public DataServer(int port, String key, String secret, String seedFile)
		{
			this.key = key;
			this.secret = secret;
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = File.ReadAllText(seedFile);
				command.ExecuteNonQuery();
			}
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		}

		public static void Main(String[] args)
		{
			if (args.Length < 4)
			{
				Console.WriteLine("Usage: DataServer.exe PORT KEY SECRET SEEDFILE");
				return;
			}
			new DataServer(int.Parse(args[0]), args[1], args[2], args[3]).Start();
			Console.WriteLine($"DataServer listening on http://127.0.0.1:{args[0]}/");
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (Exception)
					{
						// The listener was stopped.
						return;
					}
					Answer(context);
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
			connection.Close();
		}

		private void Answer(HttpListenerContext context)
		{
			JObject answer;
			try
			{
				if (context.Request.Url.AbsolutePath != "/data")
				{
					throw new Exception("Not found: " + context.Request.Url.AbsolutePath);
				}
				// DataRequest URL-encodes both headers.
				if (WebUtility.UrlDecode(context.Request.Headers["key"]) != key || WebUtility.UrlDecode(context.Request.Headers["secret"]) != secret)
				{
					throw new Exception("Wrong key or secret");
				}
				JObject body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = JObject.Parse(reader.ReadToEnd());
				}
				answer = new JObject { ["status"] = "success", ["data"] = Query((String)body["sql"], body["args"] as JArray) };
			}
			catch (Exception ex)
			{
				answer = new JObject { ["status"] = "error", ["message"] = ex.Message };
			}
			var bytes = Encoding.UTF8.GetBytes(answer.ToString());
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private JObject Query(String sql, JArray args)
		{
			using (var command = connection.CreateCommand())
			{
				// SQLite binds only numbered or named parameters, so JDBC's ? become ?1, ?2, …
				var count = 0;
				command.CommandText = Regex.Replace(sql, @"\?", match => "?" + ++count);
				for (var i = 0; args != null && i < args.Count; i++)
				{
					command.Parameters.AddWithValue("?" + (i + 1), ((JValue)args[i]).Value ?? DBNull.Value);
				}
				using (var reader = command.ExecuteReader())
				{
					var names = new JArray();
					var metas = new JArray();
					var javaTypes = new String[reader.FieldCount];
					for (var i = 0; i < reader.FieldCount; i++)
					{
						javaTypes[i] = JavaType(reader.GetDataTypeName(i));
						names.Add(reader.GetName(i));
						metas.Add(new JObject { ["idx"] = i + 1, ["name"] = reader.GetName(i), ["javaType"] = javaTypes[i] });
					}
					var data = new JArray();
					while (reader.Read())
					{
						var row = new JArray();
						for (var i = 0; i < reader.FieldCount; i++)
						{
							if (reader.IsDBNull(i))
							{
								row.Add(JValue.CreateNull());
							}
							else if (javaTypes[i] == "java.sql.Timestamp")
							{
								// A stored local time goes out as epoch milliseconds.
								row.Add(new DateTimeOffset(reader.GetDateTime(i)).ToUnixTimeMilliseconds());
							}
							else if (javaTypes[i] == "java.lang.Boolean")
							{
								row.Add(reader.GetBoolean(i));
							}
							else
							{
								row.Add(reader.GetValue(i));
							}
						}
						data.Add(row);
					}
					return new JObject { ["columnCount"] = reader.FieldCount, ["columnNames"] = names, ["columnMeta"] = metas, ["data"] = data };
				}
			}
		}

		/// <summary>
		/// The Java class that a JDBC driver reports for a column's declared type.
		/// </summary>
		private static String JavaType(String declaredType)
		{
			switch (declaredType.ToUpperInvariant())
			{
				case "SMALLINT":
					return "java.lang.Short";
				case "INT":
				case "INTEGER":
					return "java.lang.Integer";
				case "BIGINT":
					return "java.lang.Long";
				case "DECIMAL":
				case "NUMERIC":
					return "java.math.BigDecimal";
				case "TIMESTAMP":
				case "DATETIME":
					return "java.sql.Timestamp";
				case "BOOLEAN":
					return "java.lang.Boolean";
				default:
					return "java.lang.String";
			}
		}
	}
}
