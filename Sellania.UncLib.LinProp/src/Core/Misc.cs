using System.IO;
using System.Xml.Serialization;

namespace Sellania.UncLib.Core.Misc
{
    public static class Console
    {
        /// <summary>
        /// Prints the value on the console.
        /// </summary>
        public static void Debug(object o)
        {
            System.Console.WriteLine(o);
        }
    }

    /// <summary>
    /// XML persistence through <see cref="XmlSerializer"/>.
    /// </summary>
    public static class Storage
    {
        public static void XmlSerialize<T>(T o, string path)
        {
            using (StreamWriter w = new StreamWriter(path))
                new XmlSerializer(typeof(T)).Serialize(w, o);
        }

        public static T XmlDeserialize<T>(string path)
        {
            using (StreamReader r = new StreamReader(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(r);
        }

        public static string XmlSerializeToString<T>(T o)
        {
            StringWriter w = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(w, o);
            return w.ToString();
        }

        public static T XmlDeserializeFromString<T>(string xml)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
    }
}
