/*
 * PerStart is 0 and the default; PerCapture is 1, PerBlock 2.
 */
namespace Agilent.Physics
{
	public enum TriggerModeEnum
	{
		PerStart,
		PerCapture,
		PerBlock
	}
}
