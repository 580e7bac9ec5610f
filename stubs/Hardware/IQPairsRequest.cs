// Stand-in for the IQPairs request of the instrument's hardware layer (assembly
// Agilent.IxbeTro.Hardware), which is not here. It lets PhysicsRequestFactory load the assembly and
// construct the request by name; it captures nothing.
using Agilent.Physics;

namespace Agilent.SAPhysics.IQPairs
{
	public class IQPairsRequest : PhysicsRequest
	{
		public IQPairsRequest()
		{
		}
	}
}
