namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Specifies the source of the TV video signal for TV triggering.
	public enum TVTriggerSource
	{
		/// <summary>
		/// SpectrumAnalyzer is 0 and so the default source of an unset field of this type.
		/// </summary>
		SpectrumAnalyzer,
		ExternalVideoInput
	}
}
