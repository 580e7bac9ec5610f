/*
 * Three levels from Off (0, the default) through Low to Full (2).
 */
namespace Agilent.Physics
{
	public enum PreAmpMode
	{
		Off,
		Low,
		Full
	}
}
