/*
 * Copies values from a drawing's part, assembly, project or counter into the drawing's name,
 * titles or user properties. The user's drawings are gathered first, either the active drawing or
 * the drawings selected in the list. They are then filtered by type, and every dialog row is
 * applied to each drawing through updateDrawing, setTargetInDrawing, one of the get*Attribute
 * readers and writeTargetAttribute. After all rows are applied, every drawing is saved with Modify
 * in a second pass. Progress goes to the BackgroundWorker and the dialog, and problems build up in
 * two error strings that ShowMessages displays at the end. The current row and the current drawing
 * are kept in fields rather than passed along, so the order of calls matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Tekla.Structures.Model;
using Tekla.Structures.Drawing;
using cs_net_lib;
using CS_Part_UDA_Into_Drawing_List_ML018;
using Part = Tekla.Structures.Model.Part;
using ModelObject = Tekla.Structures.Model.ModelObject;

partial class DrawingAttributeUpdater
{
    # region private_variables
    private DrawingHandler drawingHandler;

    /// <summary>
    /// Collects one entry for each drawing dropped by the type filter; ShowMessages shows it under
    /// the first heading.
    /// </summary>
    private string errorLog;
    /// <summary>
    /// Collects entries about missing main-part user properties found while reading part attributes
    /// from the main part.
    /// </summary>
    private string writeDrawingError;

    /// <summary>
    /// Limits the missing-property report to the first such part in each lookup; it is reset at the
    /// start of every scan.
    /// </summary>
    private bool errorNotSetInMainPart;

    private cs_net_lib.CSLocalization csLocalization;

    private BackgroundWorker aWorker;

    private int progressPercent;
    /// <summary>
    /// In the update loop this is the 1-based number of the current drawing, advanced after its
    /// progress is reported.
    /// </summary>
    private int counter;
    /// <summary>
    /// Divided by the drawing count to give the percent each drawing adds, e.g. 100 / 4 = 25.
    /// </summary>
    private double oneStepAmount;
    private List<Drawing> drawings;

    private Model model;

    private int drawingnumber;
    /// <summary>
    /// Set by setTargetInDrawing on each call; locateAssemblyMainPartOrMainPart reads it to name
    /// the drawing in error entries, so it must be set before any part lookup.
    /// </summary>
    private Drawing drawing;

    /// <summary>
    /// When true, part attributes are read from the assembly part with the smallest user-property
    /// value instead of the drawing's own part.
    /// </summary>
    private bool from_orig_part;
    private DrawingTypes exportingDrawingType;
    private MainDialog mD;

    /// <summary>
    /// One entry per dialog row; the first entry also supplies the original-part flag and the
    /// drawing type.
    /// </summary>
    private List<DialogData> dialogDatas;
    /// <summary>
    /// The fields from here down hold the row being applied; ProcessDrawings copies them before
    /// each updateDrawing call, which reads them instead of taking parameters.
    /// </summary>
    private SourceAttributes sourceAttributeData;
    private string textInputFromData;
    private TargetAttributes targetAttributeData;
    private ParserInp.TargetTypes targetTypeData;
    private string textInputToData;
    /// <summary>
    /// Parallel to advancedInputTextInputData: entry i of each list together forms one piece of an
    /// advanced row.
    /// </summary>
    private List<SourceAttributes> advancedInputSourceAttributesData;
    private List<string> advancedInputTextInputData;
    # endregion

    # region constructor
    /// <summary>
    /// The dialog is not passed in here; Dialog must be assigned before ProcessDrawings because
    /// progress and messages go through it.
    /// </summary>
    public DrawingAttributeUpdater(DrawingHandler drawingHandler, List<DialogData> dialogData, CSLocalization csLocalization)
    {
        model = new Model();
        this.drawingHandler = drawingHandler;
        errorLog = string.Empty;
        writeDrawingError = string.Empty;
        errorNotSetInMainPart = false;
        drawings = new List<Drawing>();
        this.csLocalization = csLocalization;
        drawingnumber = 0;
        progressPercent = 0;
        oneStepAmount = 100.0;
        counter = 0;
        this.dialogDatas = dialogData;
    }
    #endregion

    # region public_variables
    public MainDialog Dialog
    {
        set { mD = value; }
    }

    public SourceAttributes SourceAttribute
    {
        set { sourceAttributeData = value; }
    }

    /// <summary>
    /// ProcessDrawings overwrites this with the first row's value, and DrawingType is overwritten
    /// the same way.
    /// </summary>
    public bool FromOriginalPart
    {
        set { from_orig_part = value; }
    }

    public DrawingTypes DrawingType
    {
        set { exportingDrawingType = value; }
    }
    #endregion

    #region start_update
    /// <summary>
    /// Runs on the worker thread. It gathers the drawings, drops those of the wrong type, then
    /// applies every row to each drawing. Only after all rows are applied does it save the drawings
    /// through writeDrawings.
    /// </summary>
    public void ProcessDrawings(BackgroundWorker aWorker)
    {
        this.aWorker = aWorker;
        progressPercent = 0;

        // This may show a question box and may leave the list empty when nothing is selected, in
        // which case nothing below runs.
        findDrawings(ref drawings);

        // Indexing the first row requires at least one row.
        from_orig_part = dialogDatas[0].fromOriginalPart;
        exportingDrawingType = dialogDatas[0].drawingType;

        // The filter reports each drawing that it skips, so the count must already be known.
        drawingnumber = drawings.Count;
        filterDrawingTypes(ref drawings);

        drawingnumber = drawings.Count;
        // The digit count of the total positions the counter label, e.g. 250 drawings gives length
        // 3.
        showNumberOfDrawings(drawingnumber.ToString().Length);
        counter = 0;

        if (drawingnumber > 0)
        {
            // The counter starts at 1 so the label reads "1 of n" while the first drawing is
            // processed.
            counter = 1;

            aWorker.ReportProgress(0);
            mD.SetExportLabelCount(counter, drawingnumber);
            for (int i = 0; i < drawings.Count; i++)
            {
                if (aWorker.CancellationPending)
                    break;

                mD.SetExportLabelCount(counter, drawingnumber);
                mD.SetExportLabelDrawingName(drawings[i].Name);


                // Rows are applied in dialog order, so a later row writing the same target
                // overwrites an earlier one.
                foreach (DialogData dialog in dialogDatas)
                {
                    sourceAttributeData = dialog.sourceAttribute;
                    textInputFromData = dialog.textBoxFrom;
                    targetAttributeData = dialog.targetAttribute;
                    targetTypeData = dialog.targetType;
                    textInputToData = dialog.textBoxTo;
                    advancedInputSourceAttributesData = dialog.sourceAttributes;
                    advancedInputTextInputData = dialog.textInputs;
                    // The index i is the zero-based position in the filtered list and drives the
                    // drawing counter sources.
                    updateDrawing(aWorker, drawings[i], i, drawings.Count);
                    if (aWorker.CancellationPending)
                        break;
                }


                // This runs even after a cancel breaks the row loop; the outer loop then stops at
                // its next check.
                updateExportBar(drawings[i]);
            }
            aWorker.ReportProgress(100);
            // Saving is a separate pass, so cancelling before this point saves no drawing at all.
            writeDrawings(drawings, aWorker);
        }
    }

    /// <summary>
    /// Saves each changed drawing with Modify and shows "i of count" progress. A cancel returns at
    /// once, so the drawings already modified stay saved and the rest keep their unsaved changes.
    /// </summary>
    private void writeDrawings(List<Drawing> modifyDrawingList, BackgroundWorker aWorker)
    {
        string ErrorLabelText = mD.CSLocalization.GetText(ResourceStrings.LookupString(7719));
        double ModifyMaxValue = modifyDrawingList.Count;
        double ModifyProcessedValue = 0.0;

        mD.SetProgressControlsForModifyDrawings(ErrorLabelText, ModifyMaxValue, ModifyProcessedValue);

        for (int i = 0; i < modifyDrawingList.Count; ++i)
        {
            if (aWorker.CancellationPending)
            {
                this.aWorker.ReportProgress(100);
                return;
            }

            mD.SetProgressControlsForModifyDrawings(ErrorLabelText, ModifyMaxValue, i + 1);

            modifyDrawingList[i].Modify();
        }
    }

    /// <summary>
    /// Shifts the counter label by 10 for each digit beyond the first, e.g. length 3 gives offset
    /// 20. Counts with more than six digits leave the label where it is.
    /// </summary>
    private void showNumberOfDrawings(int length)
    {
        int offset = 0;

        switch (length)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
                offset += (length - 1) * 10;
                mD.SetPositionDrawingCounter(offset);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// If a drawing is open, the user chooses between only that drawing (Yes) and the drawings
    /// selected in the list (No). With no open drawing, the selection is used directly.
    /// </summary>
    void findDrawings(ref List<Drawing> drawings)
    {
        Drawing activeDrawing = drawingHandler.GetActiveDrawing();

        if (activeDrawing != null)
        {
            DialogResult dR = MessageBox.Show(
                                mD.CSLocalization.GetText(ResourceStrings.LookupString(7740)),
                                mD.CSLocalization.GetText(ResourceStrings.LookupString(7799)),
                                MessageBoxButtons.YesNo);


            if (dR == DialogResult.Yes)
            {
                activeDrawing.Select();
                drawings.Add(activeDrawing);
                return;
            }

            if (dR == DialogResult.No) { pickDrawings(ref drawings); }
        }
        else
        {
            pickDrawings(ref drawings);
        }
    }

    /// <summary>
    /// Adds every selected drawing in selection order, calling Select on each so its properties are
    /// loaded before use.
    /// </summary>
    void pickDrawings(ref List<Drawing> drawings)
    {

        var selectedDrawings = drawingHandler.GetDrawingSelector().GetSelected();

        int size = selectedDrawings.GetSize();
        // With nothing selected, the user is told and the list stays empty.
        if (size == 0)
        {
            MessageBox.Show(mD.CSLocalization.GetText(ResourceStrings.LookupString(7748)));
            return;
        }
        else
        {
            selectedDrawings.SelectInstances = false;
        }

        while (selectedDrawings.MoveNext())
        {
            Drawing draw = selectedDrawings.Current;

            if (draw != null)
                draw.Select();

            drawings.Add(draw);
        }
    }

    /// <summary>
    /// Keeps only the drawings whose class matches the chosen type; ALL_TYPES keeps the list
    /// unchanged. Each rejected drawing is logged and shown on the progress label.
    /// </summary>
    void filterDrawingTypes(ref List<Drawing> drawings)
    {
        if (exportingDrawingType == DrawingTypes.ALL_TYPES)
            return;

        List<Drawing> checkedDrawings = new List<Drawing>();

        foreach (Drawing drawing in drawings)
        {
            AssemblyDrawing assemblyDrawing = drawing as AssemblyDrawing;
            CastUnitDrawing castUnitPartDrawing = drawing as CastUnitDrawing;
            SinglePartDrawing singlePartDrawing = drawing as SinglePartDrawing;
            GADrawing gaDrawing = drawing as GADrawing;

            if (exportingDrawingType == DrawingTypes.ASSEMBLY_DRAWINGS)
            {
                if (assemblyDrawing != null)
                {
                    checkedDrawings.Add(assemblyDrawing);
                }
                else
                {
                    //Export Error, wrong Drawing Type
                    errorWrongDrawingtype(drawing);
                    // False keeps the counter unchanged, so rejected drawings do not use up a
                    // position in the count.
                    updateExportBar(drawing, false);
                }
            }
            else if (exportingDrawingType == DrawingTypes.CASTUNITPART_DRAWINGS)
            {
                if (castUnitPartDrawing != null)
                {
                    checkedDrawings.Add(castUnitPartDrawing);
                }
                else
                {
                    //Export Error, wrong Drawing Type
                    errorWrongDrawingtype(drawing);
                    updateExportBar(drawing, false);
                }
            }
            else if (exportingDrawingType == DrawingTypes.SINGLEPART_DRAWINGS)
            {
                if (singlePartDrawing != null)
                {
                    checkedDrawings.Add(singlePartDrawing);
                }
                else
                {
                    //Export Error, wrong Drawing Type
                    errorWrongDrawingtype(drawing);
                    updateExportBar(drawing, false);
                }
            }
            else if (exportingDrawingType == DrawingTypes.GENERAL_ARRANGEMENT_DRAWINGS)
            {
                if (gaDrawing != null)
                {
                    checkedDrawings.Add(gaDrawing);
                }
                else
                {
                    //Export Error, wrong Drawing Type
                    errorWrongDrawingtype(drawing);
                    updateExportBar(drawing, false);
                }
            }
        }

        // Replaces the caller's list, which is why the list is passed by reference.
        drawings = checkedDrawings;
    }

    /// <summary>
    /// Builds an entry as mark, separator, name, separator and the localized text, and adds it to
    /// writeDrawingError. A null drawing adds nothing.
    /// </summary>
    void errorMainPartNotSet(Drawing drawing, string error)
    {
        if (drawing == null)
            return;

        string errorContent = drawing.Mark + ResourceStrings.LookupString(12842) + drawing.Name;
        errorContent += ResourceStrings.LookupString(7910);
        errorContent += csLocalization.GetText(error);
        writeWriteDrawingError(errorContent);
    }

    /// <summary>
    /// Same entry layout as errorMainPartNotSet, but with the wrong-type text, and it goes to
    /// errorLog.
    /// </summary>
    void errorWrongDrawingtype(Drawing drawing)
    {
        if (drawing == null)
            return;

        string errorContent = drawing.Mark + ResourceStrings.LookupString(12842) + drawing.Name;
        errorContent += ResourceStrings.LookupString(7910);
        errorContent += csLocalization.GetText(ResourceStrings.LookupString(7914));
        writeErrorLog(errorContent);
    }

    /// <summary>
    /// Sets progress to round(counter × 100 / total), e.g. counter 3 of 8 gives round(37.5) = 38.
    /// Then it shows the count and the drawing name, and advances the counter unless told not to.
    /// </summary>
    void updateExportBar(Drawing item, bool incrementCounter = true)
    {
        double percentageAmount = oneStepAmount / drawingnumber;

        progressPercent = (int)Math.Round(counter * percentageAmount);

        mD.SetExportLabelCount(counter, drawingnumber);
        mD.SetExportLabelDrawingName(csLocalization.GetText(ResourceStrings.LookupString(7880)) +
              ResourceStrings.LookupString(7893) + item.Name);

        aWorker.ReportProgress(progressPercent);

        if (incrementCounter)
            counter++;
    }

    /// <summary>
    /// Returns null, with an error entry, when the given part lacks the ranking user property.
    /// Otherwise it scans every beam, polybeam and contour plate in the model, keeps those in the
    /// same assembly by identifier, and returns the one with the smallest property value. It
    /// returns null if none of them has a value.
    /// </summary>
    private Part locateAssemblyMainPartOrMainPart(Part part)
    {
        Part mainPartRef = null;

        if (part != null)
        {
            int userPropertyValue = 0;

            // The value read here is discarded; the call only checks that the given part has the
            // property.
            if (!part.GetUserProperty(ResourceStrings.LookupString(7896), ref userPropertyValue))
            {
                string fullItem = part.PartNumber.Prefix + part.PartNumber.StartNumber;

                //Export Error, wrong assemblyMainPart
                errorMainPartNotSet(drawing, fullItem + ResourceStrings.LookupString(7900) +
                     csLocalization.GetText(ResourceStrings.LookupString(7902)));

                return null;
            }

            ModelObjectEnumerator beamEnum, polyBeamEnum, contourPlateEnum;

            // The whole model is enumerated on every call, so each part attribute read from the
            // main part costs a full model scan.
            ModelObjectSelector selector = new Model().GetModelObjectSelector();

            beamEnum = selector.GetAllObjectsWithType(ModelObject.ModelObjectEnum.BEAM);
            polyBeamEnum = selector.GetAllObjectsWithType(ModelObject.ModelObjectEnum.POLYBEAM);
            contourPlateEnum = selector.GetAllObjectsWithType(ModelObject.ModelObjectEnum.CONTOURPLATE);

            List<Part> mainPartList = new List<Part>();

            beamEnum.SelectInstances = false;

            while (beamEnum.MoveNext())
            {
                Part p = beamEnum.Current as Part;

                if (p != null)
                {
                    mainPartList.Add(p);
                }
            }

            polyBeamEnum.SelectInstances = false;
            while (polyBeamEnum.MoveNext())
            {
                Part p = polyBeamEnum.Current as Part;

                if (p != null)
                {
                    mainPartList.Add(p);
                }
            }

            contourPlateEnum.SelectInstances = false;
            while (contourPlateEnum.MoveNext())
            {
                Part p = contourPlateEnum.Current as Part;

                if (p != null)
                {
                    mainPartList.Add(p);
                }
            }

            // The main part is the part of the given part's assembly with the smallest value of the
            // user property; starting at Int32.MaxValue means any set value wins. Parts with equal
            // values keep the first one found.
            int mainUserPropertyValue = Int32.MaxValue;

            errorNotSetInMainPart = false;

            foreach (Part p in mainPartList)
            {
                if (p.GetAssembly().Identifier.ID != part.GetAssembly().Identifier.ID)
                    continue;

                // Select loads the part's current properties before its user property is read.
                p.Select();

                int beamNumberValue = Int32.MaxValue;

                if (p.GetUserProperty(ResourceStrings.LookupString(7896), ref beamNumberValue))
                {
                    if (beamNumberValue < mainUserPropertyValue)
                    {
                        mainUserPropertyValue = beamNumberValue;
                        mainPartRef = p;
                    }
                }
                else
                {
                    // Only the first assembly part without the property is reported in each scan,
                    // and the scan continues past it.
                    if (!errorNotSetInMainPart)
                    {
                        string errorDesc = p.PartNumber.Prefix + p.PartNumber.StartNumber + ResourceStrings.LookupString(7893) +
                            csLocalization.GetText(ResourceStrings.LookupString(7436));

                        errorMainPartNotSet(drawing, errorDesc);
                        errorNotSetInMainPart = true;
                    }
                }
            }

            return mainPartRef;
        }

        return null;
    }

    /// <summary>
    /// A normal row reads one source and writes it once. An advanced row reads each entry, joins
    /// their texts in order (null values add nothing) and writes the joined text once as user
    /// input. For example, a part prefix entry and a counter entry are joined as prefix text
    /// followed by counter text.
    /// </summary>
    private void updateDrawing(BackgroundWorker aWorker, Drawing drawingToUpdate,
        int pos, int maxPos)
    {
        System.Text.StringBuilder advancedInputText = new System.Text.StringBuilder();

        if (sourceAttributeData != SourceAttributes.ADVANCED_INPUT)
        {
            setTargetInDrawing(drawingToUpdate, model, exportingDrawingType, sourceAttributeData,
            textInputFromData, targetAttributeData, targetTypeData, textInputToData, maxPos, pos);
        }
        else
        {
            // The text list is indexed with the same i, so it needs at least as many entries as
            // the source list.
            for (int i = 0; i < advancedInputSourceAttributesData.Count; i++)
            {
                object data = setTargetInDrawing(drawingToUpdate, model, exportingDrawingType, advancedInputSourceAttributesData[i],
                    advancedInputTextInputData[i],
                    targetAttributeData, targetTypeData, textInputToData, maxPos, pos);

                if (data == null)
                {
                    advancedInputText.Append(string.Empty);
                    continue;
                }

                advancedInputText.Append(data.ToString());
            }

            // The field is switched temporarily because setTargetInDrawing skips writing while the
            // field says ADVANCED_INPUT. Restoring it afterwards keeps the field matching the row.
            sourceAttributeData = SourceAttributes.USER_INPUT;

            setTargetInDrawing(drawingToUpdate, model, exportingDrawingType, sourceAttributeData,
            advancedInputText.ToString(), targetAttributeData, targetTypeData, textInputToData,
            maxPos, pos);

            sourceAttributeData = SourceAttributes.ADVANCED_INPUT;
            advancedInputText.Clear();
        }
    }

    #region SET_TARGET_ATTRIBUTE_IN_DRAWING
    /// <summary>
    /// Finds the object the drawing shows and reads the requested source from the part, assembly,
    /// project or drawing counters. It writes the value unless an advanced row is being gathered,
    /// and returns it for joining.
    /// </summary>
    private object setTargetInDrawing(Drawing drawing, Model model, DrawingTypes drawingType, SourceAttributes sAtt,
        string textFrom, TargetAttributes tAtt, ParserInp.TargetTypes targetType, string textTo, int maxPos, int pos)
    {
        this.drawing = drawing;

        // A single-part drawing shows its part, the other drawings an assembly or cast unit and its
        // main part; a GA drawing shows neither.
        ModelObject shown = null;
        if (drawing is SinglePartDrawing)
            shown = model.SelectModelObject(((SinglePartDrawing)drawing).PartIdentifier);
        else if (drawing is AssemblyDrawing)
            shown = model.SelectModelObject(((AssemblyDrawing)drawing).AssemblyIdentifier);
        else if (drawing is CastUnitDrawing)
            shown = model.SelectModelObject(((CastUnitDrawing)drawing).CastUnitIdentifier);

        // A part also yields its assembly, and an assembly yields its main part, so both part and
        // assembly sources work on single-part, assembly and cast-unit drawings. On a GA drawing
        // both stay null and part or assembly sources give nothing.
        Part part = shown as Part;
        Assembly assembly = shown as Assembly;
        if (part != null)
            assembly = part.GetAssembly();
        else if (assembly != null)
            part = assembly.GetMainPart() as Part;

        object value = null;
        // The source groups are chosen by comparing enum values, so this relies on all part
        // sources ordered up to PART_UDA, then assembly sources, then project sources, with the
        // drawing sources after them.
        if (sAtt <= SourceAttributes.PART_UDA)
        {
            if (part != null)
                value = getPartAttribute(part, sAtt, textFrom);
        }
        else if (sAtt <= SourceAttributes.ASSEMBLY_UDA)
        {
            if (assembly != null)
                value = getAssemblyAttribute(assembly, sAtt, textFrom);
        }
        else if (sAtt <= SourceAttributes.PROJECT_UDA)
            value = getProjectAttribute(model.GetProjectInfo(), sAtt, textFrom);
        else
            value = getDrawingAttribute(sAtt, textFrom, maxPos, pos);

        // While the entries of an advanced row are read, only their joined text is written.
        if (value != null && sourceAttributeData != SourceAttributes.ADVANCED_INPUT)
            writeTargetAttribute(drawing, targetType, tAtt, textTo, value);

        return value;
    }

    /// <summary>
    /// Converts the value to the target type and writes it to the name, a title or the named user
    /// property. Values that do not convert are not written, so the target keeps its old content.
    /// Only STRING reaches the final switch; the other types write inside their own case and
    /// return.
    /// </summary>
    private void writeTargetAttribute(Drawing drawing, ParserInp.TargetTypes targetTypeData,
            TargetAttributes tAtt, string attributeName, object value)
    {
        string srcText = string.Empty;

        int intValue;
        double doubleValue;

        if (drawing == null)
            return;

        switch (targetTypeData)
        {
            case ParserInp.TargetTypes.STRING:

                srcText = value.ToString();
                break;

            case ParserInp.TargetTypes.INTEGER:
            case ParserInp.TargetTypes.OPTION:

                // Number targets go through int first, so "007" is written as "7", and text such
                // as "7.5" is not written at all.
                if (Int32.TryParse(value.ToString(), out intValue))
                {
                    switch (tAtt)
                    {
                        case TargetAttributes.NAME:
                            drawing.Name = intValue.ToString();
                            break;

                        case TargetAttributes.TITLE1:
                            drawing.Title1 = intValue.ToString();
                            break;

                        case TargetAttributes.TITLE2:
                            drawing.Title2 = intValue.ToString();
                            break;

                        case TargetAttributes.TITLE3:
                            drawing.Title3 = intValue.ToString();
                            break;

                        case TargetAttributes.UDA:
                            drawing.SetUserProperty(attributeName, intValue);
                            break;

                        default:
                            break;
                    }
                }

                return;

            case ParserInp.TargetTypes.FLOAT:

                // Parsing uses the current culture, so whether "7,5" or "7.5" converts depends on
                // the machine settings.
                if (Double.TryParse(value.ToString(), out doubleValue))
                {
                    switch (tAtt)
                    {
                        case TargetAttributes.NAME:
                            drawing.Name = doubleValue.ToString();
                            break;

                        case TargetAttributes.TITLE1:
                            drawing.Title1 = doubleValue.ToString();
                            break;

                        case TargetAttributes.TITLE2:
                            drawing.Title2 = doubleValue.ToString();
                            break;

                        case TargetAttributes.TITLE3:
                            drawing.Title3 = doubleValue.ToString();
                            break;

                        case TargetAttributes.UDA:
                            drawing.SetUserProperty(attributeName, doubleValue);
                            break;

                        default:
                            break;
                    }
                }

                return;

            case ParserInp.TargetTypes.DATE:

                // A date that is already an integer is written like an INTEGER target. Otherwise
                // it becomes seconds since 1970, which always goes to the named user property
                // whatever the target attribute is.
                if (Int32.TryParse(value.ToString(), out intValue))
                {
                    switch (tAtt)
                    {
                        case TargetAttributes.NAME:
                            drawing.Name = intValue.ToString();
                            break;

                        case TargetAttributes.TITLE1:
                            drawing.Title1 = intValue.ToString();
                            break;

                        case TargetAttributes.TITLE2:
                            drawing.Title2 = intValue.ToString();
                            break;

                        case TargetAttributes.TITLE3:
                            drawing.Title3 = intValue.ToString();
                            break;

                        case TargetAttributes.UDA:
                            drawing.SetUserProperty(attributeName, intValue);
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // A date that cannot be parsed throws inside ToUnixSeconds; the exception is
                    // ignored and nothing is written.
                    try
                    {
                        drawing.SetUserProperty(attributeName, ToUnixSeconds(value.ToString()));
                    }
                    catch (System.Exception)
                    {
                    }
                }

                return;

            default:
                return;
        }

        switch (tAtt)
        {
            case TargetAttributes.NAME:
                drawing.Name = srcText;
                break;

            case TargetAttributes.TITLE1:
                drawing.Title1 = srcText;
                break;

            case TargetAttributes.TITLE2:
                drawing.Title2 = srcText;
                break;

            case TargetAttributes.TITLE3:
                drawing.Title3 = srcText;
                break;

            case TargetAttributes.UDA:
                drawing.SetUserProperty(attributeName, srcText);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Gives user text as is, or a counter built from the text as start value. The counter is the
    /// start plus the zero-based position, or the start plus count − 1 for the last-number source.
    /// The result is left-padded to the text's length with a resource padding string.
    /// </summary>
    private object getDrawingAttribute(SourceAttributes sAtt, string text, int maxPos, int pos)
    {
        object returnValue = null;
        string stringToPut = string.Empty;
        int length;
        int sum;

        switch (sAtt)
        {
            case SourceAttributes.USER_INPUT:
                returnValue = text;
                break;

            case SourceAttributes.DRAWING_COUNTER:

                length = text.Length;

                // The text must be an integer, or int.Parse throws. For example, start text "001"
                // at position 4 gives sum 5.
                sum = pos + int.Parse(text);

                // Sum 5 has one digit and the text "001" has three, so two copies of the padding
                // string go before "5" and a string is returned.
                if (sum.ToString().Length < length)
                {
                    var diffLength = length - sum.ToString().Length;
                    for (var k = 0; k < diffLength; ++k)
                    {
                        stringToPut += ResourceStrings.LookupString(14949);
                    }

                    returnValue = stringToPut + sum.ToString();
                }
                else
                {
                    // When no padding is needed the int itself is returned; writeTargetAttribute
                    // converts it to text either way.
                    returnValue = sum;
                }

                break;

            case SourceAttributes.DRAWING_COUNTER_LAST_NUMBER:

                length = text.Length;

                // Every drawing gets the number of the last drawing. For example, 5 drawings and
                // start text "10" give 14.
                sum = maxPos - 1 + int.Parse(text);

                if (sum.ToString().Length < length)
                {
                    var diffLength = length - sum.ToString().Length;

                    for (var k = 0; k < diffLength; ++k)
                    {
                        stringToPut += ResourceStrings.LookupString(14949);
                    }

                    returnValue = stringToPut + sum.ToString();
                }
                else
                {
                    returnValue = sum;
                }
                break;
        }

        return returnValue;
    }
    #endregion

    #region GET_DRAWING_ATTRIBUTE
    /// <summary>
    /// Reads a fixed project field, or for PROJECT_UDA the named user property. It returns null for
    /// unknown sources or a missing property.
    /// </summary>
    private object getProjectAttribute(ProjectInfo projInfo, SourceAttributes sAtt, string userPropText)
    {
        object returnValue = null;

        switch (sAtt)
        {
            case SourceAttributes.PROJECT_NUMBER:
                returnValue = projInfo.ProjectNumber;
                break;

            case SourceAttributes.PROJECT_NAME:
                returnValue = projInfo.Name;
                break;

            case SourceAttributes.PROJECT_BUILDER:
                returnValue = projInfo.Builder;
                break;

            case SourceAttributes.PROJECT_OBJECT:
                returnValue = projInfo.Object;
                break;

            case SourceAttributes.PROJECT_ADDRESS:
                returnValue = projInfo.Address;
                break;

            case SourceAttributes.PROJECT_DESIGNER:
                returnValue = projInfo.Designer;
                break;

            case SourceAttributes.PROJECT_START_DATE:
                returnValue = projInfo.StartDate;
                break;

            case SourceAttributes.PROJECT_END_DATE:
                returnValue = projInfo.EndDate;
                break;

            case SourceAttributes.PROJECT_INFO1:
                returnValue = projInfo.Info1;
                break;

            case SourceAttributes.PROJECT_INFO2:
                returnValue = projInfo.Info2;
                break;

            case SourceAttributes.PROJECT_UDA:
                Hashtable values = new Hashtable();

                // The double, integer and string tables are searched in that order, so a name
                // found in an earlier table wins.
                if (projInfo.GetDoubleUserProperties(ref values))
                {
                    if (values.Count > 0 && values.ContainsKey(userPropText))
                    {
                        returnValue = values[userPropText];
                        break;
                    }
                }
                values = new Hashtable();
                if (projInfo.GetIntegerUserProperties(ref values))
                {
                    if (values.Count > 0 && values.ContainsKey(userPropText))
                    {
                        returnValue = values[userPropText];
                        break;
                    }
                }
                values = new Hashtable();
                if (projInfo.GetStringUserProperties(ref values))
                {
                    if (values.Count > 0)
                    {
                        if (values.ContainsKey(userPropText))
                        {
                            returnValue = values[userPropText];
                            break;
                        }
                    }
                }
                break;
        }

        return returnValue;
    }
    /// <summary>
    /// Reads an assembly field, a report property or a user property. It returns null when a report
    /// property fails or the source does not apply to assemblies.
    /// </summary>
    private object getAssemblyAttribute(Assembly assem, SourceAttributes sAtt, string userPropText)
    {
        object returnValue = null;

        switch (sAtt)
        {
            case SourceAttributes.ASSEMBLY_NAME:

                returnValue = assem.Name;
                break;

            case SourceAttributes.ASSEMBLY_TYPE:

                returnValue = assem.GetAssemblyType().ToString();
                break;

            case SourceAttributes.ASSEMBLY_PREFIX:

                returnValue = assem.AssemblyNumber.Prefix;
                break;

            case SourceAttributes.ASSEMBLY_START_NUMBER:

                returnValue = assem.AssemblyNumber.StartNumber;
                break;

            case SourceAttributes.ASSEMBLY_POSITON_NUMBER:

                string temp = string.Empty;

                if (assem.GetReportProperty(ResourceStrings.LookupString(7544), ref temp))
                {
                    returnValue = temp;
                }
                break;

            case SourceAttributes.ASSEMBLY_TEMPLATE:

                returnValue = getTemplateAttribute(assem, userPropText);
                break;

            case SourceAttributes.ASSEMBLY_UDA:

                returnValue = getUserAttribute(assem, userPropText);
                break;

            default:
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Reads a part field, a report property or a user property. With the original-part option it
    /// switches to the main part first, and keeps the drawing's own part when no main part is
    /// found.
    /// </summary>
    private object getPartAttribute(Part part, SourceAttributes sAtt, string userPropText)
    {
        object returnValue = null;

        if (from_orig_part)
        {
            Part tempMainPart = locateAssemblyMainPartOrMainPart(part);

            if (tempMainPart != null)
            {
                part = tempMainPart;
            }
        }

        // Select loads the part's properties before they are read, including after the switch to
        // the main part.
        part.Select();

        string tempReportString = string.Empty;

        switch (sAtt)
        {
            case SourceAttributes.PART_PROFILE:

                if (part.GetReportProperty(ResourceStrings.LookupString(7493), ref tempReportString))
                    returnValue = tempReportString;

                break;

            case SourceAttributes.PART_MATERIAL:

                returnValue = part.Material.MaterialString;

                break;

            case SourceAttributes.PART_NAME:
                returnValue = part.Name;

                break;

            case SourceAttributes.PART_CLASS:
                returnValue = part.Class;

                break;

            case SourceAttributes.PART_FINISH:
                returnValue = part.Finish;

                break;

            case SourceAttributes.PART_PREFIX:
                returnValue = part.PartNumber.Prefix;

                break;

            case SourceAttributes.PART_START_NUMBER:
                returnValue = part.PartNumber.StartNumber;

                break;

            case SourceAttributes.PART_POSITION_NUMBER:

                if (part.GetReportProperty(ResourceStrings.LookupString(7501), ref tempReportString))
                    returnValue = tempReportString;

                break;

            case SourceAttributes.PART_TEMPLATE:

                returnValue = getTemplateAttribute(part, userPropText);

                break;

            case SourceAttributes.PART_UDA:

                returnValue = getUserAttribute(part, userPropText);

                break;

            default:
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the named user property of any type, or null when the object has none by that name.
    /// </summary>
    private static object getUserAttribute(ModelObject modelObject, string userPropText)
    {
        Hashtable userProps = new Hashtable();
        object returnValue = null;

        if (modelObject.GetAllUserProperties(ref userProps))
        {
            if (userProps.Count > 0 && userProps.ContainsKey(userPropText))
            {
                returnValue = userProps[userPropText];
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Tries the named report property as a string, then as a double, then as an integer.
    /// </summary>
    private static object getTemplateAttribute(ModelObject modelObject, string userPropText)
    {
        object returnValue = null;
        string tempReportString = string.Empty;

        modelObject.GetReportProperty(userPropText, ref tempReportString);

        // Whitespace-only text counts as missing and moves on to the number lookups.
        if (string.IsNullOrWhiteSpace(tempReportString))
        {
            int tempInt = 0;
            double tempDouble = 0.0;

            modelObject.GetReportProperty(userPropText, ref tempDouble);

            // A double of 0 cannot be told apart from a failed lookup, so zero falls through to
            // the integer lookup.
            if (tempDouble != 0)
            {
                returnValue = tempDouble;
                return returnValue;
            }

            // The integer is returned even when this lookup fails, so a missing template attribute
            // yields 0 and is still written.
            modelObject.GetReportProperty(userPropText, ref tempInt);
            returnValue = tempInt;
        }
        else
        {
            returnValue = tempReportString;
        }
        return returnValue;
    }
    #endregion
    #endregion

    #region writing_error
    /// <summary>
    /// Appends the entry between a resource prefix and suffix, so the entries read as separate
    /// items in the final message.
    /// </summary>
    private void writeErrorLog(string error)
    {
        errorLog = errorLog + ResourceStrings.LookupString(7510) + error + ResourceStrings.LookupString(14672);
    }

    private void writeWriteDrawingError(string error)
    {
        writeDrawingError = writeDrawingError + ResourceStrings.LookupString(7510) + error + ResourceStrings.LookupString(14672);
    }

    /// <summary>
    /// Shows one box with the wrong-type entries under one heading and the main-part entries under
    /// a second heading, leaving out an empty section. Nothing is shown when both logs are empty.
    /// </summary>
    public void ShowMessages()
    {
        string text = string.Empty;

        if (errorLog.Length > 0 || writeDrawingError.Length > 0)
        {
            if (errorLog.Length > 0)
            {
                text += csLocalization.GetText(ResourceStrings.LookupString(7513));
                text = text + ResourceStrings.LookupString(7588) + errorLog;
            }

            if (writeDrawingError.Length > 0)
            {
                text += ResourceStrings.LookupString(7591);
                text += csLocalization.GetText(ResourceStrings.LookupString(7594));
                text = text + ResourceStrings.LookupString(7588) + writeDrawingError;
            }

            MessageBox.Show(text);
        }
    }

    #endregion

    /// <summary>
    /// Converts a date string into whole seconds after 1970-01-01, e.g. a time one day after that
    /// gives 86400.
    /// </summary>
    public static int ToUnixSeconds(string inputDate)
    {
        int cutOffYear = 1970;
        int cutOffMonth = 1;
        int cutOffDay = 1;

        DateTime cutOffDate = new DateTime(cutOffYear, cutOffMonth, cutOffDay);
        // Commas become dots before parsing with the current culture. No time zone conversion
        // happens, because both dates have unspecified kind.
        TimeSpan duration = DateTime.Parse(inputDate.Replace(',', '.')) - cutOffDate;

        // The fractional part of the seconds is dropped by the int cast.
        return (int)duration.TotalSeconds;
    }
}
