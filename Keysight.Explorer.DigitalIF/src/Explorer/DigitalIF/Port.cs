/*
 * Base for hardware ports. It keeps a list of event subscriptions guarded by eventMutex and turns
 * their masks into the hardware interrupt mask through the abstract SetInterruptMask. It fans
 * incoming events out to handlers on the thread pool. A derived class supplies register access,
 * the interrupt mask write and stream writes, and calls SignalEvents when it receives device
 * events. It also packs register target addresses and creates three simulated streams at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Keysight.Explorer.DigitalIF {
    public abstract class Port {
        /// <summary>
        /// Guards subscriberList and the interrupt mask updates; it is separate from m_Mutex, which
        /// guards port transactions.
        /// </summary>
        protected Mutex eventMutex = new Mutex();
        protected List<Subscription> subscriberList = new List<Subscription>();

        protected struct Subscription {
            public PortEventDelegate Handler;
            public int Mask;
            public object SubscriberInfo;
            public Subscription(PortEventDelegate handler, int mask,
                                object subscriberInfo) {
                Handler = handler;
                Mask = mask;
                SubscriberInfo = subscriberInfo;
            }
        }

        public const uint RX = 0;
        public const uint SIM_DATA_DEVICE_ID = 0x8;
        public const uint ZYNQ_EVAL_POWER_MEASUREMENT_DEVICE_ID = 0x9;
        public const uint SIM_DATA_NO_TRIGGER_ADDR = 0x4;
        public const uint SIM_DATA_TRIGGER_ADDR = 8;

        public const int STREAM_MAX_SAMPLE_SIZE = 64 / 8;

      public const uint SIM_IQ_STREAM_ID  = 1;
      public const uint SIM_ADC_STREAM_ID = 2;


        //Mutex protecting transaction on port that should not be interleaved
        /// <summary>
        /// Mutex that should be locked thru sequences that should not be interleaved.
        /// </summary>
        protected Mutex m_Mutex;

        // flag preventing new exceptions from being thrown
        // for event monitor thread
        protected bool m_closing;

        public Mutex Mutex {
            get {
                return m_Mutex;
            }
        }

        /// <summary>
        /// Packs device into bits 28-31, baseIndex into bits 24-27 and byteAddress below them;
        /// nothing is masked, so an input wider than its field ORs into the neighbouring field.
        /// Example: device 7, baseIndex 0, byteAddress 0x144 gives 0x70000144.
        /// </summary>
        public static uint BuildTarget(uint device, uint baseIndex, uint byteAddress) {
            return (device << 28) | (baseIndex << 24) | byteAddress;
        }


        /// <summary>
        /// The cast to IPort throws InvalidCastException unless the derived class also implements
        /// IPort.
        /// </summary>
        public virtual HwEventSubscription GetHwEventSubscription(int eventMask, OpenNETCF.Threading.EventWaitHandle clientEventToSet) {
            return new HwEventSubscription(eventMask, clientEventToSet, (IPort)this);
        }

        public virtual void EventSubscribe(PortEventDelegate handler, int mask, bool clear, Object subscriberInfo) {

            eventMutex.WaitOne();

            try {
                int alreadyEnabled = ReadRegister(RxAddr.InterruptMask);
				// With clear set, only bits being newly enabled are cleared, so pending events on
				// already-enabled bits are kept. Example: alreadyEnabled 0b0101 and mask 0b0110
				// clear 0b0010, then enable 0b0111.
				if (clear) {
					int newMask = mask & ~alreadyEnabled;
					WriteRegister(RxAddr.EventClear, newMask);
				}

                // Duplicates are allowed; a handler subscribed twice is queued twice for each
                // matching event.
                subscriberList.Add(new Subscription(handler, mask, subscriberInfo));
                alreadyEnabled |= mask;
                SetInterruptMask(alreadyEnabled);
			} finally {
				eventMutex.ReleaseMutex();
			}
		}

        public virtual void EventUnsubscribe(PortEventDelegate handler, Object subscriberInfo) {

            eventMutex.WaitOne();

            try {
                int n = subscriberList.Count - 1;
                // Walks backwards so RemoveAt does not shift entries not yet visited; every entry
                // matching both handler and subscriberInfo is removed.
                for (int i = n; i >= 0; i--) {
                    Subscription entry = subscriberList[i];
                    if (entry.Handler == handler && entry.SubscriberInfo == subscriberInfo) {
                        subscriberList.RemoveAt(i);
                    }
                }
                // The new mask is the OR of the remaining subscriptions only, so an empty list
                // writes a mask of 0.
                int newMask = 0;
                foreach (Subscription entry in subscriberList) {
                    newMask |= entry.Mask;
                }
                SetInterruptMask(newMask);
			} finally {
				eventMutex.ReleaseMutex();
			}
		}


        protected void SignalEvents(uint device, int events) {

            eventMutex.WaitOne();
            try {
                foreach (Subscription entry in subscriberList) {

                    // Each handler gets just the bits it asked for. Example: Mask 0x6 with events
                    // 0x3 delivers 0x2, and Mask 0x8 delivers nothing.
                    int eventMask = entry.Mask & events;
                    if (eventMask != 0) {
                        // Handlers run later on pool threads, outside eventMutex, so their order
                        // and timing are not tied to this loop.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(EventNotifier), new PortEventInfo(new PortEventArgs(device, eventMask, entry.SubscriberInfo), this, entry.Handler));

                    }
                }
            } finally {
                eventMutex.ReleaseMutex();
            }
        }


        /// <summary>
        /// WaitCallback takes a single state object, so PortEventInfo carries the args, the sending
        /// port and the handler here.
        /// </summary>
        private static void EventNotifier(Object info) {
            PortEventInfo pinfo = (PortEventInfo) info;

            pinfo.Handler(pinfo.Port, pinfo.Args);
        }


        public System.IO.Stream SimulatedIQStream { get; private set; }
        public System.IO.Stream SimulatedADCStream { get; private set; }

        public System.IO.Stream SimulatedRTSAStream { get; private set; }

        public Port() {

            m_Mutex = new Mutex();

            // The IQ and RTSA streams get STREAM_MAX_SAMPLE_SIZE (8); the ADC stream gets half of
            // it (4).
            this.SimulatedIQStream  = new SimulatedStream(this, SimulatedStreamType.Iq, STREAM_MAX_SAMPLE_SIZE);
            this.SimulatedADCStream = new SimulatedStream(this, SimulatedStreamType.Adc, STREAM_MAX_SAMPLE_SIZE >> 1);
            
            this.SimulatedRTSAStream = new SimulatedStream(this, SimulatedStreamType.Rtsa, STREAM_MAX_SAMPLE_SIZE);
        }

        public void WriteStream(SimulatedStreamType streamType, bool trigger, int[] data) {
            WriteStream(streamType, trigger, data, 0, data.Length);
        }

        public abstract int ReadRegister(uint address);
        public abstract void WriteRegister(uint address, int data);

        protected abstract void SetInterruptMask(int intMask);

        public abstract void WriteStream(SimulatedStreamType streamType, bool trigger, int[] data, int offset, int count);
    }

    public class PortEventArgs : EventArgs {
        public int EventFlags;
		public uint Device;
        public Object SubscriberInfo;

        public PortEventArgs(uint device, int eventFlags, Object subscriberInfo)
            : base() {
            Device = device;
            EventFlags = eventFlags;
            SubscriberInfo = subscriberInfo;
        }
    };

    public class PortEventInfo {
        public PortEventArgs Args;
        public Port Port;
        public PortEventDelegate Handler;

        public PortEventInfo(PortEventArgs args, Port port, PortEventDelegate handler) {
            Args = args;
            Port = port;
            Handler = handler;
    }
	}
}
