namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Specifies the VISA interface type.
	public enum VisaInterfaceType
	{
		/// <summary>
		/// NONE is 0, so an unset field of this type means no interface.
		/// </summary>
		NONE,
		GPIB,
		USB,
		TCPIP,
		ILB
	}
}
