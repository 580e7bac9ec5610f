/*
 * Band-lock selections with explicit numbers from -1 to 25 and no gaps, so stored values stay
 * fixed even if members are reordered.
 */
namespace Agilent.Physics
{
	public enum RFPresel_BandLockEnum
	{
		/// <summary>
		/// None is -1, so default(RFPresel_BandLockEnum), which is 0, is ConductedThru20_2M rather
		/// than None.
		/// </summary>
		None = -1,
		// Conducted / Input
        ConductedThru20_2M = 0,
        ConductedThru2M_30M = 1,
		ConductedFreq20_150K = 2,
        ConductedFreq150K_1M = 3,
        ConductedFreq1M_2M = 4,
        ConductedFreq2M_5M = 5,
        ConductedFreq5M_8M = 6,
        ConductedFreq8M_11M = 7,
        ConductedFreq11M_14M = 8,
        ConductedFreq14M_17M = 9,
        ConductedFreq17M_20M = 10,
        ConductedFreq20M_24M = 11,
        ConductedFreq24M_28M = 12,
		// Radiated
        RadiatedFreq10M_30M = 13,
        RadiatedFreq30M_70M = 14,
        RadiatedFreq70M_150M = 15,
        RadiatedFreq150M_300M = 16,
        RadiatedFreq300M_600M = 17,
        RadiatedFreq600M_1000M = 18,
        RadiatedFreq1G_2G = 19,
        RadiatedFreq2G_3G7 = 20,
        RadiatedThru30M_3G6 = 21,
		/// <summary>
		/// Values 22 to 25 come after the radiated block although their names are input or
		/// conducted; group by name, not by number.
		/// </summary>
		InputThru20_3G6 = 22,
		ConductedFreq20_40K = 23,
		ConductedFreq2M_3M = 24,
		ConductedFreq3M_5M = 25
	};
}
