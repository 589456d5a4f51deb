using System.Collections.Generic;

namespace CS_Part_UDA_Into_Drawing_List_ML018
{
    /// <summary>
    /// One row of the window: where the value comes from and which drawing field receives it. An
    /// ADVANCED_INPUT row joins the values of its own entries (sourceAttributes with textInputs).
    /// The options of the first row (drawing type, from original part) hold for the whole run.
    /// </summary>
    public class DialogData
    {
        public SourceAttributes sourceAttribute;
        public string textBoxFrom;
        public TargetAttributes targetAttribute;
        public ParserInp.TargetTypes targetType;
        public string textBoxTo;
        public List<SourceAttributes> sourceAttributes = new List<SourceAttributes>();
        public List<string> textInputs = new List<string>();
        public DrawingTypes drawingType;
        public bool fromOriginalPart;
    }
}
