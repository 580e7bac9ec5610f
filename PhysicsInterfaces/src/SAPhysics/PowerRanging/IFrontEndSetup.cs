using System;
using System.Text;

namespace Agilent.SAPhysics.PowerRanging
{
    /// <summary>
    /// Physics Class.
    /// </summary>
    public abstract class IFrontEndSetup
    {
        /// <summary>
        /// RangingMode Property
        /// </summary>
        public abstract PowerRangingMode RangingMode
        {
            // Derived classes supply every value; this base only fixes Type and ToString.
            get;
        }

        /// <summary>
        /// Frequency Property
        /// </summary>
        public abstract double Frequency
        {
            get;
        }

        /// <summary>
        /// InputPower Property
        /// </summary>
        public abstract double InputPower
        {
            get;
        }

        /// <summary>
        /// MinFrequency Property
        /// </summary>
        public abstract double MinFrequency
        {
            get;
        }

        /// <summary>
        /// MaxFrequency Property
        /// </summary>
        public abstract double MaxFrequency
        {
            get;
        }

        /// <summary>
        /// NominalPower Property
        /// </summary>
        public abstract double NominalPower
        {
            get;
        }

        /// <summary>
        /// NominalMixerLevelOffset Property
        /// </summary>
        public abstract double NominalMixerLevelOffset
        {
            get;
        }

        /// <summary>
        /// Type Property
        /// </summary>
        public string Type
        {
            // Full runtime type name, so two setups of different subclasses never print the same
            // Type.
            get { return GetType().FullName; }
        }
        
        /// <summary>
        /// Equalization the two objects.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public abstract override bool Equals(object obj);

        /// <summary>
        /// Required override
        /// </summary>
        /// <returns></returns>
        public abstract override int GetHashCode();

        /// <summary>
        /// ParsePropertyFromString method.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public abstract void ParsePropertyFromString(string name, string value);

        /// <summary>
        /// Override ToString() method.
        /// </summary>
        /// <returns>A String about this Object.</returns>
        public override string ToString()
        {
            // Only Type is printed here; subclasses that want their values shown must override
            // ToString.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("Type=" + Type);
            return sb.ToString();
        }
    }
}
