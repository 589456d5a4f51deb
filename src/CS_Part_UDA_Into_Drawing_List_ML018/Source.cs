/*
 * Enumerations naming attribute sources, drawing target fields, drawing kinds and value types,
 * with no methods or shared state. Each member's underlying integer follows its declaration order
 * from zero, so inserting or reordering members renumbers those after them.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;

using Tekla.Structures;
using Tekla.Structures.Drawing;
using Tekla.Structures.Model;
using TeklaChModel = Tekla.Structures.Model;


    

namespace CS_Part_UDA_Into_Drawing_List_ML018
{
    /// <summary>
    /// NONE is the zero member, so an unset ValueTypes field or default(ValueTypes) reads as NONE.
    /// </summary>
    public enum ValueTypes
    {
        NONE, INTEGER, DOUBLE, STRING, DATETIME
    }
    #region Attributes Enums
    /// <summary>
    /// Thirty-two members, numbered from 0 for PART_NAME through 31 for ADVANCED_INPUT.
    /// </summary>
    public enum SourceAttributes
    {
        PART_NAME,
        PART_PROFILE,
        PART_MATERIAL,
        PART_PREFIX,
        PART_START_NUMBER,
        PART_POSITION_NUMBER,
        PART_CLASS,
        PART_FINISH,
        PART_TEMPLATE,
        PART_UDA,
        ASSEMBLY_NAME,
        ASSEMBLY_TYPE,
        ASSEMBLY_PREFIX,
        ASSEMBLY_START_NUMBER,
        ASSEMBLY_POSITON_NUMBER,
        ASSEMBLY_TEMPLATE,
        ASSEMBLY_UDA,
        PROJECT_NUMBER,
        PROJECT_NAME,
        PROJECT_BUILDER,
        PROJECT_OBJECT,
        PROJECT_ADDRESS,
        PROJECT_DESIGNER,
        PROJECT_START_DATE,
        PROJECT_END_DATE,
        PROJECT_INFO1,
        PROJECT_INFO2,
        PROJECT_UDA,
        USER_INPUT,
        DRAWING_COUNTER,
        DRAWING_COUNTER_LAST_NUMBER,
        ADVANCED_INPUT
    }

    public enum TargetAttributes
    {
        NAME,
        TITLE1,
        TITLE2,
        TITLE3,
        UDA
    }

    /// <summary>
    /// Which kind of drawing a run changes; ALL_TYPES changes every kind.
    /// </summary>
    public enum DrawingTypes
    {
        /// <summary>
        /// Being first, ALL_TYPES is the default value of a DrawingTypes variable.
        /// </summary>
        ALL_TYPES,
        ASSEMBLY_DRAWINGS,
        CASTUNITPART_DRAWINGS,
        SINGLEPART_DRAWINGS,
        GENERAL_ARRANGEMENT_DRAWINGS
    }

    /// <summary>
    /// Static holder whose only member is the nested TargetTypes enum, reached as
    /// ParserInp.TargetTypes.
    /// </summary>
    public static class ParserInp
    {
        /// <summary>
        /// How the copied value is written into the drawing field.
        /// </summary>
        public enum TargetTypes
        {
            STRING,
            INTEGER,
            OPTION,
            FLOAT,
            DATE
        }
    }
    #endregion
}
