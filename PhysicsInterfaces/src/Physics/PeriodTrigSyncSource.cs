/*
 * Sync source choice numbered 0 to 7; None is 0 and the default.
 */
namespace Agilent.Physics
{
	#region PeriodTrigSyncSource

	public enum PeriodTrigSyncSource
	{
		None,
		ExtFront,
		ExtRear,
		RFBurst,
		Video,
		WBBurst,
		Ext3,
		Ext4
	}
	#endregion
}
