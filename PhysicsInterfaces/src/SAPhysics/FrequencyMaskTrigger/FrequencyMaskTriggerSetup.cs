/*
 * An empty setup class with no state and only a parameterless constructor.
 */
namespace Agilent.SAPhysics.FrequencyMaskTrigger
{
    /// <summary>
    /// FrequencyMaskTriggerSetup Class.
    /// </summary>
    public class FrequencyMaskTriggerSetup
    {
        public FrequencyMaskTriggerSetup()
        {
        }
    }
}
