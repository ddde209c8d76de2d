using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace RevitControls;

/// <summary>Ribbon row size.</summary>
public enum RibbonSize { Small, Large }

/// <summary>Hairline strip between grouped ribbon controls, drawn in the theme's border brush.</summary>
public class RibbonSeparator : Control
{
    public RibbonSeparator()
    {
        Width = 1;
        Margin = new Thickness(4);
        Focusable = false;
        RibbonLook.Brush(this, BackgroundProperty, "RevitBorderBrush");
        // Control has no template of its own; draw just the background.
        Template = RibbonLook.Template(@"
<ControlTemplate NS TargetType=""Control"">
  <Border Background=""{TemplateBinding Background}""/>
</ControlTemplate>");
    }
}

/// <summary>A vertical column of controls.</summary>
public class RibbonStack : ItemsControl
{
    public RibbonStack()
    {
        ItemsPanel = RibbonLook.Row(Orientation.Vertical);
        VerticalAlignment = VerticalAlignment.Center;
        // Container panel, not a control: don't tab-stop into it.
        Focusable = false;
    }
}

/// <summary>A horizontal row of controls.</summary>
public class RibbonSlideOut : ItemsControl
{
    public RibbonSlideOut()
    {
        ItemsPanel = RibbonLook.Row(Orientation.Horizontal);
        // Container panel, same as RibbonStack.
        Focusable = false;
    }
}

/// <summary>A horizontal row of grouped choices that stretches to the full row height.</summary>
public class RibbonRadioGroup : ItemsControl
{
    public RibbonRadioGroup()
    {
        ItemsPanel = RibbonLook.Row(Orientation.Horizontal);
        VerticalAlignment = VerticalAlignment.Stretch;
        // Same reasoning as RibbonStack: a transparent panel isn't a control.
        Focusable = false;
    }
}

/// <summary>ComboBox sized for the ribbon, using the default ComboBox style.</summary>
public class RibbonComboBox : ComboBox
{
    public RibbonComboBox()
    {
        // Implicit styles are keyed by exact type, so a derived ComboBox would not pick up the
        // ComboBox style on its own. A resource reference also follows later replacement of that
        // style.
        SetResourceReference(StyleProperty, typeof(ComboBox));
        Width = 150;
        Margin = new Thickness(3, 2, 3, 2);
        VerticalAlignment = VerticalAlignment.Center;
    }
}

/// <summary>
/// TextBox sized for the ribbon that shows a grey italic prompt while empty.
/// </summary>
public class RibbonTextBox : TextBox
{
    public static readonly DependencyProperty PromptTextProperty = DependencyProperty.Register(
        nameof(PromptText), typeof(string), typeof(RibbonTextBox),
        new PropertyMetadata(null, (d, _) => ((RibbonTextBox)d).ShowPrompt()));

    public string PromptText { get => (string)GetValue(PromptTextProperty); set => SetValue(PromptTextProperty, value); }

    public RibbonTextBox()
    {
        SetResourceReference(StyleProperty, typeof(TextBox));
        Width = 150;
        Margin = new Thickness(3, 2, 3, 2);
        VerticalAlignment = VerticalAlignment.Center;
        // The cue depends on text, focus and PromptText, so each change re-runs the check.
        TextChanged += (_, _) => ShowPrompt();
        GotKeyboardFocus += (_, _) => ShowPrompt();
        LostKeyboardFocus += (_, _) => ShowPrompt();
    }

    /// <summary>
    /// Shows PromptText as a background cue while the box is empty and has no keyboard focus.
    /// </summary>
    void ShowPrompt()
    {
        if (string.IsNullOrEmpty(PromptText) || !string.IsNullOrEmpty(Text) || IsKeyboardFocused)
        {
            // ClearValue rather than a fixed brush returns Background to its style value. Any
            // Background set directly on the box is overwritten by the cue and then cleared here.
            ClearValue(BackgroundProperty);
            return;
        }
        // A new visual is built on each call. The host border paints the panel colour behind the
        // prompt, and Stretch None keeps the text at its natural size, left-aligned and vertically
        // centred.
        var face = new TextBlock { Text = PromptText, FontStyle = FontStyles.Italic, Margin = new Thickness(4, 0, 0, 0) };
        RibbonLook.Brush(face, TextBlock.ForegroundProperty, "RevitSecondaryTextBrush");
        var host = new Border { Padding = new Thickness(2, 0, 0, 0), Child = face };
        RibbonLook.Brush(host, Border.BackgroundProperty, "RevitPanelBrush");
        Background = new System.Windows.Media.VisualBrush(host)
        {
            AlignmentX = System.Windows.Media.AlignmentX.Left,
            AlignmentY = System.Windows.Media.AlignmentY.Center,
            Stretch = System.Windows.Media.Stretch.None,
        };
    }
}

/// <summary>FilterDataGrid that announces itself once loaded and drops its selection on Escape or a click on empty space.</summary>
public class RevitGrid : FilterDataGrid.FilterDataGrid
{
    public static readonly DependencyProperty DependsOnProperty = DependencyProperty.Register(
        nameof(DependsOn), typeof(string), typeof(RevitGrid), new PropertyMetadata());
    public static readonly DependencyProperty FieldsProperty = DependencyProperty.Register(
        nameof(Fields), typeof(string), typeof(RevitGrid), new PropertyMetadata());

    [TypeConverter(typeof(PickerNameConverter))] public string DependsOn
    {
        get => (string)GetValue(DependsOnProperty);
        set => SetValue(DependsOnProperty, value);
    }
    public string Fields { get => (string)GetValue(FieldsProperty); set => SetValue(FieldsProperty, value); }

    public RevitGrid()
    {
        AutoGenerateColumns = false;
        // AutoGenerateColumns is set first so it also applies in the designer. Returning before
        // Loaded is hooked keeps the designer from calling Bridge.
        if (DesignerProperties.GetIsInDesignMode(this)) return;
        Loaded += (_, _) => Bridge.Announce(this);
    }

    protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        base.OnKeyDown(e);
        // The base runs first. An Escape it already handled, or one pressed with nothing selected,
        // is left unhandled so it can bubble further.
        if (e.Handled || e.Key != System.Windows.Input.Key.Escape || SelectedItems.Count == 0) return;
        UnselectAll();
        e.Handled = true;
    }

    protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);
        // The preview pass runs before the grid's own click handling and does not mark the event
        // handled, so the click still reaches its target.
        if (SelectedItems.Count > 0 && IsEmptySpace(e.OriginalSource as DependencyObject)) UnselectAll();
    }

    // Walks up from the pressed element (visual tree, logical tree for non-visuals). Rows,
    // headers, scrollbars, buttons and thumbs are grid content; reaching the grid itself
    // means the press landed on empty space.
    bool IsEmptySpace(DependencyObject hit)
    {
        for (var d = hit; d != null; d = ParentOf(d))
        {
            if (d == this) return true;
            if (d is DataGridRow or System.Windows.Controls.Primitives.DataGridColumnHeader
                or System.Windows.Controls.Primitives.DataGridRowHeader or System.Windows.Controls.Primitives.ScrollBar
                or System.Windows.Controls.Primitives.ButtonBase or System.Windows.Controls.Primitives.Thumb) return false;
        }
        // The walk left the tree without reaching this grid, so the press is not counted as empty
        // space.
        return false;
    }

    /// <summary>
    /// VisualTreeHelper.GetParent throws for anything that is not a Visual or Visual3D, such as
    /// content elements, so those step up the logical tree instead.
    /// </summary>
    static DependencyObject ParentOf(DependencyObject node) =>
        node is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
            ? System.Windows.Media.VisualTreeHelper.GetParent(node)
            : LogicalTreeHelper.GetParent(node);
}

/// <summary>WebView2-based 3D viewer.</summary>
public class Viewer3D : Microsoft.Web.WebView2.Wpf.WebView2
{
    public static readonly DependencyProperty DependsOnProperty = DependencyProperty.Register(
        nameof(DependsOn), typeof(string), typeof(Viewer3D), new PropertyMetadata());
    public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
        nameof(View), typeof(string), typeof(Viewer3D), new PropertyMetadata());
    public static readonly DependencyProperty ToolbarProperty = DependencyProperty.Register(
        nameof(Toolbar), typeof(bool), typeof(Viewer3D), new PropertyMetadata(true));
    public static readonly DependencyProperty HighlightProperty = DependencyProperty.Register(
        nameof(Highlight), typeof(string), typeof(Viewer3D), new PropertyMetadata());
    public static readonly DependencyProperty FlyToHighlightProperty = DependencyProperty.Register(
        nameof(FlyToHighlight), typeof(bool), typeof(Viewer3D), new PropertyMetadata(true));

    [TypeConverter(typeof(PickerNameConverter))] public string DependsOn
    {
        get => (string)GetValue(DependsOnProperty);
        set => SetValue(DependsOnProperty, value);
    }
    public string View { get => (string)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
    public bool Toolbar { get => (bool)GetValue(ToolbarProperty); set => SetValue(ToolbarProperty, value); }
    [TypeConverter(typeof(GridNameConverter))] public string Highlight
    {
        get => (string)GetValue(HighlightProperty);
        set => SetValue(HighlightProperty, value);
    }
    public bool FlyToHighlight { get => (bool)GetValue(FlyToHighlightProperty); set => SetValue(FlyToHighlightProperty, value); }

    public Viewer3D()
    {
        // Nothing to wire up in the designer.
        if (DesignerProperties.GetIsInDesignMode(this)) return;
        Loaded += (_, _) => Bridge.Announce(this);
    }
}

/// <summary>
/// HwndHost that reparents an existing native window under the pane and restyles it as a
/// child: WS_CHILD in, WS_POPUP/WS_CAPTION/WS_THICKFRAME out.
/// </summary>
public class WindowHost : HwndHost
{
    const int GWL_STYLE = -16;
    const int WS_CHILD = 0x40000000;
    // WS_POPUP (0x80000000) is negative as an int32; widened to long, the inverted mask
    // also clears the upper 32 bits of the style.
    const int WS_POPUP = unchecked((int)0x80000000), WS_CAPTION = 0xC00000, WS_THICKFRAME = 0x40000;

    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
    static extern IntPtr SetParent(IntPtr child, IntPtr parent);
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
    static extern IntPtr GetWindowLongPtr(IntPtr hwnd, int index);
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    static extern IntPtr SetWindowLongPtr(IntPtr hwnd, int index, IntPtr value);

    readonly IntPtr _child;
    readonly Action _afterEmbed;

    public WindowHost(IntPtr child, Action afterEmbed) { _child = child; _afterEmbed = afterEmbed; }

    protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef parent)
    {
        // Working in a 64-bit value keeps the mask arithmetic identical in 32- and 64-bit
        // processes.
        var style = GetWindowLongPtr(_child, GWL_STYLE).ToInt64();
        style = (style | WS_CHILD) & ~(long)(WS_POPUP | WS_CAPTION | WS_THICKFRAME);
        SetWindowLongPtr(_child, GWL_STYLE, new IntPtr(style));
        // The style is rewritten before SetParent, so the window arrives under the pane already as
        // a child.
        SetParent(_child, parent.Handle);
        // Runs only after reparenting, so the callback sees the window in place. A null callback
        // is skipped.
        _afterEmbed?.Invoke();
        return new System.Runtime.InteropServices.HandleRef(this, _child);
    }
    /// <summary>
    /// The native window is detached to the desktop rather than destroyed, so it outlives the host.
    /// It keeps the child style it was given.
    /// </summary>
    protected override void DestroyWindowCore(System.Runtime.InteropServices.HandleRef hwnd) => SetParent(hwnd.Handle, IntPtr.Zero);
}
