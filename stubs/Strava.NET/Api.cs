// Stand-in for the Strava.NET client library (namespace Strava.NET.Api): the uploads, activities
// and streams calls, answered in process by the service in Service/Account.cs.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Strava.NET.Client;
using Strava.NET.Model;

namespace Strava.NET.Api
{
	public class UploadsApi
	{
		readonly ApiClient mClient;

		public UploadsApi(ApiClient apiClient = null)
		{
			mClient = apiClient ?? new ApiClient();
		}

		/// <summary>Keeps the file; the service makes the activity from it while the upload is processed.</summary>
		public Upload CreateUpload(Stream file, string name, string description, string trainer, string commute, string dataType, string activityType, string externalId)
		{
			return ToUpload(mClient.Call("CreateUpload").AddUpload(file, name, trainer, dataType, activityType));
		}

		public Upload GetUploadById(long? uploadId)
		{
			return ToUpload(mClient.Call("GetUploadById").GetUpload(uploadId.Value));
		}

		static Upload ToUpload(JObject upload)
		{
			return new Upload { Id = (long)upload["id"], Status = (string)upload["status"] };
		}
	}

	public class ActivitiesApi
	{
		readonly ApiClient mClient;

		public ActivitiesApi(ApiClient apiClient = null)
		{
			mClient = apiClient ?? new ApiClient();
		}

		/// <summary>The athlete's activities that started between after and before (epoch seconds), as the service's JSON array text.</summary>
		public string GetLoggedInAthleteActivitiesEx(int? before, int? after, int? page, int? perPage)
		{
			return mClient.Call("GetLoggedInAthleteActivities").ListActivities(before, after, page ?? 1, perPage ?? 30);
		}
	}

	public class StreamsApi
	{
		readonly ApiClient mClient;

		public StreamsApi(ApiClient apiClient = null)
		{
			mClient = apiClient ?? new ApiClient();
		}

		/// <summary>The requested streams the activity has; the set is always keyed by type.</summary>
		public StreamSet GetActivityStreams(long? id, List<string> keys, bool? keyByType)
		{
			return mClient.Call("GetActivityStreams").GetStreams(id.Value, keys).ToObject<StreamSet>();
		}
	}
}
