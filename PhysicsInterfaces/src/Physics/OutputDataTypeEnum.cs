/*
 * Output data form: IQ (0, default), Polar, Log or MagSquared (3).
 */
namespace Agilent.Physics
{
	
	public enum OutputDataTypeEnum
	{
		IQ,
		Polar,
		Log,
		MagSquared
	}
}
