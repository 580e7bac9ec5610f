namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Identifies the trigger output.
	public enum TriggerOutput
	{
		/// <summary>
		/// Trigger1Output is 0, so the output number is one more than the value.
		/// </summary>
		Trigger1Output,
		Trigger2Output,
		Trigger3Output,
		Trigger4Output
	}
}
