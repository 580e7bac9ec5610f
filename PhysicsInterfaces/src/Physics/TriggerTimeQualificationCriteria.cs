/*
 * None is 0 and the default; the last criterion is 4.
 */
namespace Agilent.Physics
{
	public enum TriggerTimeQualificationCriteria
	{
		None,
		ShorterThanTime1,
		LongerThanTime1,
		LongerThanTime1ShorterThanTime2,
		ShorterThanTime1LongerThanTime2
	}
}
