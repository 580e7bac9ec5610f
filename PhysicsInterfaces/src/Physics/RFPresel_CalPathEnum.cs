namespace Agilent.Physics
{
	public enum RFPresel_CalPathEnum
	{
		/// <summary>
		/// Values are fixed at 0, 1 and 2, so a stored or cast integer keeps its meaning if the
		/// members are reordered.
		/// </summary>
		CalDDS = 0,						//DCCal connected to the DDS
		CalNoiseSource = 1,				//DCCal connected to the Noise Source
		Off = 2							//Path switches to normal signal path value
	};
}
