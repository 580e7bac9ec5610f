using System;

namespace Agilent.Physics
{
    public interface IPhysicsRequest
    {
        // -------------------------------
        // Methods
        // -------------------------------

        /// <summary>
        /// Processes the current request.
        /// </summary>
        void Process();

        /// <summary>
        /// ASAP asks for expedited scheduling; an implementation may ignore it.
        /// </summary>
        void Process(bool ASAP);

        /// <summary>
        /// Aborts the current request.
        /// </summary>
        void Abort();

        /// <summary>
        /// Disposes of the requests.
        /// </summary>
        void Dispose();

        event BaseCompleteEventHandler BaseComplete;

        event AbortCompleteEventHandler AbortComplete;

        System.EventArgs PreviewSettings();

        /// <summary>
        /// Reads length points from offset on one channel of the capture identified by
        /// resourceHandle.
        /// </summary>
        double[] DataRead(int channel, int offset, int length, Guid resourceHandle);

        float[] DataReadFloat(int channel, int offset, int length, Guid resourceHandle);

        /// <summary>
        /// Total points available to DataRead.
        /// </summary>
        int DataReadLength();

        // -------------------------------
        // Properties
        // -------------------------------

        /// <summary>
        /// Gets the PhysicsParameters for the current request.
        /// </summary>
        IPhysicsParameters PhysicsParameters { get; }

        /// <summary>
        /// Resquest ID number. This is used to connect a Physics request to the GUI, 
        /// Coupling, Server logging, and the instrument.
        /// </summary>
        Guid RequestID { get; set; }
    };
}
