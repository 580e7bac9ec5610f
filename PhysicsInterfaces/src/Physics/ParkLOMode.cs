namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Configures the Spectrum Analyzer Park Lo mode.
	public enum ParkLOMode
	{
		/// <summary>
		/// Off is 0 and therefore the default of an unset field of this type.
		/// </summary>
		Off,
		DefaultFrequency,
		UserFrequency
	}
}
