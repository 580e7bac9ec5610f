/*
 * Two completion delegate types with the same (object, object) signature.
 */
namespace Agilent.Physics
{
    public delegate void AbortCompleteEventHandler(object sender, object e);

    public delegate void BaseCompleteEventHandler(object sender, object e);
}
