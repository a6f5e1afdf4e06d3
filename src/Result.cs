/*
 * JSON reply envelope mapped from the status, data and message keys. SUCCESS and ERROR name the
 * status values that replies are compared against.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Common {
	public class Result<T> {

		public const string SUCCESS = "success";
		public const string ERROR = "error";
		[JsonProperty("status")]
		public string Status {
			get;
			set;
		}
		[JsonProperty("data")]
		public T Data {
			get;
			set;
		}
		[JsonProperty("message")]
		public String Message {
			get;
			set;
		}


	}
}
