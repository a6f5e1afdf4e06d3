/*
 * Posts JSON to BaseUrl plus a relative path and deserializes the reply into Result<T>, logging
 * each request as a Markdown-style block at Debug level. Post first makes sure
 * ApplicationRuntime.Token holds a token, fetching one through GetToken when it is empty, and
 * sends it URL-encoded in a TOKEN header. GetToken logs in with the Account and Password
 * application properties against the ServiceControl.Url resource. Failures inside the request try
 * are shown in a message box and turned into null instead of being thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace Common
{
	public class DataRequestNew
	{
		static Logger Logger { get; } = LogManager.GetCurrentClassLogger();

		public string BaseUrl { get; set; }

		public DataRequestNew(string baseUrl)
		{
			BaseUrl = baseUrl;
		}

		/// <summary>
		/// Returns null when the private Post gives null or an empty body, so callers must check
		/// before reading Status.
		/// </summary>
		public Result<R> Query<R>(string url, string json, int timeout = 300000)
		{
			var response = Post(url, json, timeout, false);
			if (string.IsNullOrEmpty(response))
			{
				return null;
			}
			return JsonConvert.DeserializeObject<Result<R>>(response);
		}
		private string Post(string url, string json, int timeout, bool printResponse)
		{
			string token;
			// A null from GetToken is stored as well. The request then goes out without a TOKEN
			// header, and the next call tries to log in again.
			if (string.IsNullOrEmpty(ApplicationRuntime.Token))
			{
				token = GetToken(true);
				ApplicationRuntime.Token = token;
			}
			else
			{
				token = ApplicationRuntime.Token;
			}
			// 开始请求
			DateTime beginTime = DateTime.Now;
			StringBuilder logbuilder = new StringBuilder();
			logbuilder.AppendLine();
			logbuilder.AppendLine("---");
			logbuilder.AppendLine("**POST "+ beginTime.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss") + "** ");
			// Timeout is logged in whole seconds by integer division, so the default 300000 ms
			// shows as 300秒.
			logbuilder.AppendLine("提交内容（URL：" + url + "   超时设置：" + (timeout / 1000) + "秒）");
			logbuilder.AppendLine("```json");
			logbuilder.AppendLine(json);
			logbuilder.AppendLine("```");

			string ret = string.Empty;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + url);
			request.Accept = "application/json";
			request.ContentType = "application/json";
			request.Method = "POST";
			if (token != null) request.Headers.Add("TOKEN", HttpUtility.UrlEncode(token, Encoding.GetEncoding("UTF-8")));
			request.KeepAlive = true;
			request.Timeout = timeout;

			// This body write runs before the try, so a connection failure here reaches the caller
			// without the message box or the debug log from finally.
			if (!string.IsNullOrEmpty(json))
			{
				byte[] postdatabyte = Encoding.UTF8.GetBytes(json);
				request.ContentLength = postdatabyte.Length;
				//写入Byte类型的子节
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(postdatabyte, 0, postdatabyte.Length);
					stream.Close();
				}
			}

			try
			{
				// 读取返回结果
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				Stream resStream = response.GetResponseStream();
				using (StreamReader streamReader = new StreamReader(resStream, Encoding.UTF8))
				{
					ret = streamReader.ReadToEnd();
				}
				if (printResponse)
				{
					logbuilder.AppendLine("响应内容");
					logbuilder.AppendLine("```");
					logbuilder.AppendLine(ret);
					logbuilder.AppendLine("```");
				}
				else
				{
					logbuilder.AppendLine("响应内容");
					logbuilder.AppendLine("```");
					logbuilder.AppendLine("字符串长度" + ret.Length);
					logbuilder.AppendLine("```");
				}

				// The reply must parse to a JSON object with a status field. Any other shape
				// throws inside the try, so the call returns null after the message box.
				JObject responseObject = (JObject)JsonConvert.DeserializeObject(ret);
				// On an invalid-token reply a new token is stored for later calls, but this call
				// is not repeated and the error reply is still returned.
				if ("error".Equals(responseObject["status"].ToString()) && "token无效".Equals(responseObject["message"].ToString()))
				{
					logbuilder.AppendLine("Token超期/不正确");
					logbuilder.AppendLine("```");
					logbuilder.AppendLine("提示:" + responseObject["message"].ToString());
					logbuilder.AppendLine("```");
					token = GetToken(true);
					ApplicationRuntime.Token = token;
					logbuilder.AppendLine("```");
					logbuilder.AppendLine("重新获取Token");
					logbuilder.AppendLine("```");
				}
				return ret;
			}
			catch (System.Exception e)
			{
				Logger.Error(e, "提示-请求异常");
				System.Windows.MessageBox.Show("提示-请求异常" + e.Message);
				return null;
			}
			finally
			{
				// 请求后默认打印日志
				TimeSpan timeSpan = System.DateTime.Now.Subtract(beginTime).Duration();
				// The mm and ss parts drop whole hours, so a call lasting 1 h 2 min 5 s logs as
				// 02分05秒.
				logbuilder.AppendLine("总共耗时 " + timeSpan.ToString("mm\\分ss\\秒"));
				Logger.Debug(logbuilder);
			}
		}
		/// <summary>
		/// Static and independent of BaseUrl: it reads its server, account and password from the
		/// running WPF Application, so it throws before the try when any of them is missing.
		/// </summary>
		public static string GetToken(bool printResponse, int timeout = 3000000)
		{
			// 开始请求
			String serviceAddress = Application.Current.FindResource("ServiceControl.Url").ToString();
			String account = Application.Current.Properties["Account"].ToString();
			String password = Application.Current.Properties["Password"].ToString();
			DateTime beginTime = DateTime.Now;
			StringBuilder logbuilder = new StringBuilder();
			logbuilder.AppendLine();
			logbuilder.AppendLine("---");
			logbuilder.AppendLine("**POST " + beginTime.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss") + "** ");
			logbuilder.AppendLine("提交内容（URL：" + serviceAddress + "   超时设置：" + (timeout / 1000) + "秒）");
			logbuilder.AppendLine("```");
			logbuilder.AppendLine(" 用户名" + account);
			logbuilder.AppendLine("```");

			string ret = string.Empty;
			// The account and password go in the form body, not in the URL, so no log keeps them.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(serviceAddress + "/AuthService/login");
			request.Accept = "application/json";
			request.ContentType = "application/x-www-form-urlencoded";
			request.Method = "POST";

			request.KeepAlive = true;
			request.Timeout = timeout;

			try
			{
				byte[] postdatabyte = Encoding.UTF8.GetBytes("account=" + HttpUtility.UrlEncode(account) + "&password=" + HttpUtility.UrlEncode(password));
				request.ContentLength = postdatabyte.Length;
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(postdatabyte, 0, postdatabyte.Length);
				}
				// 读取返回结果
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				Stream resStream = response.GetResponseStream();
				using (StreamReader streamReader = new StreamReader(resStream, Encoding.UTF8))
				{
					ret = streamReader.ReadToEnd();
				}
				logbuilder.AppendLine("响应内容");
				logbuilder.AppendLine("```");
				logbuilder.AppendLine("字符串长度" + ret.Length);
				logbuilder.AppendLine("```");
				// Only a status of exactly "success" yields a token, and any other status gives
				// null. A reply with no data throws into the catch.
				Result<User> result = JsonConvert.DeserializeObject<Result<User>>(ret);
				if ("success".Equals(result.Status))
				{
					return result.Data.token;
				}
				else
				{
					return null;
				}

			}
			catch (System.Exception e)
			{
				MessageBox.Show("提示-请求异常" + e.Message);
				return null;
			}
			finally
			{
				// 请求后默认打印日志
				TimeSpan timeSpan = System.DateTime.Now.Subtract(beginTime).Duration();
				logbuilder.AppendLine("总共耗时 " + timeSpan.ToString("mm\\分ss\\秒"));
				Logger.Debug(logbuilder);
			}
		}
		/// <summary>
		/// 执行POST请求
		/// </summary>
		public Result<T> Post<T>(string url, string json, int timeout = 300000)
		{
			var response = Post(url, json, timeout, false);
			// Unlike Query, a failed request is turned into an empty string and still passed to
			// the deserializer.
			if (response == null)
			{
				response = "";
			}
			return JsonConvert.DeserializeObject<Result<T>>(response);
		}
	}
}
