/*
 * Builds the design-time attribute table that Visual Studio and Blend read for the RevitControls
 * controls. Each time the table is asked for, it puts every listed control under the Revit toolbox
 * tab and hides the shared base picker from the toolbox. It then gives the picker properties, the
 * grid properties and the viewer properties a category and a description. Controls are named by
 * full type-name strings in two lists, so renaming or adding a control means editing those lists
 * here too.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualStudio.DesignTools.Extensibility;
using Microsoft.VisualStudio.DesignTools.Extensibility.Metadata;

namespace RevitControls.DesignTools
{
    /// <summary>
    /// Tells the designer (Visual Studio and Blend) what a RevitControls
    /// control is worth : its toolbox tab, and the picker whose choice it depends on.
    /// </summary>
    public sealed class Metadata : IProvideAttributeTable
    {
        /// <summary>
        /// One word serves as both the toolbox tab and the property-grid category, so a control and
        /// its Revit properties show under the same heading.
        /// </summary>
        public const string Tab = "Revit";

        /// <summary>
        /// Each read starts a new builder and returns a new table, so nothing is cached between
        /// reads.
        /// </summary>
        public AttributeTable AttributeTable
        {
            get
            {
                var builder = new AttributeTableBuilder();

                // Only the names in Controls get the tab. RevitPicker is not in that list, so it
                // gets no toolbox category here.
                foreach (var control in Controls)
                    builder.AddCustomAttributes(control,
                        new ToolboxCategoryAttribute(Tab, true));

                // The shared base picker stays out of the toolbox.
                builder.AddCustomAttributes("RevitControls.RevitPicker",
                    new ToolboxBrowsableAttribute(false));

                // Pickers includes RevitPicker itself as well as each typed picker, so these three
                // properties are described on the base type and again on each derived type by
                // name.
                foreach (var picker in Pickers)
                {
                    builder.AddCustomAttributes(picker, "DependsOn",
                        new CategoryAttribute(Tab),
                        new DescriptionAttribute(
                            "The x:Name of the picker that narrows this one : a family picker "
                            + "depends on its category picker."));

                    builder.AddCustomAttributes(picker, "AlsoDependsOn",
                        new CategoryAttribute(Tab),
                        new DescriptionAttribute("The x:Name of a second picker that narrows this one."));

                    // The description tells designers to leave Kind alone, because the typed
                    // picker sets it.
                    builder.AddCustomAttributes(picker, "Kind",
                        new CategoryAttribute(Tab),
                        new DescriptionAttribute(
                            "What this picker lists. Set by each typed picker ; leave it."));
                }

                // A grid's rows depend on the picker up there.
                builder.AddCustomAttributes("RevitControls.RevitGrid", "DependsOn",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute(
                        "The x:Name of the picker whose choice fills this grid : "
                        + "a schedule picker shows the schedule's rows."));

                // Id is named in the description as always first, so a value such as "Name, Level"
                // describes columns Id, Name and Level.
                builder.AddCustomAttributes("RevitControls.RevitGrid", "Fields",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute(
                        "Instances only : the fields, names separated by commas — "
                        + "Name, Category, Family, Type, Level, or any parameter. Id always comes first."));

                // A viewer is told where to look.
                builder.AddCustomAttributes("RevitControls.Viewer3D", "DependsOn",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute("The x:Name of a view picker this viewer follows."));

                // An empty value falls back to the active 3D view, as the description says.
                builder.AddCustomAttributes("RevitControls.Viewer3D", "View",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute(
                        "A 3D view pinned by name. Empty : Revit's active 3D view."));

                builder.AddCustomAttributes("RevitControls.Viewer3D", "Toolbar",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute("Show the contextual Revit toolbar in the viewer."));

                builder.AddCustomAttributes("RevitControls.Viewer3D", "Highlight",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute(
                        "The x:Name of a grid : the rows selected there are highlighted in the model, "
                        + "the rest ghosted."));

                builder.AddCustomAttributes("RevitControls.Viewer3D", "FlyToHighlight",
                    new CategoryAttribute(Tab),
                    new DescriptionAttribute(
                        "Move the camera to the highlighted elements every time the selection changes."));

                // Every attribute added above goes into the returned table.
                return builder.CreateTable();
            }
        }

        /// <summary>
        /// Fifteen names: the typed pickers plus DocHeader, RevitGrid, Viewer3D and RevitBar.
        /// RevitBar gets only the toolbox tab and no property descriptions.
        /// </summary>
        internal static readonly string[] Controls =
        {
            "RevitControls.DocHeader",
            "RevitControls.DocPicker",
            "RevitControls.ViewPicker",
            "RevitControls.SheetPicker",
            "RevitControls.SchedulePicker",
            "RevitControls.LevelPicker",
            "RevitControls.PhasePicker",
            "RevitControls.MaterialPicker",
            "RevitControls.DisciplinePicker",
            "RevitControls.CategoryPicker",
            "RevitControls.FamilyPicker",
            "RevitControls.FamilyTypePicker",
            "RevitControls.RevitGrid",
            "RevitControls.Viewer3D",
            "RevitControls.RevitBar",
        };

        /// <summary>
        /// Thirteen names: the base picker and every type that takes DependsOn, AlsoDependsOn and
        /// Kind as a picker. RevitGrid and Viewer3D are left out and get their own DependsOn
        /// wording above.
        /// </summary>
        internal static readonly string[] Pickers =
        {
            "RevitControls.RevitPicker",
            "RevitControls.DocHeader",
            "RevitControls.DocPicker",
            "RevitControls.ViewPicker",
            "RevitControls.SheetPicker",
            "RevitControls.SchedulePicker",
            "RevitControls.LevelPicker",
            "RevitControls.PhasePicker",
            "RevitControls.MaterialPicker",
            "RevitControls.DisciplinePicker",
            "RevitControls.CategoryPicker",
            "RevitControls.FamilyPicker",
            "RevitControls.FamilyTypePicker",
        };
    }
}
