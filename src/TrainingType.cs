namespace Ixtezo.Sycle
{
	/// <summary>
	/// The kind of training; the names are written into training files and temp-file names.
	/// </summary>
	public enum TrainingType
	{
		None,
		PowerInterval,
		HeartRateInterval,
		HeartRateMaximumMeasurement,
		SimulatedGrade
	}
}
