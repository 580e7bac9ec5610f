namespace Sellania.UncLib.LinProp
{
    /// <summary>
    /// Dummy class used in case DoWorkEventArgs is not available
    /// </summary>
    public class DoWorkEventArgs
    {
    }
}
