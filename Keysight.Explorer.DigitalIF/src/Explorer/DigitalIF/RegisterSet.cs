/*
 * Caches a block of consecutive 32-bit registers starting at m_Address, where element i sits at
 * byte address m_Address + 4*i. Field and register setters change only the cache and set the dirty
 * flag when a value changes. Apply then sends the whole block in one Write, while Read refreshes
 * the whole cache from the device.
 */
using System;

namespace Keysight.Explorer.DigitalIF {

    /// Used to perform bulk target transfers of 32-bit
    /// registers.
    public class RegisterSet : RegisterBase {
        protected int[] m_Registers;    // cache of target state.

        // Constructor
        public RegisterSet(IPort ioPort, uint address, uint size) : base(ioPort, address) {
            m_Registers = new int[size];
        }


        public int this[int index] {
            get {
                return m_Registers[index];
            }
            // This setter does not set the dirty flag, so Apply(false) will not send a value
            // changed only here.
            set {
                m_Registers[index] = value;
            }
        }


        public int GetField(int shift, int mask, int offset) {
            // >> binds tighter than &, so this is (value >> shift) & mask; the mask strips any
            // sign bits an arithmetic shift copies in.
            return m_Registers[offset] >> shift & mask;
        }

        public bool GetFieldBoolean(int shift, int mask, int offset) {
            return (((m_Registers[offset] >> shift) & mask) == 0) ? false : true;
        }

        public void SetField(int value, int shift, int mask, int offset) {
            int currentValue = m_Registers[offset];
            // Example: current 0x1234, value 0x1F, shift 4, mask 0xF clears bits 4-7 to give
            // 0x1204 and ORs in 0xF0, giving 0x12F4; value bits outside the mask are dropped.
            int newValue = (currentValue & ~(mask << shift))
                             | ((value & mask) << shift);
            if (newValue != currentValue) {
                m_IsDirty = true;
                m_Registers[offset] = newValue;
            }
        }

        public void SetField(bool value, int shift, int mask, int offset) {
            this.SetField(value ? 1 : 0, shift, mask, offset);
        }

        public int GetRegister(int offset) {
            return m_Registers[offset];
        }

        public void SetRegister(int value, int offset) {
            if (value != m_Registers[offset]) {
                m_IsDirty = true;
                m_Registers[offset] = value;
            }
        }

        /// Read the entire cache of the register from target.
        /// If the argument ReadArray is not null, then the
        /// array will also receive a copy of the results
        public virtual void Read(int[] registerArray) {
            m_Port.Read(m_Address, m_Registers.Length, m_Registers);
            if (registerArray != null) {
                // Copies only as many elements as both arrays hold: a 2-element registerArray
                // against a 4-register set receives 8 bytes.
                int n = 4 * System.Math.Min(registerArray.Length, m_Registers.Length);
                Buffer.BlockCopy(m_Registers, 0, registerArray, 0, n);
            }
            m_IsDirty = false;
        }

        // Read one register, update the cache and return its value
        public virtual int ReadRegister(int offset) {
            // offset is an element index, shifted into a byte offset: offset 3 reads m_Address +
            // 12. The dirty flag is left as it was.
            int newRegisterValue = m_Port.ReadRegister(m_Address + (uint)(offset<<2));

                // update this cache
                m_Registers[offset] = newRegisterValue;

            return newRegisterValue;
        }

        public virtual void Write(int[] registerArray) {
            if (!m_IsLocked) {
                // Elements beyond registerArray's length keep their cached values, yet the whole
                // cache is written. When locked, neither the cache nor the device changes.
                int n = 4 * System.Math.Min(registerArray.Length, m_Registers.Length);
                Buffer.BlockCopy(registerArray, 0, m_Registers, 0, n);
                m_Port.Write(m_Address, m_Registers.Length, m_Registers);
                m_IsDirty = false;
            }
        }

        public virtual void WriteRegister(int offset, int value) {
            this.WriteRegister(m_Port, offset, value);
        }

        public virtual void WriteRegister(IPort port, int offset, int value) {
            if (!m_IsLocked) {
                m_Registers[offset] = value;
                port.WriteRegister(m_Address + (uint)(offset<<2), value);
            }
        }

        // Perform batch write after set of register values

        // assigned to cache.
        public virtual void Apply(bool forceApply) {
            this.Apply(m_Port, forceApply);
        }

        public virtual void Apply(IPort port, bool forceApply) {
            if (m_IsDirty || forceApply) {
                // A locked set skips the write and leaves the dirty flag set.
                if (!m_IsLocked) {
                    port.Write(m_Address, m_Registers.Length, m_Registers);
                    m_IsDirty = false;
                }
            }
        }
    }
}
