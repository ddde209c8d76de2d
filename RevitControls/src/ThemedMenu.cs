using System.Windows;
using System.Windows.Controls;

namespace RevitControls;

/// <summary>
/// Gives a ContextMenu the panel look: the pane's theme brushes, a plain bordered panel,
/// and templated items and separators in place of WPF's default menu chrome.
/// </summary>
public static class ThemedMenu
{
    static ControlTemplate _menuLook, _lineLook, _separatorLook;

    /// <summary>
    /// All five must resolve from the source, or the menu is left with its stock template.
    /// </summary>
    static readonly string[] Brushes =
        { "RevitPanelBrush", "RevitTextBrush", "RevitBorderBrush", "RevitButtonHoverBrush", "RevitDisabledTextBrush" };

    /// <summary>False when the enclosing control carries no Revit theme, so it stays stock.</summary>
    public static bool Dress(FrameworkElement source, ContextMenu menu)
    {
        foreach (var b in Brushes)
        {
            // Copying each brush into the menu's own resources lets the DynamicResource references
            // in the shared templates resolve from within the menu.
            var brush = source.TryFindResource(b);
            // Brushes copied before the missing one stay in the menu's resources, but its template
            // and items are left untouched.
            if (brush == null) return false;
            menu.Resources[b] = brush;
        }

        // The templates are built once and shared by every menu.
        _menuLook ??= RibbonLook.Template(@"
<ControlTemplate NS TargetType=""ContextMenu"">
  <Border Background=""{DynamicResource RevitPanelBrush}"" BorderBrush=""{DynamicResource RevitBorderBrush}""
          BorderThickness=""1"" Padding=""0,3"" SnapsToDevicePixels=""True"">
    <ItemsPresenter KeyboardNavigation.DirectionalNavigation=""Cycle""/>
  </Border>
</ControlTemplate>");

        // Each row has an icon column and the header, and uses the ribbon's hover colour
        // when highlighted.
        _lineLook ??= RibbonLook.Template(@"
<ControlTemplate NS TargetType=""MenuItem"">
  <Border x:Name=""Line"" Background=""Transparent"" Padding=""6,4,14,4"" SnapsToDevicePixels=""True"">
    <Grid>
      <Grid.ColumnDefinitions>
        <ColumnDefinition Width=""24""/>
        <ColumnDefinition Width=""*""/>
      </Grid.ColumnDefinitions>
      <ContentPresenter ContentSource=""Icon"" VerticalAlignment=""Center"" HorizontalAlignment=""Left""/>
      <ContentPresenter Grid.Column=""1"" ContentSource=""Header"" RecognizesAccessKey=""True"" VerticalAlignment=""Center""/>
    </Grid>
  </Border>
  <ControlTemplate.Triggers>
    <Trigger Property=""IsHighlighted"" Value=""True"">
      <Setter TargetName=""Line"" Property=""Background"" Value=""{DynamicResource RevitButtonHoverBrush}""/>
    </Trigger>
    <Trigger Property=""IsEnabled"" Value=""False"">
      <Setter Property=""Foreground"" Value=""{DynamicResource RevitDisabledTextBrush}""/>
    </Trigger>
  </ControlTemplate.Triggers>
</ControlTemplate>");
        _separatorLook ??= RibbonLook.Template(@"
<ControlTemplate NS TargetType=""Separator"">
  <Border Height=""1"" Margin=""6,3"" Background=""{DynamicResource RevitBorderBrush}""/>
</ControlTemplate>");
        menu.Template = _menuLook;
        RibbonLook.Brush(menu, Control.ForegroundProperty, "RevitTextBrush");

        // Only items already in the menu are templated here. Items added later keep the default
        // look.
        foreach (var item in menu.Items)
        {
            if (item is Separator sep)
            {
                sep.Template = _separatorLook;
            }
            else if (item is MenuItem row)
            {
                row.Template = _lineLook;
                RibbonLook.Brush(row, Control.ForegroundProperty, "RevitTextBrush");
            }
        }
        return true;
    }
}
