/*
 * Detector choice: RmsAverage (0, the default) or Peak (1).
 */
namespace Agilent.Physics
{
	public enum PowerDetectorType
	{
		RmsAverage,
		Peak
	}
}
