namespace Agilent.Physics.DataSource
{
	//
	// SUMMARY:
	//     Determines the location of simulation data.
	public enum LocationType
	{
		//
		// SUMMARY:
		//     Local machine.
		Local,
		//
		// SUMMARY:
		//     Server.
		LAN,
		//
		// SUMMARY:
		//     File.
		File,
		//
		// SUMMARY:
		//     Simulated hardware.
		Simulation
	}
}
