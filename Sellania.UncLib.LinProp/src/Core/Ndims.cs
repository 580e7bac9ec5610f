namespace Sellania.UncLib.Core.Ndims
{
    /// <summary>
    /// An n-dimensional array of real elements, stored in linear order.
    /// </summary>
    public class RealNArray<T>
    {
        public T[] data { get; set; }
    }

    /// <summary>
    /// An n-dimensional array of complex elements, stored in linear order.
    /// </summary>
    public class ComplexNArray<T>
    {
        Complex<T>[] _data;

        public ComplexNArray(Complex<T>[] data)
        {
            _data = data;
        }

        public int numel { get { return _data.Length; } }

        public Complex<T> this[int i] { get { return _data[i]; } }
    }
}
