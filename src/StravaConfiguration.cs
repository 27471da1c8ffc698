/*
 * Holds the program's Strava settings and OAuth tokens as one shared instance, stored in the
 * "Strava" element under the first node of the configuration file. The first GetConfiguration call
 * builds it. The constructor loads the stored values with Read, then gets the client id and secret
 * from the native library. GetAuthToken and RefreshAuthentication post to the token endpoint and
 * copy the returned token fields. They call Save only when no error came back, so the file holds
 * the latest accepted tokens. LastEpoch and ExpiresAt expose stored seconds values as time
 * objects.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using RestSharp;
using Newtonsoft.Json.Linq;

namespace Ixtezo.Sycle
{
	internal class StravaConfiguration
	{
		#region External imports
		/// <summary>
		/// Each native value is read in two steps: a size call, then a fill call into a buffer of
		/// that size. The constructor calls them in that order.
		/// </summary>
		[DllImport("Ixtezo.Sycle.Kiki.dll", EntryPoint = "GetClientIdSize", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int GetClientIdSize();

		[DllImport("Ixtezo.Sycle.Kiki.dll", EntryPoint = "GetClientId", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int GetClientId(byte[] clientId, int size);

		[DllImport("Ixtezo.Sycle.Kiki.dll", EntryPoint = "GetClientSecretSize", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int GetClientSecretSize();

		[DllImport("Ixtezo.Sycle.Kiki.dll", EntryPoint = "GetClientSecret", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.I4)]
		private static extern int GetClientSecret(byte[] clientSecret, int size);
		#endregion

		internal enum Type
		{
			ReRideActivity,
			SimulatedGradeActivity,
			Workout,
			Ride
		};
		internal bool mUseStrava;
		internal bool mAutomaticAuthentication;
		internal string mClientId = string.Empty;
		internal string mClientSecret = string.Empty;
		/// <summary>
		/// Tokens and expiry values are kept as the raw text of the token reply and are written
		/// back unchanged by Save.
		/// </summary>
		internal string mAccessToken;
		internal string mRefreshToken;
		string mExpiresIn;
		string mExpiresAt;
		/// <summary>
		/// Seconds value that is read and written through LastEpoch. Download passes it to the
		/// activity query.
		/// </summary>
		long mLastEpoch;

		private StravaConfiguration()
		{
			mAccessToken = string.Empty;
			mRefreshToken = string.Empty;
			mExpiresIn = string.Empty;
			mExpiresAt = string.Empty;
			mLastEpoch = 0;
			// Read runs before the client values are fetched. If the Strava section is missing or
			// the XML cannot be parsed, Read creates the section and writes it.
			Read();

			// Get client id and client secret
			int size = GetClientIdSize();
			// Each byte becomes one char with the same code, so the string has exactly size chars.
			// For example, bytes 0x61 0x62 give "ab".
			byte[] b = new byte[size];
			GetClientId(b, size);
			mClientId = string.Empty;
			foreach (byte byteval in b)
			{
				mClientId += ((char)byteval).ToString();
			}

			size = GetClientSecretSize();
			b = new byte[size];
			GetClientSecret(b, size);
			mClientSecret = string.Empty;
			foreach (byte byteval in b)
			{
				mClientSecret += ((char)byteval).ToString();
			}
		}

		private static StravaConfiguration mStravaConfiguration;
		/// <summary>
		/// Creates the instance lazily on the first call, which is when the file is read and the
		/// native library is first used. Later calls return the same object, so all callers share
		/// one set of settings and tokens.
		/// </summary>
		internal static StravaConfiguration GetConfiguration()
		{
			if (mStravaConfiguration == null)
			{
				mStravaConfiguration = new StravaConfiguration();
			}
			return mStravaConfiguration;
		}

		/// <summary>
		/// Only an XmlException, either from parsing or from a missing Strava node, leads to
		/// creating the section. Any other exception is swallowed: a missing file, a missing child
		/// element or an unparsable value. The fields read before the failure keep their new values
		/// and the rest keep their defaults.
		/// </summary>
		private void Read()
		{
			XmlDocument xml = new XmlDocument();
			try
			{
				xml.Load(Configuration.FileName);
				XmlNode node = xml.FirstChild.SelectSingleNode("Strava");
				if (node == null)
				{
					throw new System.Xml.XmlException("No node found.");
				}
				XmlNode option = node.SelectSingleNode("UseStrava");
				// bool.Parse accepts "True" and "False" in any letter case, which matches what
				// Save writes with bool.ToString.
				mUseStrava = bool.Parse(option.InnerText);
				option = node.SelectSingleNode("AutomaticAuthentication");
				mAutomaticAuthentication = bool.Parse(option.InnerText);
				option = node.SelectSingleNode("AccessToken");
				mAccessToken = option.InnerText;
				option = node.SelectSingleNode("RefreshToken");
				mRefreshToken = option.InnerText;
				option = node.SelectSingleNode("ExpiresIn");
				mExpiresIn = option.InnerText;
				option = node.SelectSingleNode("ExpiresAt");
				mExpiresAt = option.InnerText;
				option = node.SelectSingleNode("LastEpoch");
				mLastEpoch = long.Parse(option.InnerText);
			}
			catch (XmlException)
			{
				// The empty node is saved first because Save reloads the file and expects "Strava"
				// to exist already. If Load failed before reading a root, an empty root is made first.
				System.Xml.XmlNode newNode = xml.CreateElement("Strava");
				(xml.FirstChild ?? xml.AppendChild(xml.CreateElement("Sycle.Configuration"))).AppendChild(newNode);
				xml.Save(Configuration.FileName);
				Save();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Rewrites the Strava element from the current fields. The file is reloaded first, so
		/// other sections are kept. The file must exist and have a Strava element under its first
		/// node. RemoveAll clears the old children before the same seven elements that Read looks
		/// up are appended.
		/// </summary>
		internal void Save()
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(Configuration.FileName);
			XmlNode node = xml.FirstChild.SelectSingleNode("Strava");
			node.RemoveAll();
			XmlNode option = xml.CreateElement("UseStrava");
			node.AppendChild(option);
			option.InnerText = mUseStrava.ToString();
			option = xml.CreateElement("AutomaticAuthentication");
			node.AppendChild(option);
			option.InnerText = mAutomaticAuthentication.ToString();
			option = xml.CreateElement("AccessToken");
			node.AppendChild(option);
			option.InnerText = mAccessToken;
			option = xml.CreateElement("RefreshToken");
			node.AppendChild(option);
			option.InnerText = mRefreshToken;
			option = xml.CreateElement("ExpiresIn");
			node.AppendChild(option);
			option.InnerText = mExpiresIn;
			option = xml.CreateElement("ExpiresAt");
			node.AppendChild(option);
			option.InnerText = mExpiresAt;
			option = xml.CreateElement("LastEpoch");
			node.AppendChild(option);
			option.InnerText = mLastEpoch.ToString();
			xml.Save(Configuration.FileName);
		}

		/// <summary>
		/// Trades exchangeToken, sent as the code parameter, for tokens. The response body is
		/// wrapped in brackets so that a single JSON object parses as a one-element array. Each
		/// token field is copied as soon as its property is seen.
		/// </summary>
		internal void GetAuthToken(string exchangeToken)
		{
			var client = new RestClient("https://www.strava.com/oauth/token" + "?client_id=" + mClientId + "&client_secret=" + mClientSecret + "&code=" + exchangeToken + "&grant_type=authorization_code");
			client.Timeout = -1;
			var request = new RestRequest(Method.POST);
			IRestResponse response = client.Execute(request);

			JArray a = Newtonsoft.Json.Linq.JArray.Parse("[" + response.Content + "]");
			string strErrors = string.Empty;

			// Iterate the token response returned from Strava.
			foreach (JObject jobject in a.Children<JObject>())
			{
				foreach (JProperty jproperty in jobject.Properties())
				{
					// Parse relevant properties
					if (jproperty.Name == "access_token")
					{
						mAccessToken = jproperty.Value.ToString();
					}
					if (jproperty.Name == "refresh_token")
					{
						mRefreshToken = jproperty.Value.ToString();
					}
					if (jproperty.Name == "expires_in")
					{
						mExpiresIn = jproperty.Value.ToString();
					}
					if (jproperty.Name == "expires_at")
					{
						mExpiresAt = jproperty.Value.ToString();
					}
					if (jproperty.Name == "errors")
					{
						strErrors = jproperty.Value.ToString();
					}
				}
			}
			// Here only an "errors" property counts as failure. The token fields may already hold
			// new values in that case, but they are not saved.
			if (strErrors.Length == 0)
			{
				Save();
			}
		}

		/// <summary>
		/// Parses the stored expiry as whole seconds and converts it to local time. Int32.Parse
		/// throws on the empty string that is kept before any token reply has been stored.
		/// </summary>
		internal DateTime ExpiresAt
		{
			get
			{
				UnixEpochTime epoch = new UnixEpochTime(Int32.Parse(mExpiresAt));
				return epoch.LocalDateTime;
			}
		}

		/// <summary>
		/// Uses the stored refresh token to get new tokens. It copies and saves the returned fields
		/// the same way GetAuthToken does.
		/// </summary>
		internal string RefreshAuthentication()
		{
			var client = new RestClient("https://www.strava.com/oauth/token" + "?client_id=" + mClientId + "&client_secret=" + mClientSecret + "&grant_type=refresh_token" + "&refresh_token=" + mRefreshToken);
			client.Timeout = -1;
			var request = new RestRequest(Method.POST);
			IRestResponse response = client.Execute(request);

			JArray a = Newtonsoft.Json.Linq.JArray.Parse("[" + response.Content + "]");
			// A request that got no reply (a network failure) is an error too; its body is empty.
			string strErrors = response.ResponseStatus == ResponseStatus.Completed ? string.Empty : response.ResponseStatus + ": " + response.ErrorMessage;

			// Iterate the token response returned from Strava.
			foreach (JObject jobject in a.Children<JObject>())
			{
				foreach (JProperty jproperty in jobject.Properties())
				{
					// Parse relevant properties
					if (jproperty.Name == "access_token")
					{
						mAccessToken = jproperty.Value.ToString();
					}
					if (jproperty.Name == "refresh_token")
					{
						mRefreshToken = jproperty.Value.ToString();
					}
					if (jproperty.Name == "expires_in")
					{
						mExpiresIn = jproperty.Value.ToString();
					}
					if (jproperty.Name == "expires_at")
					{
						mExpiresAt = jproperty.Value.ToString();
					}
					if (jproperty.Name == "errors")
					{
						strErrors = jproperty.Value.ToString();
					}
				}
			}
			if (strErrors.Length == 0)
			{
				Save();
			}
			// An empty string means success. Otherwise the raw "errors" JSON text, or the failed
			// request's status and message, is returned to the caller.
			return strErrors;
		}

		/// <summary>
		/// The setter only changes the field; Save must run to write it to the file.
		/// </summary>
		internal UnixEpochTime LastEpoch
		{
			get
			{
				return new UnixEpochTime(mLastEpoch);
			}
			set
			{
				mLastEpoch = value.TotalSeconds;
			}
		}
	};
}
