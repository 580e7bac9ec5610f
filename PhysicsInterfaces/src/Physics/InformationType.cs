/*
 * Three serializable levels: Error is 0, Warning is 1, Information is 2.
 */
using System;

namespace Agilent.Physics
{
    [Serializable]
    public enum InformationType
    {
        Error,
        Warning,
        Information
    }
}
