using System;
using OpenNETCF.Threading;

namespace Keysight.Explorer.DigitalIF {
    public class HwEventSubscription : IDisposable {

        public int OutMask {
            get;
            private set;
        }

        private PortEventDelegate m_delegate;

        private IPort m_iport;

        // A thread will be notified via clientEventToSet (e.g. via event wait handle) when FPGA HW events occur.
        // The notification will match the mask.
        public HwEventSubscription(int eventMask, EventWaitHandle clientEventToSet, IPort iport) {

            OutMask = 0;
            m_iport = iport;
            m_delegate = new PortEventDelegate((sender, eventFlags) => {
                try {
                
                    // OutMask is written before Set, so a thread woken by the handle finds the
                    // flags of the event that woke it. A later event overwrites them.
                    OutMask = eventFlags.EventFlags;
                    
                    clientEventToSet.Set();
                } catch (ObjectDisposedException) {
                    // this might be realized when the parent container has been disposed
                    // which in turn disposed clientEventToSet
                }
            });


            // The subscription starts here. The delegate is kept in a field so Dispose
            // unsubscribes the same instance.
            iport.EventSubscribe(m_delegate, eventMask, false, null);
        }

        private bool m_Disposed = false;

        /// <summary>
        /// Dispose the event subscription
        /// </summary>
        public void Dispose() {

            // On repeat calls, nothing is unsubscribed a second time.
            if (m_Disposed) {
                return;
            }
            m_iport.EventUnsubscribe(m_delegate, null);
            m_Disposed = true;
        }
    }
}
