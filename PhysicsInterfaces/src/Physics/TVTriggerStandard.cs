namespace Agilent.Physics
{
	//
	// SUMMARY:
	//     Identifies the TV standard you want to use to sweep with TV triggering.
	public enum TVTriggerStandard
	{
		/// <summary>
		/// Values follow declared order from NTSC_M = 0, so add new standards at the end to keep
		/// the numbers of existing ones.
		/// </summary>
		NTSC_M,
		NTSC_Japan,
		NTSC_443,
		PAL_M,
		PAL_N,
		PAL_NCombin,
		PAL_BDGHI,
		PAL_60,
		SECAM_I
	}
}
