namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Specifies the field in a TV video signal to trigger off.
	public enum TVTriggerField
	{
		/// <summary>
		/// EntireFrame is 0 and so the default field of an unset field of this type.
		/// </summary>
		EntireFrame,
		FieldOne,
		FieldTwo
	}
}
