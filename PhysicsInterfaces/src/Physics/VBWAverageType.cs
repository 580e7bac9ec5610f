namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Specifies the discrete types of trace averaging performed on raw-ADC or post-RBW
	//     power traces when VBW is finite.
	public enum VBWAverageType
	{
		/// <summary>
		/// LogPowerAverage is 0 and so the default averaging of an unset field of this type.
		/// </summary>
		LogPowerAverage,
		PowerAverage,
		VoltageAverage
	}
}
