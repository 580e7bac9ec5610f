/*
 * Declares a buffer list addressed by integer index, plus a DataConsumed event; AddBuffer and
 * RemoveBuffer report success as bool.
 */
namespace Agilent.SAPhysics.DataMarshalling
{
	public delegate void DataConsumedEventHandler(object sender, object e);

	public interface IDataMarshallingObject
	{
		bool AddBuffer(ClientSideBuffer clientBuffer);
		bool RemoveBuffer(int whichOne);
		void ClearBuffers();
		ClientSideBuffer GetBuffer(int whichOne);

		event DataConsumedEventHandler DataConsumed;
	}

}
