// Stand-in for the OpenNETCF.Threading library of the Compact Framework (EventWaitHandle and
// EventResetMode), which no package registry serves. Built on System.Threading.EventWaitHandle.
namespace OpenNETCF.Threading
{
    public enum EventResetMode { AutoReset, ManualReset }

    public class EventWaitHandle : System.Threading.EventWaitHandle
    {
        public EventWaitHandle(bool initialState, EventResetMode mode)
            : base(initialState, mode == EventResetMode.AutoReset
                ? System.Threading.EventResetMode.AutoReset
                : System.Threading.EventResetMode.ManualReset)
        {
        }
    }
}
