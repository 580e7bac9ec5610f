/*
 * Three filter shapes; Gaussian is 0 and the default, Custom is 2.
 */
namespace Agilent.Physics
{
	public enum RBWType
	{
		Gaussian,
		FlatTop,
		Custom
	}
}
