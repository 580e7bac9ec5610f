namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Specifies the user-port lines.
	public enum UserPortLine
	{
		/// <summary>
		/// Off is 0 and so the default of an unset field of this type.
		/// </summary>
		Off,
		Neutral,
		L1,
		L2,
		L3
	}
}
