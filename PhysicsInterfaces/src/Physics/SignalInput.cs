namespace Agilent.Physics
{
	/// <summary>
	/// SigIDs for the abstract signal paths.
	/// </summary>
	public enum SignalInput
	{
		/// <summary>
		/// Members take implicit values from 0 in declared order, so new inputs must go at the end
		/// to keep the numbers of existing ones.
		/// </summary>
		FpMainRf,            // main front panel
		Fp50MHzCW,           // 50 MHz Cal path
		Fp322pt5MHzCOMB,     // 322.5 MHz cal path
		Fp4800MHzCW,         // 4800 MHz cal path
		FpExternalIF,        // IF input front panel
		FpUnPreSelected,     // before the OB filter input front panel

		/// <summary>
		/// The blank-line groups do not change the numbering; ECal50MHzCW follows FpUnPreSelected
		/// directly as 6.
		/// </summary>
		ECal50MHzCW,
		Fp4800MHzComb,
		FpWideBandNoiseSource,
		Fp22pt5MHzCOMB,

		RfInput1,
		RFInputOutput1,
		RFInputOutput2,
		FpSecondaryRf,
		FpMainRfPort2, // 2nd SA front panel input

		RFHalfDuplex1,
		RFHalfDuplex2,
		Loopback_1,
		Loopback_2,
		RFInputOutput3,
		RFInputOutput4
	};
}
