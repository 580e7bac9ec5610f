/*
 * Constructs the request named "HWCapability" from a factory for the host in the first argument,
 * subscribes to its Complete event, then calls Process; the handler casts the event arguments to
 * the HWCapability report and prints the model number and the first DIF capability table.
 */
using System;
using System.Collections;
using Agilent.Physics;

namespace Examples
{
    /// <summary>
    /// Part 005: builds the request factory, constructs "HWCapability", processes it and prints
    /// the capability report.
    /// </summary>
    static class Part005
    {
        public static int Run(string[] args)
        {
            var factory = new PhysicsRequestFactory(args.Length > 0 ? args[0] : "localhost");
            // The handler is attached before Process so a completion raised during Process is not
            // missed.
            IPhysicsRequest request = factory.ConstructRequest("HWCapability");
            ((IHWCapabilityEvents)request).Complete += (sender, outputs) =>
            {
                var report = (Agilent.SAPhysics.HWCapability.CompleteEventArgs)outputs;
                Console.WriteLine("Model: {0}", report.ModelNumber);
                foreach (DictionaryEntry entry in report.DIFCapability[0])
                {
                    // String-array values are joined with ", " so they print as lists rather than
                    // as the array type's name.
                    object value = entry.Value is string[] list ? string.Join(", ", list) : entry.Value;
                    Console.WriteLine("  {0} = {1}", entry.Key, value);
                }
            };
            request.Process();
            return 0;
        }
    }
}
