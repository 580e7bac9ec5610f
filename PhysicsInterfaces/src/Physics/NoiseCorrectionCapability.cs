/*
 * Two-valued setting; NoNoiseCorrectionAvailable is 0, so it is the default value.
 */
namespace Agilent.Physics
{
	public enum NoiseCorrectionCapability
	{
		NoNoiseCorrectionAvailable,
		MaxAttenuation
	}
}
