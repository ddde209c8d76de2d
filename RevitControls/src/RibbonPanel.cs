using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace RevitControls
{
    /// <summary>
    /// Revit Ribbon panel: a bordered cell holding item controls, with a title
    /// strip at the bottom and an optional slide-out arrow.
    /// </summary>
    public class RibbonPanel : ItemsControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(RibbonPanel));

        public static readonly DependencyProperty SlideOutProperty = DependencyProperty.Register(
            nameof(SlideOut), typeof(RibbonSlideOut), typeof(RibbonPanel), new PropertyMetadata(null,
            (d, _) => ((RibbonPanel)d).ShowArrow()));

        /// <summary>Panel name shown on the title strip.</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>Slide-out panel; when set, the title strip gets the drag-down arrow.</summary>
        public RibbonSlideOut SlideOut
        {
            get { return (RibbonSlideOut)GetValue(SlideOutProperty); }
            set { SetValue(SlideOutProperty, value); }
        }

        private readonly DispatcherTimer _watch;
        private Popup _popup;
        private DateTime _lastInside;

        public RibbonPanel()
        {
            Template = Frame;
            ItemsPanel = RibbonLook.Row(Orientation.Horizontal);
            MinHeight = 94;
            Focusable = false;
            _watch = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            _watch.Tick += (_, __) => Watch();
        }

        /// <summary>
        /// Runs on each 200 ms tick while the slide-out is open. It unchecks the arrow, which
        /// closes the bound popup, once the mouse has been outside the panel and the slide-out for
        /// at least one second. With the tick, that means 1.0 to 1.2 s after leaving.
        /// </summary>
        private void Watch()
        {
            ToggleButton arrow = GetTemplateChild("PART_Arrow") as ToggleButton;
            // A missing arrow, or an IsChecked of false or null, means nothing is open to watch,
            // so the timer stops itself.
            if (arrow == null || arrow.IsChecked != true)
            {
                _watch.Stop();
                return;
            }
            if (Under(this) || Under(_popup?.Child as FrameworkElement) || Busy())
                _lastInside = DateTime.Now;
            else if ((DateTime.Now - _lastInside).TotalSeconds >= 1.0)
                arrow.IsChecked = false;
        }

        private static bool Under(FrameworkElement element)
        {
            // A null or hidden element never counts as under the mouse. This covers the popup
            // child while the popup is closed.
            if (element == null || !element.IsVisible) return false;
            Point p = Mouse.GetPosition(element);
            // Position is relative to the element, so the test is a half-open box: 0 <= x <
            // ActualWidth, and likewise for y.
            return p.X >= 0 && p.Y >= 0 && p.X < element.ActualWidth && p.Y < element.ActualHeight;
        }

        // An open ComboBox drops its list outside the tree — stay open while browsing it
        private bool Busy()
        {
            return SlideOut != null && AnyOpenCombo(SlideOut);
        }

        private static bool AnyOpenCombo(DependencyObject node)
        {
            if (node is ComboBox combo && combo.IsDropDownOpen) return true;
            // Only Visual nodes are walked; any other node counts as having no children.
            int n = node is Visual ? VisualTreeHelper.GetChildrenCount(node) : 0;
            for (int i = 0; i < n; i++)
                if (AnyOpenCombo(VisualTreeHelper.GetChild(node, i))) return true;
            return false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The SlideOut change callback can run before the template exists, when
            // GetTemplateChild returns null, so the arrow visibility is applied again here.
            ShowArrow();
            _popup = GetTemplateChild("PART_Popup") as Popup;
            if (_popup != null)
            {
                // Resetting the time on open starts the one-second grace from opening. Without it,
                // the initial DateTime.MinValue would close the popup on the first tick if the
                // mouse were outside.
                _popup.Opened += (_, __) => { _lastInside = DateTime.Now; _watch.Start(); };
                _popup.Closed += (_, __) => _watch.Stop();
            }
        }

        private void ShowArrow()
        {
            if (GetTemplateChild("PART_Arrow") is UIElement arrow)
                arrow.Visibility = SlideOut == null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Code looks up the PART_ names. The popup's IsOpen follows the arrow's IsChecked, and the
        /// arrow starts collapsed until ShowArrow reveals it.
        /// </summary>
        private static readonly ControlTemplate Frame = RibbonLook.Template(@"
<ControlTemplate NS TargetType=""ItemsControl"">
  <Border x:Name=""PART_Frame"" Background=""{DynamicResource RevitPanelBrush}""
          BorderBrush=""{DynamicResource RevitBorderBrush}"" BorderThickness=""0,0,1,0"">
    <DockPanel>
      <Border DockPanel.Dock=""Bottom"" Height=""20"" BorderThickness=""0,1,0,0""
              BorderBrush=""{DynamicResource RevitBorderBrush}"">
        <Grid>
          <TextBlock Text=""{Binding Title, RelativeSource={RelativeSource TemplatedParent}}""
                     HorizontalAlignment=""Center"" VerticalAlignment=""Center"" Margin=""8,0,18,0""
                     Foreground=""{DynamicResource RevitSecondaryTextBrush}"" FontSize=""11""/>
          <ToggleButton x:Name=""PART_Arrow"" HorizontalAlignment=""Right"" Width=""16""
                        Visibility=""Collapsed"" Focusable=""False"" Content=""&#x25BE;""
                        Background=""Transparent"" BorderThickness=""0""
                        Foreground=""{DynamicResource RevitSecondaryTextBrush}""/>
          <Popup x:Name=""PART_Popup"" IsOpen=""{Binding IsChecked, ElementName=PART_Arrow}"" StaysOpen=""False""
                 PlacementTarget=""{Binding ElementName=PART_Frame}"" Placement=""Bottom"">
            <Border Background=""{DynamicResource RevitPanelBrush}"" Padding=""4""
                    BorderBrush=""{DynamicResource RevitBorderBrush}"" BorderThickness=""1"">
              <ContentPresenter Content=""{Binding SlideOut, RelativeSource={RelativeSource TemplatedParent}}""/>
            </Border>
          </Popup>
        </Grid>
      </Border>
      <ItemsPresenter Margin=""4,4,4,2""/>
    </DockPanel>
  </Border>
</ControlTemplate>");
    }

    /// <summary>
    /// A Revit tab view: lays its RibbonPanel items out in a row on the tab background.
    /// </summary>
    public class RibbonTab : ItemsControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(RibbonTab));

        /// <summary>Tab name, as shown on the tab header.</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public RibbonTab()
        {
            ItemsPanel = RibbonLook.Row(Orientation.Horizontal);
            RibbonLook.Brush(this, BackgroundProperty, "RevitWindowBrush");
            Focusable = false;
        }
    }

    /// <summary>
    /// The ribbon: a header for each RibbonTab item showing its Title, the chosen tab's panels
    /// below, and the Revit theme in its resources for every control inside it.
    /// </summary>
    public class RevitBar : TabControl
    {
        public RevitBar()
        {
            Resources.MergedDictionaries.Add(RibbonLook.Theme());
            // A tab that is not a TabItem becomes its container's Content and gets no Header of
            // its own, so the header reads the tab's Title through the content.
            ItemContainerStyle = (Style)RibbonLook.Parse(@"
<Style NS TargetType=""TabItem"">
  <Setter Property=""Header"" Value=""{Binding Content.Title, RelativeSource={RelativeSource Self}}""/>
</Style>");
        }
    }
}
