namespace Agilent.Physics.DataSource
{
	//
	// SUMMARY:
	//     Holds the data source configuration
	public interface IDataSource
	{
		//
		// SUMMARY:
		//     Gets or sets LocationType server location
		LocationType LocationType { get;set;}
		//
		// SUMMARY:
		//     Gets or sets SimulationType if is not Simulation LocationType leave as normal
		SimulationType SimulationType { get;set;}
		//
		// SUMMARY:
		//     Gets or sets Location simulation path or server address
		string Location { get;set;}

	}
}
