namespace Agilent.Common.MemoryManager
{
    using System;

    // A part of a T[] (offset and length into an inner array) that can be resized. Resize leaves the
    // segment at the start of a new array of the new length, keeping the elements that fit.
    public class ArraySegmentEx<T>
    {
        private T[] _array;
        private int _offset;
        private int _count;

        public ArraySegmentEx(T[] array, int offset, int count)
        {
            _array = array;
            _offset = offset;
            _count = count;
        }

        public int InnerLowerBound
        {
            get
            {
                return _offset;
            }
        }

        public int Length
        {
            get
            {
                return _count;
            }
        }

        public T[] InnerArray()
        {
            return _array;
        }

        public void Resize(int newLength)
        {
            T[] newArray = new T[newLength];

            Array.Copy(_array, _offset, newArray, 0, Math.Min(_count, newLength));
            _array = newArray;
            _offset = 0;
            _count = newLength;
        }
    }
}
