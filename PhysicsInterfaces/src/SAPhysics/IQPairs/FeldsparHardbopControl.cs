namespace Agilent.SAPhysics.IQPairs
{
    /// <summary> hardbop data go to specific LED </summary>
    public class FeldsparHardbopControl
    {
        /// <summary>
        /// Has no state; construction does nothing.
        /// </summary>
        public FeldsparHardbopControl() 
        { 
        }
    }   
}
