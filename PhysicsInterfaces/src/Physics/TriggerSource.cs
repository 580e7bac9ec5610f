/*
 * Members are numbered in order except at two explicit values, 25 and 42, which leave 24 and 41
 * without a named member.
 */
namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Identifies the trigger source.
	//
	public enum TriggerSource
	{
		Free,
		Line,
		ExtFront,
		ExtRear,
		Video,
		LogMag,
		RFBurst,
		Period,
		Frame,
		TV,
		Opt1,
		Opt2,
		HOZ,
		VertOddEven,
		VertAll,
		Get,
		Source,
		Cal,
		Osc,
		Interp,
		Adc,
		Phase,
		Freq,
		ASG,
		/// <summary>
		/// ASG is 23, so this explicit 25 skips 24; casting 24 to TriggerSource gives an unnamed
		/// value.
		/// </summary>
		Input1Level = 25,
		Input2Level,
		ReceiverAMagnitude,
		ReceiverBMagnitude,
		LxiAlarm,
		LxiLanEvent,
		ReceiverARealLevel,
		ReceiverAImagLevel,
		ReceiverBRealLevel,
		ReceiverBImagLevel,
		Card1,
		Card2,
		StepCal,
		WBBurst,
		ReceiverARawADC,
		ReceiverBRawADC,
		/// <summary>
		/// ReceiverBRawADC is 40, so 41 is skipped here and numbering resumes at 42.
		/// </summary>
		ReceiverCrossChannelMagnitude = 42,
		ReceiverCrossChannelSlave,
		CRFSource,
		/// <summary>
		/// Off is 45, not 0; default(TriggerSource) is Free.
		/// </summary>
		Off,
		FMT,
		Ext3,
		Ext4,
		ProtocolChanDetection,
		ProtocolFrameDataAligned,
		ProtocolEvent
	}
}
