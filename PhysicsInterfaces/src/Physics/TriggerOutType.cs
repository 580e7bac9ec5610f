/*
 * Members are numbered implicitly from 0 to 18, so inserting one renumbers every member after it.
 */
namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Identifies the available trigger out types.
	//
	public enum TriggerOutType
	{
		Sweeping,
		Measuring,
		MainTrigger,
		GateTrigger,
		Gate,
		SourcePointTrigger,
		SourcePatternTrigger,
		OddEvenTracePoint,
		SquaredUpVideo,
		Programmable,
		/// <summary>
		/// Off is 10, not 0; default(TriggerOutType) is Sweeping.
		/// </summary>
		Off,
		CountSweep,
		ReceiverMainChannelTrigger,
		ReceiverMainChannelRun,
		ReceiverMainChannelIdle,
		ReceiverOtherChannelTrigger,
		ReceiverOtherChannelRun,
		ReceiverOtherChannelIdle,
		ReceiverSyncTrig
	}
}
