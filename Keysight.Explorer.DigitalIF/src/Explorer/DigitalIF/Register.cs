using System;

namespace Keysight.Explorer.DigitalIF {

    /// This class provides management of and access to the register contents.
    /// Interfaces with framework are also available for efficient interaction.
    public class Register : RegisterBase {
        protected int m_Value;    // cached value for this register

        // Constructor
        public Register(IPort ioPort, uint address) : base(ioPort, address) {
        }


        // Raw register value stored at member variable

        public int Value {
            get {
                return m_Value;
            }
            set {
                if (value != m_Value) {
                    m_Value = value;
                    m_IsDirty = true;
                }
            }
        }

        // Get and set interfaces for value ranges within a register                                   
        public int GetField(int shift, int mask) {
            return (m_Value >> shift) & mask;
        }

        public bool GetFieldBoolean(int shift, int mask) {
            return (((m_Value >> shift) & mask) == 0) ? false : true;
        }

        public float GetField() {
            return BitConverter.ToSingle(BitConverter.GetBytes(m_Value), 0);
        }


        // Get and set interfaces for value ranges within a registert
        public void SetField(int value, int shift, int mask) {
            int newValue = m_Value & ~(mask << shift)
                                 | ((value & mask) << shift);
            if (newValue != m_Value) {
                m_Value = newValue;
                m_IsDirty = true;
            }
        }

        public void SetField(float value) {
            int newValue = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
            if (newValue != m_Value) {
                m_Value = newValue;
                m_IsDirty = true;
            }
        }

        public void SetField(bool value, int shift, int mask) {
            this.SetField(value ? 1 : 0, shift, mask);
        }


        // Explicit read/write interfaces to target
        public int Read() {
            m_IsDirty = false;
            m_Value = m_Port.ReadRegister(m_Address);
            return m_Value;
        }

        public void Write(int registerValue) {
            if (!m_IsLocked) {
                m_Value = registerValue;
                m_Port.WriteRegister(m_Address, registerValue);
                m_IsDirty = false;
            }
        }

        public void Write(IPort port, int registerValue) {
            if (!m_IsLocked) {
                m_Value = registerValue;
                port.WriteRegister(m_Address, registerValue);
                m_IsDirty = false;
            }
        }

        public virtual void Apply(bool forceApply) {
            this.Apply(m_Port, forceApply);
        }

        // Perform write when register's value field changes
        // or forceApply is true.
        public virtual void Apply(IPort port, bool forceApply) {
            if (m_IsDirty || forceApply) {
                if (!m_IsLocked) {
                    port.WriteRegister(m_Address, m_Value);
                    m_IsDirty = false;
                }
            }
        }
    }
}
