/*
 * Lin is 0 and the default; Log is 1.
 */
namespace Agilent.Physics
{
	public enum ScaleType
	{
		Lin,
		Log
	}
}
