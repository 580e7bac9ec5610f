/*
 * Three-way switch; Off is 0 and the default, Auto is 2.
 */
namespace Agilent.Physics
{
	public enum OnOff
	{
		Off,
		On,
		Auto,
	}
}
