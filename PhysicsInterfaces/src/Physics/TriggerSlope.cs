namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Identifies the polarity of the video signal you want to trigger on.
	public enum TriggerSlope
	{
		/// <summary>
		/// Positive is 0 and so the default slope of an unset field of this type.
		/// </summary>
		Positive,
		Negative
	}
}
