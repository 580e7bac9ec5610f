/*
 * Two filter choices; IntegrationBandwidth is 0, the default, RootRaisedCosineWeighted 1.
 */
namespace Agilent.Physics
{
	public enum PowerChannelFilterType
	{
		IntegrationBandwidth,
		RootRaisedCosineWeighted
	}

}
