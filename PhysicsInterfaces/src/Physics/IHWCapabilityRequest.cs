namespace Agilent.Physics
{
	/// <summary>
	/// The hardware-capability request: a physics request whose Complete event carries the
	/// capability report.
	/// </summary>
	public interface IHWCapabilityRequest : IPhysicsRequest
	{
	}

	/// <summary>
	/// The settings of a hardware-capability request; it has none.
	/// </summary>
	public interface IHWCapabilityParams
	{
	}
}
