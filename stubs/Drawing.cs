// Stand-in for the Tekla Structures Open API (Tekla.Structures.Drawing): the drawings of the model
// file that ModelFile reads; Modify writes a drawing's name, titles and UDAs back into that file.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Tekla.Structures.Drawing
{
    public class DrawingHandler
    {
        /// <summary>
        /// The drawing marked Open="true", or null when none is open.
        /// </summary>
        public Drawing GetActiveDrawing()
        {
            return Drawing.All().FirstOrDefault(d => d.open);
        }

        public DrawingSelector GetDrawingSelector()
        {
            return new DrawingSelector();
        }
    }

    public class DrawingSelector
    {
        /// <summary>
        /// The drawings marked Selected="true" in the drawing list.
        /// </summary>
        public DrawingEnumerator GetSelected()
        {
            return new DrawingEnumerator(Drawing.All().Where(d => d.selected).ToList());
        }
    }

    public class DrawingEnumerator
    {
        private readonly List<Drawing> drawings;
        private int position = -1;

        internal DrawingEnumerator(List<Drawing> drawings)
        {
            this.drawings = drawings;
        }

        public bool SelectInstances { get; set; }

        public Drawing Current
        {
            get { return drawings[position]; }
        }

        public int GetSize()
        {
            return drawings.Count;
        }

        public bool MoveNext()
        {
            return ++position < drawings.Count;
        }
    }

    public abstract class Drawing
    {
        private readonly string id;
        private readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();
        internal readonly bool open;
        internal readonly bool selected;

        internal Drawing(XElement element)
        {
            id = ModelFile.Text(element, "Id");
            open = (bool?)element.Attribute("Open") ?? false;
            selected = (bool?)element.Attribute("Selected") ?? false;
            Mark = ModelFile.Text(element, "Mark");
            Name = ModelFile.Text(element, "Name");
            Title1 = ModelFile.Text(element, "Title1");
            Title2 = ModelFile.Text(element, "Title2");
            Title3 = ModelFile.Text(element, "Title3");
        }

        public string Mark { get; private set; }
        public string Name { get; set; }
        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Title3 { get; set; }

        internal static IEnumerable<Drawing> All()
        {
            foreach (XElement element in ModelFile.Load().Root.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "AssemblyDrawing":
                        yield return new AssemblyDrawing(element);
                        break;
                    case "CastUnitDrawing":
                        yield return new CastUnitDrawing(element);
                        break;
                    case "SinglePartDrawing":
                        yield return new SinglePartDrawing(element);
                        break;
                    case "GADrawing":
                        yield return new GADrawing(element);
                        break;
                }
            }
        }

        public bool SetUserProperty(string name, string value)
        {
            userProperties[name] = value;
            return true;
        }

        public bool SetUserProperty(string name, int value)
        {
            userProperties[name] = value;
            return true;
        }

        public bool SetUserProperty(string name, double value)
        {
            userProperties[name] = value;
            return true;
        }

        /// <summary>
        /// Does nothing and returns true in this stub; in Tekla Structures Select reads the
        /// drawing's current data from the model.
        /// </summary>
        public bool Select()
        {
            return true;
        }

        public bool Modify()
        {
            XDocument document = ModelFile.Load();
            XElement element = document.Root.Elements().First(e => ModelFile.Text(e, "Id") == id);

            element.SetAttributeValue("Name", Name);
            element.SetAttributeValue("Title1", Title1);
            element.SetAttributeValue("Title2", Title2);
            element.SetAttributeValue("Title3", Title3);
            foreach (KeyValuePair<string, object> property in userProperties)
            {
                element.Elements("Uda").Where(p => ModelFile.Text(p, "Name") == property.Key).Remove();
                element.Add(new XElement("Uda", new XAttribute("Name", property.Key),
                    new XAttribute("Type", property.Value is string ? "string" : property.Value is int ? "int" : "double"),
                    new XAttribute("Value", property.Value)));
            }
            document.Save(ModelFile.Path);
            return true;
        }
    }

    public class AssemblyDrawing : Drawing
    {
        internal AssemblyDrawing(XElement element) : base(element)
        {
            AssemblyIdentifier = ModelFile.Id(element, "Assembly");
        }

        public Identifier AssemblyIdentifier { get; set; }
    }

    public class CastUnitDrawing : Drawing
    {
        internal CastUnitDrawing(XElement element) : base(element)
        {
            CastUnitIdentifier = ModelFile.Id(element, "Assembly");
        }

        public Identifier CastUnitIdentifier { get; set; }
    }

    public class SinglePartDrawing : Drawing
    {
        internal SinglePartDrawing(XElement element) : base(element)
        {
            PartIdentifier = ModelFile.Id(element, "Part");
        }

        public Identifier PartIdentifier { get; set; }
    }

    public class GADrawing : Drawing
    {
        internal GADrawing(XElement element) : base(element)
        {
        }
    }
}
