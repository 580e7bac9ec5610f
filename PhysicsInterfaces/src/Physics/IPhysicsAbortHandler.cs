using System;
using System.Threading;

namespace Agilent.Physics
{
    /// <summary>
    /// Abort is keyed by Guid: setExecutingGuid names the running request and doAbort targets one
    /// by Guid.
    /// </summary>
    public interface IPhysicsAbortHandler
    {
        //Attempt to abort a specific physics transaction.
        bool doAbort(Guid whoToAbort);
        // force the abort request, used on a parent request
        void forceAbort();
        /// Set the guid of the executing physics request.
        bool setExecutingGuid(Guid whoIsExecuting);
        // if abort requested return true.
        bool abortRequested();
        // internal used method
        AutoResetEvent getAbortEvent(ref bool abortState);
        /// <summary>
        /// Each get of the abort event is paired with this release.
        /// </summary>
        void releaseAbortEvent();
        // new code for being able to sync up to the event.
        IntPtr getAbortEventHandle(ref bool abortState);
        /// <summary>
        /// Each get of the abort event handle is paired with this release.
        /// </summary>
        void releaseAbortEventHandle();
    };
}
