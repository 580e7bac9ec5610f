/*
 * None is 0 and the default; CW, StepSweep and ListSweep are 1 to 3.
 */
namespace Agilent.Physics
{
	public enum SourceSetupType
	{
		None,
		CW,
		StepSweep,
		ListSweep
	}
}
