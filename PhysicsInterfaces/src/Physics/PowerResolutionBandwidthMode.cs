/*
 * Three modes; BestSpeed is 0 and the default, Explicit is 2.
 */
namespace Agilent.Physics
{
	public enum PowerResolutionBandwidthMode
	{
		BestSpeed,
		Narrowest,
		Explicit
	}
}
