using System;
using System.Numerics;

namespace Sellania.UncLib.Core
{
    /// <summary>
    /// A real number: the element of the Jacobian and covariance matrices.
    /// </summary>
    public struct Number :
        IAdditionOperators<Number, Number, Number>,
        ISubtractionOperators<Number, Number, Number>,
        IMultiplyOperators<Number, Number, Number>,
        IDivisionOperators<Number, Number, Number>,
        IComparisonOperators<Number, Number, bool>,
        IAdditiveIdentity<Number, Number>,
        IMultiplicativeIdentity<Number, Number>
    {
        double _value;

        public double Value { get { return _value; } set { _value = value; } }

        public static implicit operator Number(double a) { return new Number { _value = a }; }

        public Number Multiply(Number b) { return this * b; }
        public Number Sqrt() { return Math.Sqrt(_value); }

        public static Number AdditiveIdentity { get { return 0.0; } }
        public static Number MultiplicativeIdentity { get { return 1.0; } }

        public static Number operator +(Number a, Number b) { return a._value + b._value; }
        public static Number operator -(Number a, Number b) { return a._value - b._value; }
        public static Number operator *(Number a, Number b) { return a._value * b._value; }
        public static Number operator /(Number a, Number b) { return a._value / b._value; }
        public static bool operator ==(Number a, Number b) { return a._value == b._value; }
        public static bool operator !=(Number a, Number b) { return a._value != b._value; }
        public static bool operator <(Number a, Number b) { return a._value < b._value; }
        public static bool operator >(Number a, Number b) { return a._value > b._value; }
        public static bool operator <=(Number a, Number b) { return a._value <= b._value; }
        public static bool operator >=(Number a, Number b) { return a._value >= b._value; }

        public override bool Equals(object obj) { return obj is Number && ((Number)obj)._value == _value; }
        public override int GetHashCode() { return _value.GetHashCode(); }
        public override string ToString() { return _value.ToString(); }
    }

    /// <summary>
    /// A complex value of any element type.
    /// </summary>
    public struct Complex<T>
    {
        public T real;
        public T imag;

        public Complex(T real, T imag)
        {
            this.real = real;
            this.imag = imag;
        }
    }
}
