/*
 * Keeps a ride sample in public fields; the copy constructor and Clear both go through Update, so
 * a field left out there is neither copied nor reset.
 */
namespace Ixtezo.Sycle
{
	/// <summary>
	/// One live sample of the ride: what the sensors report and what the ride has added up so far.
	/// </summary>
	public class SycleData
	{
		public double mDistance;
		public double mSpeed;
		public double mElapsedTime;
		public double mElevation;
		public double mElevationGain;
		public double mPowerWatts;
		public double mPowerPercentOfFtp;
		public float mHeartRate;
		public float mHeartRRInterval;
		public float mCadence;
		public float mMinimumHeartRateTarget;
		public float mMaximumHeartRateTarget;

		public SycleData()
		{
		}

		public SycleData(SycleData other)
		{
			Update(other);
		}

		/// <summary>
		/// Overwrites this sample in place, so holders of a reference see the new values; a null
		/// other throws.
		/// </summary>
		public void Update(SycleData other)
		{
			mDistance = other.mDistance;
			mSpeed = other.mSpeed;
			mElapsedTime = other.mElapsedTime;
			mElevation = other.mElevation;
			mElevationGain = other.mElevationGain;
			mPowerWatts = other.mPowerWatts;
			mPowerPercentOfFtp = other.mPowerPercentOfFtp;
			mHeartRate = other.mHeartRate;
			mHeartRRInterval = other.mHeartRRInterval;
			mCadence = other.mCadence;
			mMinimumHeartRateTarget = other.mMinimumHeartRateTarget;
			mMaximumHeartRateTarget = other.mMaximumHeartRateTarget;
		}

		/// <summary>
		/// Copies a new instance's default values, leaving every field 0.
		/// </summary>
		public void Clear()
		{
			Update(new SycleData());
		}
	}
}
