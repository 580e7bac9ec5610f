/*
 * Auto is 0 and so the default mode; ImageProtect is 2.
 */
namespace Agilent.Physics
{
	public enum SignalPathOptimizationMode
	{
		Auto,
		Normal,
		ImageProtect
	}
}
