using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace RevitControls;

/// <summary>
/// The look every ribbon control shares: item rows, theme brushes, and templates parsed from XAML text.
/// </summary>
public static class RibbonLook
{
    /// <summary>Stands for the namespace declarations in the XAML texts, which would otherwise repeat them.</summary>
    const string NS = @" xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
    xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" ";

    internal static object Parse(string xaml) => XamlReader.Parse(xaml.Replace(" NS ", NS));

    static ItemsPanelTemplate _across, _down;

    /// <summary>
    /// Items panel laying the items in one StackPanel of the given orientation, parsed once and
    /// shared by every control, as ThemedMenu shares its templates.
    /// </summary>
    public static ItemsPanelTemplate Row(Orientation orientation) =>
        orientation == Orientation.Horizontal ? _across ??= Stack(orientation) : _down ??= Stack(orientation);

    static ItemsPanelTemplate Stack(Orientation orientation) => (ItemsPanelTemplate)Parse(
        $@"<ItemsPanelTemplate NS ><StackPanel Orientation=""{orientation}""/></ItemsPanelTemplate>");

    /// <summary>
    /// A resource reference rather than a lookup: it works before the element is in any tree, and
    /// follows the theme when it changes.
    /// </summary>
    public static void Brush(FrameworkElement element, DependencyProperty property, string key) =>
        element.SetResourceReference(property, key);

    /// <summary>The ControlTemplate in the text, where NS stands for the namespace declarations.</summary>
    public static ControlTemplate Template(string xaml) => (ControlTemplate)Parse(xaml);

    /// <summary>The Revit theme: every brush key the controls name, in plain light colours.</summary>
    public static ResourceDictionary Theme() => (ResourceDictionary)Parse(@"
<ResourceDictionary NS >
  <SolidColorBrush x:Key=""RevitPanelBrush"" Color=""#F5F5F5""/>
  <SolidColorBrush x:Key=""RevitBorderBrush"" Color=""#C8C8C8""/>
  <SolidColorBrush x:Key=""RevitTextBrush"" Color=""#1E1E1E""/>
  <SolidColorBrush x:Key=""RevitSecondaryTextBrush"" Color=""#5F5F5F""/>
  <SolidColorBrush x:Key=""RevitDisabledTextBrush"" Color=""#A0A0A0""/>
  <SolidColorBrush x:Key=""RevitButtonHoverBrush"" Color=""#DCEAF7""/>
  <SolidColorBrush x:Key=""RevitWindowBrush"" Color=""#EBEBEB""/>
</ResourceDictionary>");
}
