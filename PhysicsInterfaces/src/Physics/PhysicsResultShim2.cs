/*
 * Wraps a target delegate in a shim object and returns a handler bound to that shim, which
 * forwards sender and outputs unchanged. Each Create overload builds a shim holding only its own
 * delegate type.
 */
using System;

namespace Agilent.Physics
{
    public class PhysicsResultShim2 : PhysicsResultShim1
    {
        private WaitingToArmTriggerEventHandler m_WaitingToArmTriggerEvent;

        private PhysicsResultShim2(WaitingToArmTriggerEventHandler waitingToArmTriggerEvent)
        {
            m_WaitingToArmTriggerEvent += waitingToArmTriggerEvent;
        }

        public void WaitingToArmTriggerEventShim(Object sender, Object outputs)
        {
            // Invokes the stored delegate directly; if Create was given null, calling the returned
            // handler throws NullReferenceException.
            m_WaitingToArmTriggerEvent(sender, outputs);
        }

        public static WaitingToArmTriggerEventHandler Create(WaitingToArmTriggerEventHandler target)
        {
            // The constructors are private, so Create is the only way to get a shim.
            return new WaitingToArmTriggerEventHandler(new PhysicsResultShim2(target).WaitingToArmTriggerEventShim);
        }

        private AbortCompleteEventHandler m_AbortCompleteEvent;

        private PhysicsResultShim2(AbortCompleteEventHandler abortCompleteEvent)
        {
            m_AbortCompleteEvent += abortCompleteEvent;
        }

        public void AbortCompleteEventShim(Object sender, Object outputs)
        {
            m_AbortCompleteEvent(sender, outputs);
        }

        public static AbortCompleteEventHandler Create(AbortCompleteEventHandler target)
        {
            return new AbortCompleteEventHandler(new PhysicsResultShim2(target).AbortCompleteEventShim);
        }
    };

}
