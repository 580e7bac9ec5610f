// ReSharper disable once CheckNamespace
namespace Agilent.SAPhysics.PowerRanging
{
	/// <summary>
	/// NoiseFloor is 0 and so the default mode of an unset field of this type.
	/// </summary>
	public  enum PowerRangingMode
	{
		NoiseFloor,
		WcdmaAclr,
		MixerPowerTarget,
		Manual
	}
}
