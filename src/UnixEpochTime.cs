/*
 * Holds a time as whole seconds since the Unix epoch. It is built from seconds, from a DateTime or
 * from the current clock, and converts back to a UTC or local DateTime.
 */
using System;

// Hanterar epokhstid i sekunder (UNIX-time)
namespace Ixtezo.Sycle
{
	class UnixEpochTime
	{
		long mSeconds;

		// Začiatok epochy
		public UnixEpochTime()
		{
			mSeconds = 0;
		}

		public UnixEpochTime(long seconds)
		{
			mSeconds = seconds;
		}

		public UnixEpochTime(DateTime dateTime)
		{
			// Local and Unspecified values are taken as local time and Utc values as offset zero.
			// Fractional seconds are truncated.
			DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime);
			mSeconds = dateTimeOffset.ToUnixTimeSeconds();
		}

		public static UnixEpochTime Now
		{ 
			get
			{
				DateTimeOffset dateTimeOffset = new DateTimeOffset(DateTime.Now);

				return new UnixEpochTime(dateTimeOffset.ToUnixTimeSeconds()); 
			} 
		}

		// Vráti (UTC) čas v DateTime
		public DateTime DateTime
		{
			get
			{
				DateTimeOffset offset = DateTimeOffset.FromUnixTimeSeconds(mSeconds);
				return offset.DateTime;
			}
		}

		public DateTime LocalDateTime
		{
			get
			{
				DateTimeOffset offset = DateTimeOffset.FromUnixTimeSeconds(mSeconds);
				return offset.LocalDateTime;
			}
		}

		public void AddDays(int days)
		{
			mSeconds += (int)(TimeSpan.FromDays(days).TotalSeconds);
		}

		public Int64 TotalSeconds { get { return mSeconds; } }
	}
}
