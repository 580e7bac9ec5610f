namespace Sellania.UncLib.Core.Interface
{
    // The roles a number type takes on; nothing calls a member through them.
    public interface IRealNumber<T> { }
    public interface INumber<T> { }
    public interface IConsole { }
    public interface IStorage<T> { }
    public interface IComparable { }
    public interface IElementArithmetic<T> { }
    public interface IArithmetic<T> { }
    public interface IRealMath<T> { }
    public interface IMath<T> { }
}
