// Stand-in for the Facebook SDK (a sign-in service): it prints what it would send and signs in one test account
// whose id, first name and friends come from the FB_ID, FB_FIRST_NAME and FB_FRIENDS settings. The login is kept
// in the data folder, as the SDK keeps its token between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity {

	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult {
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }

	class Result : IGraphResult, ILoginResult, IAppRequestResult {
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
	}

	public static class Utilities {
		public static string ToCommaSeparateList(IEnumerable<string> list) => string.Join(",", list);
	}

	public static class FB {
		static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;
		static string userId => Setting("FB_ID", "100001");
		static string token => Path.Combine(Application.dataPath, "facebook-login.txt");
		static void Print(string s) => Engine.Print("[facebook] " + s);

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => File.Exists(token);

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) {
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void ActivateApp() => Print("activate app");

		/// <summary>
		/// valueToSum is dropped, and only the event name and parameters are printed, while the SDK
		/// logs the sum with the event.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
			Print("event " + logEvent + (parameters == null ? string.Empty : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value))));

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) {
			File.WriteAllText(token, userId);
			Print("login " + Setting("FB_FIRST_NAME", "Alex") + " (" + string.Join(",", permissions) + ")");
			// The result holds no error, no dictionary and no token, and it arrives before the
			// call returns; the SDK's login is asynchronous and carries an access token.
			callback(new Result());
		}

		public static void LogOut() {
			File.Delete(token);
			Print("logout");
		}

		/// <summary>
		/// method and formData are ignored, so a POST or DELETE is answered as a GET of the same
		/// path.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null) {
			Print("api " + query);
			var r = new Result();
			string path = query.Split('?')[0];
			if (!IsLoggedIn)
				r.Error = "not logged in";
			else if (path == "me")
				r.ResultDictionary = new Dictionary<string, object> {
					["id"] = userId, ["first_name"] = Setting("FB_FIRST_NAME", "Alex"), ["email"] = userId + "@example.com",
					["gender"] = "male", ["age_range"] = new Dictionary<string, object> { ["min"] = 21 } };
			else if (path == "me/friends")
				r.ResultDictionary = new Dictionary<string, object> { ["data"] = Setting("FB_FRIENDS", "100002,100003,100004").Split(',')
					.Where(id => id.Length > 0).Select(id => (object)new Dictionary<string, object> { ["id"] = id }).ToList() };
			else if (path.EndsWith("/picture") && !path.StartsWith("/")) {
				string id = path.Split('/')[0] == "me" ? userId : path.Split('/')[0];
				r.ResultDictionary = new Dictionary<string, object> { ["data"] = new Dictionary<string, object> { ["url"] = "http://graph.facebook.example/" + id + "/picture" } };
			} else
				r.Error = "unknown request";
			callback?.Invoke(r);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
				int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null) {
			Print("app request to " + string.Join(",", to ?? new string[0]) + ": " + message);
			callback?.Invoke(new Result());
		}
	}
}
