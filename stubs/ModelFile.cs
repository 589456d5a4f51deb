// Stand-in for the Tekla Structures Open API: the open model is the XML file named by the
// environment variable TS_MODEL (none named: an empty model). Only what the program calls.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Tekla.Structures
{
    /// <summary>
    /// Identifies an object of the model by the Id attribute of its element.
    /// </summary>
    public class Identifier
    {
        public Identifier(int id)
        {
            ID = id;
        }

        public int ID { get; set; }
    }

    /// <summary>
    /// Reads and writes the model file. Typed values are elements with Name, Type (int, double or
    /// string) and Value attributes: Uda for user-defined attributes, Report for report properties.
    /// </summary>
    internal static class ModelFile
    {
        internal static string Path
        {
            get { return Environment.GetEnvironmentVariable("TS_MODEL"); }
        }

        internal static XDocument Load()
        {
            return string.IsNullOrEmpty(Path) ? new XDocument(new XElement("Model")) : XDocument.Load(Path);
        }

        internal static string Text(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? string.Empty;
        }

        internal static Identifier Id(XElement element, string name)
        {
            return element.Attribute(name) == null ? null : new Identifier((int)element.Attribute(name));
        }

        internal static object Value(XElement property)
        {
            string text = Text(property, "Value");

            switch (Text(property, "Type"))
            {
                case "int":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "double":
                    return double.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return text;
            }
        }

        /// <summary>
        /// Finds the property of that name only through the type asked for.
        /// </summary>
        internal static bool Find<T>(XElement owner, string tag, string name, ref T value)
        {
            foreach (XElement property in owner.Elements(tag).Where(p => Text(p, "Name") == name))
            {
                if (Value(property) is T)
                {
                    value = (T)Value(property);
                    return true;
                }
            }
            return false;
        }

        internal static bool Collect(XElement owner, string type, ref Hashtable values)
        {
            foreach (XElement property in owner.Elements("Uda").Where(p => type == null || Text(p, "Type") == type))
            {
                values[Text(property, "Name")] = Value(property);
            }
            return true;
        }
    }
}
