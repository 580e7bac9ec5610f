namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Identifies the polarity of the trigger output signal.
	public enum TriggerOutPolarity
	{
		/// <summary>
		/// Positive is 0 and so the default polarity of an unset field of this type.
		/// </summary>
		Positive,
		Negative
	}
}
