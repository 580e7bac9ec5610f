namespace Sellania.UncLib.LinProp
{
    /// <summary>
    /// Dummy class used in case BackgroundWorker is not available
    /// </summary>
    public class BackgroundWorker
    {
    }
}
