/*
 * Presents a bit range of one element of a RegisterSet, chosen by index, shift and mask. Its reads
 * and writes act on the set's cache, and a write that changes a value marks the whole set dirty,
 * so the next Apply sends every register in it.
 */
using System.Linq;

namespace Keysight.Explorer.DigitalIF {
    public class RegisterSetField {
        private RegisterSet m_RegisterSet;
        private int m_Index;
        private int m_Shift;
        private int m_Mask;

        public RegisterSetField(RegisterSet regSet, int index, int shift, int mask) {
            m_RegisterSet = regSet;
            m_Index = index;
            m_Shift = shift;
            m_Mask = mask;
        }


        public int Value {
            get {
                return m_RegisterSet.GetField(m_Shift, m_Mask, m_Index);
            }
            set {
                m_RegisterSet.SetField(value, m_Shift, m_Mask, m_Index);
            }
        }

        // (mask, shift) offset from (mask, shift) value
        // used for combined fields register set using
        // macro due to processor contraints or handshake
        // requirements
        public int GetField(int shift, int mask) {
            // Relative shifts add to the field's own: a field at index 2 and shift 16 calling
            // GetField(8, 0xFF) reads bits 24-31 of element 2.
            return m_RegisterSet.GetField(m_Shift + shift, mask, m_Index);
        }

        public bool GetFieldBoolean(int shift, int mask) {
            return m_RegisterSet.GetFieldBoolean(m_Shift + shift, mask, m_Index);
        }

        public void SetField(int value, int shift, int mask) {
            m_RegisterSet.SetField(value, m_Shift + shift, mask, m_Index);
        }

        public void SetField(bool value, int shift, int mask) {
            m_RegisterSet.SetField(value, m_Shift + shift, mask, m_Index);
        }
    }
}
