// Stand-in for the Tekla Structures Open API (Tekla.Structures.Model): parts, assemblies and the
// project info of the model file that ModelFile reads. Only what the program calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Tekla.Structures.Model
{
    public class Model
    {
        /// <summary>
        /// The file is read once here, so this Model does not see later writes; a Tekla Structures
        /// Model reads the running model live.
        /// </summary>
        private readonly XDocument document = ModelFile.Load();

        public ModelObjectSelector GetModelObjectSelector()
        {
            return new ModelObjectSelector(document);
        }

        public ProjectInfo GetProjectInfo()
        {
            return new ProjectInfo(document.Root.Element("ProjectInfo") ?? new XElement("ProjectInfo"));
        }

        public ModelObject SelectModelObject(Identifier identifier)
        {
            return document.Root.Descendants().Where(e => (int?)e.Attribute("Id") == identifier.ID)
                .Select(ModelObject.Create).FirstOrDefault(o => o != null);
        }
    }

    public class ModelObjectSelector
    {
        private readonly XDocument document;

        internal ModelObjectSelector(XDocument document)
        {
            this.document = document;
        }

        public ModelObjectEnumerator GetAllObjectsWithType(ModelObject.ModelObjectEnum type)
        {
            return new ModelObjectEnumerator(document.Root.Descendants()
                .Where(e => e.Name.LocalName.ToUpperInvariant() == type.ToString()).Select(ModelObject.Create));
        }
    }

    public class ModelObjectEnumerator
    {
        private readonly IEnumerator<ModelObject> objects;

        internal ModelObjectEnumerator(IEnumerable<ModelObject> objects)
        {
            this.objects = objects.ToList().GetEnumerator();
        }

        /// <summary>
        /// Ignored in this stub, where Current is always fully read; in Tekla Structures, setting
        /// it false leaves enumerated objects with little more than their identifiers.
        /// </summary>
        public bool SelectInstances { get; set; }

        public ModelObject Current
        {
            get { return objects.Current; }
        }

        public bool MoveNext()
        {
            return objects.MoveNext();
        }
    }

    public abstract class ModelObject
    {
        public enum ModelObjectEnum
        {
            /// <summary>
            /// Only three kinds exist here, matched to elements by upper-cased element name; the
            /// Tekla Structures enum has many more object types.
            /// </summary>
            BEAM, POLYBEAM, CONTOURPLATE
        }

        internal readonly XElement Element;

        internal ModelObject(XElement element)
        {
            Element = element;
            Identifier = ModelFile.Id(element, "Id");
        }

        public Identifier Identifier { get; set; }

        internal static ModelObject Create(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Assembly":
                    return new Assembly(element);
                case "Beam":
                    return new Beam(element);
                case "PolyBeam":
                    return new PolyBeam(element);
                case "ContourPlate":
                    return new ContourPlate(element);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does nothing and returns true in this stub; in Tekla Structures Select reads the
        /// object's current data from the model and fails for a deleted object.
        /// </summary>
        public bool Select()
        {
            return true;
        }

        /// <summary>
        /// Here report values are only read from Report elements stored in the file; Tekla
        /// Structures computes report properties from the model.
        /// </summary>
        public bool GetReportProperty(string name, ref string value)
        {
            return ModelFile.Find(Element, "Report", name, ref value);
        }

        public bool GetReportProperty(string name, ref double value)
        {
            return ModelFile.Find(Element, "Report", name, ref value);
        }

        public bool GetReportProperty(string name, ref int value)
        {
            return ModelFile.Find(Element, "Report", name, ref value);
        }

        public bool GetUserProperty(string name, ref int value)
        {
            return ModelFile.Find(Element, "Uda", name, ref value);
        }

        public bool GetAllUserProperties(ref Hashtable values)
        {
            return ModelFile.Collect(Element, null, ref values);
        }
    }

    public class NumberingSeries
    {
        public string Prefix { get; set; }
        public int StartNumber { get; set; }
    }

    public class Material
    {
        public string MaterialString { get; set; }
    }

    public abstract class Part : ModelObject
    {
        internal Part(XElement element) : base(element)
        {
            Name = ModelFile.Text(element, "Name");
            Class = ModelFile.Text(element, "Class");
            Finish = ModelFile.Text(element, "Finish");
            PartNumber = new NumberingSeries { Prefix = ModelFile.Text(element, "Prefix"), StartNumber = (int?)element.Attribute("StartNumber") ?? 0 };
            Material = new Material { MaterialString = ModelFile.Text(element, "Material") };
        }

        public string Name { get; set; }
        public string Class { get; set; }
        public string Finish { get; set; }
        public NumberingSeries PartNumber { get; set; }
        public Material Material { get; set; }

        /// <summary>
        /// The assembly is the element that holds the part.
        /// </summary>
        public Assembly GetAssembly()
        {
            return Create(Element.Parent) as Assembly;
        }
    }

    public class Beam : Part
    {
        internal Beam(XElement element) : base(element)
        {
        }
    }

    public class PolyBeam : Part
    {
        internal PolyBeam(XElement element) : base(element)
        {
        }
    }

    public class ContourPlate : Part
    {
        internal ContourPlate(XElement element) : base(element)
        {
        }
    }

    public class Assembly : ModelObject
    {
        internal Assembly(XElement element) : base(element)
        {
            Name = ModelFile.Text(element, "Name");
            AssemblyNumber = new NumberingSeries { Prefix = ModelFile.Text(element, "Prefix"), StartNumber = (int?)element.Attribute("StartNumber") ?? 0 };
        }

        public string Name { get; set; }
        public NumberingSeries AssemblyNumber { get; set; }

        public string GetAssemblyType()
        {
            return ModelFile.Text(Element, "Type");
        }

        /// <summary>
        /// The main part is the first part that the assembly holds.
        /// </summary>
        public ModelObject GetMainPart()
        {
            return Element.Elements().Select(Create).FirstOrDefault(o => o is Part);
        }
    }

    public class ProjectInfo
    {
        private readonly XElement element;

        internal ProjectInfo(XElement element)
        {
            this.element = element;
        }

        public string ProjectNumber { get { return ModelFile.Text(element, "ProjectNumber"); } }
        public string Name { get { return ModelFile.Text(element, "Name"); } }
        public string Builder { get { return ModelFile.Text(element, "Builder"); } }
        public string Object { get { return ModelFile.Text(element, "Object"); } }
        public string Address { get { return ModelFile.Text(element, "Address"); } }
        public string Designer { get { return ModelFile.Text(element, "Designer"); } }
        public string StartDate { get { return ModelFile.Text(element, "StartDate"); } }
        public string EndDate { get { return ModelFile.Text(element, "EndDate"); } }
        public string Info1 { get { return ModelFile.Text(element, "Info1"); } }
        public string Info2 { get { return ModelFile.Text(element, "Info2"); } }

        public bool GetDoubleUserProperties(ref Hashtable values)
        {
            return ModelFile.Collect(element, "double", ref values);
        }

        public bool GetIntegerUserProperties(ref Hashtable values)
        {
            return ModelFile.Collect(element, "int", ref values);
        }

        public bool GetStringUserProperties(ref Hashtable values)
        {
            return ModelFile.Collect(element, "string", ref values);
        }
    }
}
