using System.Collections;

namespace Agilent.Physics
{
    /// <summary>
    /// Summary description for PhysicsAlgorithmType.
    /// </summary>        
    public interface IPhysicsAlgorithm
    {
        // ------------------------------------------
        // Methods
        // ------------------------------------------

        /// <summary>
        /// Schedule the parameters for processing
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="ASAP"></param>
        void Schedule(IPhysicsParameters parameters, bool ASAP);

        /// <summary>
        /// Schedule an arraylist of parameter objects
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="ASAP"></param>
        void Schedule(ArrayList parameters, bool ASAP);

        /// <summary>
        /// Executes the algorithm with the given parameters
        /// </summary>
        void Execute(IPhysicsParameters parameters);

        /// <summary>
        /// PreExecute method
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        bool PreExecute(IPhysicsParameters parameters);

        /// <summary>
        /// PostExecute method
        /// </summary>
        /// <param name="parameters"></param>
        void PostExecute(IPhysicsParameters parameters);

        /// <summary>
        /// Initializes the Lifetime Service
        /// </summary>
        /// <returns></returns>
        object InitializeLifetimeService();

        /// <summary>
        /// ClearErrors method
        /// </summary>
        void ClearErrors();

        /// <summary>
        /// when true, Physics code will call GetNextChunk method.
        /// </summary>
        bool SyncWithHWRequired { get; set; }

        /// <summary>
        /// Fires the Complete event handler delegate
        /// </summary>
        void FireComplete();

        /// <summary>
        /// Returns the settings a run would use, without processing.
        /// </summary>
        System.EventArgs PreviewSettings(IPhysicsParameters parameters);

        /// <summary>
        /// Abort method. Abort this specific client and its GUID
        /// </summary>
        /// <param name="parameters"></param>
        void Abort(IPhysicsParameters parameters);

        /// <summary>
        /// AddBaseCompleteHandler method
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="handler"></param>
        void AddBaseCompleteHandler(BaseCompleteEventHandler handler, System.Guid guid);

        /// <summary>
        /// RemoveBaseCompleteHandler method
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="handler"></param>
        void RemoveBaseCompleteHandler(BaseCompleteEventHandler handler, System.Guid guid);

        /// <summary>
        /// Disconnect method, if continuous data is going to be continued, call this to shut it down.
        /// This method doesn't get invoked when an abort is called, so a mechanism to have the
        /// acquisition stopped elsewhere will have to be used. Think : IxbeTro front panel keys.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Called from Server during the processing and given data when we are in data transfer mode.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="pointsToRead"></param>
        /// <returns></returns>
        double[] GetNextChunk(int startIndex, int pointsToRead);

        /// <summary>
        /// Point count per GetNextChunk call when SyncWithHWRequired is true.
        /// </summary>
        int ChunkSize { get; }

        // Query for server version.
        IVersion ServerVersion { get; }

        /// <summary>
        /// Determines whether or not a certain interface type is supported, AgilentAC DFE implementations can use this
        /// method to
        /// </summary>
        /// <param name="strType">AgilentAC type string of the request being asked of</param>
        /// <param name="strInterfaceType">String representation of the requested interface</param>
        /// <returns>True if the algorithm can expose the interface, false otherwise</returns>
        bool TypeInterfaceSupported(string strType, string strInterfaceType);

        /// <summary>
        /// Replaces the parameters used by the algorithm.
        /// </summary>
        void ChangeParameters(IPhysicsParameters parameters);
    };
}
