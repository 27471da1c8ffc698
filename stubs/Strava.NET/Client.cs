// Stand-in for the Strava.NET client library (namespace Strava.NET.Client): the access token
// setting, the connection to the service and its errors. The service is Service/Account.cs.
using System;
using System.Collections.Generic;
using System.IO;
using Strava.NET.Service;

namespace Strava.NET.Client
{
	/// <summary>Settings shared by every call; the service takes the "access_token" entry.</summary>
	public class Configuration
	{
		public static Dictionary<string, string> ApiKey = new Dictionary<string, string>();
	}

	/// <summary>
	/// The connection to the service: the account is the folder STRAVA_STANDIN_DIR, by default
	/// StravaStandIn in the local application data folder.
	/// </summary>
	public class ApiClient
	{
		readonly string mFolder;

		public ApiClient()
		{
			mFolder = Environment.GetEnvironmentVariable("STRAVA_STANDIN_DIR");
			if (string.IsNullOrEmpty(mFolder))
			{
				mFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StravaStandIn");
			}
		}

		/// <summary>Every call needs an access token, or the service answers 401.</summary>
		internal Account Call(string operation)
		{
			string token;
			if (!Configuration.ApiKey.TryGetValue("access_token", out token) || string.IsNullOrEmpty(token))
			{
				throw new ApiException("Error calling " + operation + ": Authorization Error");
			}
			return new Account(mFolder);
		}
	}

	/// <summary>A call the service refused.</summary>
	public class ApiException : Exception
	{
		public ApiException(string message) : base(message)
		{
		}
	}
}
