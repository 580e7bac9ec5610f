/*
 * Handler signature whose e is typed object, so handlers cast it.
 */
namespace Agilent.Physics
{
	public delegate void WaitingToArmTriggerEventHandler(object sender, object e);
}
