namespace Keysight.Explorer.DigitalIF {
    public abstract class RegisterBase {
        protected IPort m_Port;

        protected uint m_Address;     // position in address space for transfers to device
        protected bool m_IsLocked;    // write lock
        /// <summary>
        /// Starts true, so the cached value counts as unsent until NeedApply is cleared.
        /// </summary>
        protected bool m_IsDirty = true;   // true if cache differs from register
                                      // such that write to device is required
        // Set Isdirty if local register deviates
        // from value last sent to register (or a new value has been set)
        public RegisterBase(IPort ioPort, uint address) {
            m_Port = ioPort;
            m_Address = address;
        }

        internal bool NeedApply {
            get {
                return m_IsDirty;
            }
            set {
                m_IsDirty = value;
            }
        }
        /// <summary>
        /// Settable, so the register can be moved in the address space after it is constructed.
        /// </summary>
        internal uint Address {
            get {
                return m_Address;
            }
            set
            {
                m_Address = value;
            }
        }
    }
}
