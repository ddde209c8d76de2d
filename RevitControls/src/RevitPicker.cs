using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace RevitControls;

/// <summary>What a picker lists.</summary>
public enum PickerKind { Document, View, Sheet, Schedule, Level, Phase, Material, Discipline, Category, Family, FamilyType }

/// <summary>
/// A ribbon combo box that Bridge fills from Revit with the items of its Kind, narrowed by the
/// choices of the pickers it depends on.
/// </summary>
public class RevitPicker : RibbonComboBox
{
    public static readonly DependencyProperty DependsOnProperty = DependencyProperty.Register(
        nameof(DependsOn), typeof(string), typeof(RevitPicker), new PropertyMetadata());
    public static readonly DependencyProperty AlsoDependsOnProperty = DependencyProperty.Register(
        nameof(AlsoDependsOn), typeof(string), typeof(RevitPicker), new PropertyMetadata());
    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
        nameof(Kind), typeof(PickerKind), typeof(RevitPicker), new PropertyMetadata());

    [TypeConverter(typeof(PickerNameConverter))] public string DependsOn
    {
        get => (string)GetValue(DependsOnProperty);
        set => SetValue(DependsOnProperty, value);
    }
    [TypeConverter(typeof(PickerNameConverter))] public string AlsoDependsOn
    {
        get => (string)GetValue(AlsoDependsOnProperty);
        set => SetValue(AlsoDependsOnProperty, value);
    }
    public PickerKind Kind { get => (PickerKind)GetValue(KindProperty); set => SetValue(KindProperty, value); }

    public RevitPicker()
    {
        // As in RevitGrid: the designer never reaches Bridge.
        if (DesignerProperties.GetIsInDesignMode(this)) return;
        Loaded += (_, _) => Bridge.Announce(this);
    }
}

public class DocPicker : RevitPicker { public DocPicker() { Kind = PickerKind.Document; } }
public class ViewPicker : RevitPicker { public ViewPicker() { Kind = PickerKind.View; } }
public class SheetPicker : RevitPicker { public SheetPicker() { Kind = PickerKind.Sheet; } }
public class SchedulePicker : RevitPicker { public SchedulePicker() { Kind = PickerKind.Schedule; } }
public class LevelPicker : RevitPicker { public LevelPicker() { Kind = PickerKind.Level; } }
public class PhasePicker : RevitPicker { public PhasePicker() { Kind = PickerKind.Phase; } }
public class MaterialPicker : RevitPicker { public MaterialPicker() { Kind = PickerKind.Material; } }
public class DisciplinePicker : RevitPicker { public DisciplinePicker() { Kind = PickerKind.Discipline; } }
public class CategoryPicker : RevitPicker { public CategoryPicker() { Kind = PickerKind.Category; } }
public class FamilyPicker : RevitPicker { public FamilyPicker() { Kind = PickerKind.Family; } }
public class FamilyTypePicker : RevitPicker { public FamilyTypePicker() { Kind = PickerKind.FamilyType; } }

/// <summary>A document picker drawn as the pane's heading: larger bold text across the full width.</summary>
public class DocHeader : DocPicker
{
    public DocHeader()
    {
        // NaN undoes the ribbon width, so the alignment can stretch it.
        Width = double.NaN;
        HorizontalAlignment = HorizontalAlignment.Stretch;
        FontSize = 16;
        FontWeight = FontWeights.Bold;
    }
}

/// <summary>
/// Offers, in the designer, the x:Names of the T elements in the edited control's tree, the edited
/// control itself left out.
/// </summary>
public class ElementNameConverter<T> : StringConverter where T : FrameworkElement
{
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        var self = context?.Instance as DependencyObject;
        var root = self;
        while (root != null && LogicalTreeHelper.GetParent(root) is { } parent) root = parent;
        return new StandardValuesCollection(Below(root).OfType<T>()
            .Where(e => e != self && !string.IsNullOrEmpty(e.Name)).Select(e => e.Name).ToList());
    }

    static IEnumerable<object> Below(object node) => node is DependencyObject d
        ? LogicalTreeHelper.GetChildren(d).Cast<object>().SelectMany(Below).Prepend(node)
        : [];
}

/// <summary>Names of the pickers a control can depend on.</summary>
public class PickerNameConverter : ElementNameConverter<RevitPicker> { }

/// <summary>Names of the grids a viewer can highlight.</summary>
public class GridNameConverter : ElementNameConverter<RevitGrid> { }
