/*
 * Six requested results, numbered from BandPower (0, default) to OccupiedBandwidth (5).
 */
namespace Agilent.Physics
{
	public enum PowerRequestFunction
	{
		BandPower,
		BandDensity,
		PeakPower,
		PeakFrequency,
		XdBBandwidth,
		OccupiedBandwidth
	}
}
