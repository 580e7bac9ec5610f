/*
 * Linear (0, the default) or Logarithmic (1) frequency sweep.
 */
namespace Agilent.Physics
{
	public enum SourceFrequencySweepType
	{
		Linear,
		Logarithmic
	}
}
