/*
 * Three method choices; HardwareFFT is 0 and therefore the default value.
 */
namespace Agilent.Physics
{
	public enum PowerMeasurementMethod
	{
		HardwareFFT,
		PowerAccumulation,
		SoftwareFFT
	}
}
