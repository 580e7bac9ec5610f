/*
 * Defines the contract a disposable physics request offers: access to its parameters, versions and
 * ID, processing (optionally ASAP) and abort with matching completion events, name/value property
 * parsing, file save and recall, and reads of channel data as double or float arrays.
 */
using System;

namespace Agilent.Physics
{
	public interface IPhysicsRequest : IDisposable
	{
		IPhysicsParameters PhysicsParameters{get;}
		Version ClientVersion{get;}
		Version ServerVersion{get;}
		Guid RequestID{get;set;}
		void Process();
        void Process(bool ASAP);
		void Abort();
		object GetRequestInterface(Type interfaceType);
		void ParsePropertyFromString(string name,string val);
		void Save(string filename);
		void Recall(string filename);
		EventArgs PreviewSettings();

        event BaseCompleteEventHandler BaseComplete;

        event AbortCompleteEventHandler AbortComplete;

        double[] DataRead(int channel, int offset, int length, Guid resourceHandle);

        float[] DataReadFloat(int channel, int offset, int length, Guid resourceHandle);

        int DataReadLength();

	}
}
