using System.Threading;

namespace Agilent.Physics
{
    public interface IPhysicsServer
    {
        /// <summary>
        /// Initialize an algorithm from a string.
        /// </summary>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        IPhysicsAlgorithm InitializeAlgorithm(string algorithmType);

        /// <summary>
        /// Initialize an alignment algorithm from a string.
        /// </summary>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        IPhysicsAlgorithm InitializeAlignmentAlgorithm(string algorithmType);

        /// <summary>
        /// Get a version interface digit.
        /// </summary>
        IVersion Version
        {
            // Version of the server, with the four parts of IVersion.
            get;
        }

        // thread control methods
        void Pause();
        /// <summary>
        /// Continue resumes after Pause; Step advances once while paused.
        /// </summary>
        void Continue();
        void Step();
        ThreadPriority ThreadPriority { get; set; }
    };
}
