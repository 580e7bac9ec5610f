/*
 * Off is 0 and the default; Trig1 is 1 and Trig2 is 2.
 */
namespace Agilent.Physics
{
	public enum SharedCardCageTrigger
	{
		Off,
		Trig1,
		Trig2
	}
}
