/*
 * Presents a bit range of one Register through a fixed shift and mask. Reads and writes go to the
 * Register's cached value, and a write that changes it marks the Register dirty for a later Apply
 * or Write.
 */
using System.Linq;

namespace Keysight.Explorer.DigitalIF {
    public class RegisterField {
        private Register m_Register;
        private int m_Shift;
        private int m_Mask;

        public RegisterField(Register reg, int shift, int mask) {
            m_Register = reg;
            m_Shift = shift;
            m_Mask = mask;
        }


        public int Value {
            get {
                return m_Register.GetField(m_Shift, m_Mask);
            }
            set {
                m_Register.SetField(value, m_Shift, m_Mask);
            }
        }

        // (mask, shift) offset from (mask, shift) value
        // used for combined fields register set using
        // macro due to processor contraints or handshake
        // requirements
        public int GetField(int shift, int mask) {
            // The shift given is relative to this field's own shift. Example: a field at shift 8
            // calling GetField(4, 0xF) reads bits 12-15 of the register.
            return m_Register.GetField(m_Shift + shift, mask);
        }

        public bool GetFieldBoolean(int shift, int mask) {
            return m_Register.GetFieldBoolean(m_Shift + shift, mask);
        }

        public void SetField(int value, int shift, int mask) {
            m_Register.SetField(value, m_Shift + shift, mask);
        }

        public void SetField(bool value, int shift, int mask) {
            m_Register.SetField(value, m_Shift + shift, mask);
        }
    }
}
