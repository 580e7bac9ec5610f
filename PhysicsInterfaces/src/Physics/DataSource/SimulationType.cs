namespace Agilent.Physics.DataSource
{
	//
	// SUMMARY:
	//     Determines whether simulation data is derived from instruments or simulated.
	public enum SimulationType
	{
		/// <summary>
		/// Normal is 0 and so the default of an unset field of this type.
		/// </summary>
		Normal,
		Noise,
		CW,
		Pulse,
		ADS
	}
}
