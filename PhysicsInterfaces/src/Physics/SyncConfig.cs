/*
 * None is 0 and the default; InternalSync is 1, ExternalSync 2.
 */
namespace Agilent.Physics
{
	public enum SyncConfig
	{
		None,
		InternalSync,
		ExternalSync
	}
}
