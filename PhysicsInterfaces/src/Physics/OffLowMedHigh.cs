/*
 * Four levels numbered 0 to 3; Off is 0 and so the default.
 */
namespace Agilent.Physics
{
	public enum OffLowMedHigh
	{
		Off,
		Low,
		Med,
		High,
	}
}
