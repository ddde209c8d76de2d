using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.Web.WebView2.Core;

namespace RevitControls;

/// <summary>
/// Fills the pickers, grids and viewers from Revit. Each control announces itself once loaded;
/// the add-in hands over Revit's UIApplication once through Start.
/// </summary>
public static class Bridge
{
    /// <summary>The viewer's page is served from the viewer folder beside this assembly under this host name.</summary>
    const string Host = "revitcontrols.example";

    static UIApplication _app;
    // Weak, so a closed pane's controls are not kept alive here.
    static readonly ConditionalWeakTable<FrameworkElement, object> Wired = new();
    static readonly ConditionalWeakTable<Viewer3D, Task> Pages = new();

    /// <summary>Called once by the add-in, before its pane is shown.</summary>
    public static void Start(UIApplication app) => _app = app;

    internal static void Announce(RevitPicker picker) =>
        Wire(picker, () => Fill(picker), picker.DependsOn, picker.AlsoDependsOn);

    internal static void Announce(RevitGrid grid) => Wire(grid, () => Fill(grid), grid.DependsOn);

    internal static void Announce(Viewer3D viewer)
    {
        if (!Wire(viewer, () => Show(viewer), viewer.DependsOn)) return;
        if (Named(viewer, viewer.Highlight) is RevitGrid grid)
            grid.SelectionChanged += (_, _) => Post(viewer, new
            {
                highlight = grid.SelectedItems.OfType<string[]>().Select(row => row[0]),
                fly = viewer.FlyToHighlight,
            });
    }

    /// <summary>
    /// Fills the control and refills it on each choice of the pickers named. Loaded fires again
    /// each time RevitBar shows a tab, so a control is wired only the first time.
    /// </summary>
    static bool Wire(FrameworkElement control, Action fill, params string[] pickers)
    {
        if (_app == null || !Wired.TryAdd(control, null)) return false;
        foreach (var name in pickers)
            if (Named(control, name) is RevitPicker picker) picker.SelectionChanged += (_, _) => fill();
        fill();
        return true;
    }

    static object Named(FrameworkElement control, string name) =>
        string.IsNullOrEmpty(name) ? null : control.FindName(name);

    static object Choice(object picker) => ((picker as RevitPicker)?.SelectedItem as Entry)?.Value;

    /// <summary>The choice of the document picker up the DependsOn chain, else the active document.</summary>
    static Document Doc(object picker)
    {
        for (var p = picker as RevitPicker; p != null; p = Named(p, p.DependsOn) as RevitPicker)
            if (Choice(p) is Document doc) return doc;
        return _app.ActiveUIDocument?.Document;
    }

    /// <summary>A picker's entry: the Revit object and the name it is shown and sorted by.</summary>
    sealed record Entry(string Name, object Value)
    {
        public override string ToString() => Name;
    }

    static void Fill(RevitPicker picker)
    {
        var narrowers = new[] { picker.DependsOn, picker.AlsoDependsOn }.Select(name => Choice(Named(picker, name))).ToList();
        var items = List(picker.Kind, Doc(Named(picker, picker.DependsOn)))
            .Where(item => narrowers.All(choice => Tied(item, choice)))
            .Select(item => new Entry(item switch
            {
                Document doc => doc.Title,
                Category category => category.Name,
                Element element => element.Name,
                _ => item.ToString(),
            }, item))
            .OrderBy(c => c.Name).ToList();
        picker.ItemsSource = items;
        // Only a document list holds the active document; every other list starts on its first item.
        var active = _app.ActiveUIDocument?.Document;
        picker.SelectedItem = items.FirstOrDefault(c => c.Value.Equals(active)) ?? items.FirstOrDefault();
    }

    static IEnumerable<object> List(PickerKind kind, Document doc) => kind switch
    {
        PickerKind.Document => _app.Application.Documents.Cast<Document>(),
        PickerKind.Discipline => Enum.GetValues<ViewDiscipline>().Cast<object>(),
        _ when doc == null => [],
        PickerKind.Category => doc.Settings.Categories.Cast<Category>(),
        PickerKind.View => Of<View>(doc).Where(v => !v.IsTemplate && v is not ViewSheet and not ViewSchedule),
        PickerKind.Sheet => Of<ViewSheet>(doc),
        PickerKind.Schedule => Of<ViewSchedule>(doc).Where(s => !s.IsTemplate),
        PickerKind.Level => Of<Level>(doc),
        PickerKind.Phase => Of<Phase>(doc),
        PickerKind.Material => Of<Material>(doc),
        PickerKind.Family => Of<Family>(doc),
        _ => Of<FamilySymbol>(doc),
    };

    static IEnumerable<T> Of<T>(Document doc) where T : Element =>
        new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>();

    /// <summary>Whether a picker's choice keeps the item; a document, or no choice yet, keeps all.</summary>
    static bool Tied(object item, object choice) => choice switch
    {
        ViewDiscipline discipline => item is View view && view.HasViewDiscipline() && view.Discipline == discipline,
        ViewSheet sheet => item is Element e && sheet.GetAllPlacedViews().Contains(e.Id),
        Category category => item is Element e && Ties(e).Contains(category.Id),
        Element element => item is Element e && Ties(e).Contains(element.Id),
        _ => true,
    };

    /// <summary>
    /// What an element is tied to: its category (a family's family category), level, type, family
    /// (a family type's own, an instance's type's), phase and materials.
    /// </summary>
    static IEnumerable<ElementId> Ties(Element e)
    {
        var family = (e as FamilySymbol ?? e.Document.GetElement(e.GetTypeId()) as FamilySymbol)?.Family;
        var category = e is Family f ? f.FamilyCategory : e.Category;
        return new[] { category?.Id, e.LevelId, e.GetTypeId(), family?.Id, e.CreatedPhaseId }.Concat(e.GetMaterialIds(false));
    }

    /// <summary>
    /// A schedule shows its body, the first row as headers. Anything else shows the instances tied
    /// to the choice (a view's or sheet's: those visible in it), with Id first, then the Fields.
    /// </summary>
    static void Fill(RevitGrid grid)
    {
        var source = Named(grid, grid.DependsOn);
        var choice = Choice(source);
        var doc = Doc(source);
        if (doc == null) return;
        string[] headers;
        List<string[]> rows;
        if (choice is ViewSchedule schedule)
        {
            var body = schedule.GetTableData().GetSectionData(SectionType.Body);
            rows = Enumerable.Range(0, body.NumberOfRows).Select(r => Enumerable.Range(0, body.NumberOfColumns)
                .Select(c => schedule.GetCellText(SectionType.Body, r, c)).ToArray()).ToList();
            headers = rows.FirstOrDefault() ?? [];
            rows = rows.Skip(1).ToList();
        }
        else
        {
            var fields = (grid.Fields ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            headers = ["Id", .. fields];
            rows = (choice is View view ? new FilteredElementCollector(doc, view.Id) : new FilteredElementCollector(doc))
                .WhereElementIsNotElementType().Where(e => choice is View || Tied(e, choice))
                .Select(e => fields.Select(field => Cell(e, field)).Prepend(e.Id.Value.ToString()).ToArray()).ToList();
        }
        grid.Columns.Clear();
        for (var i = 0; i < headers.Length; i++)
            grid.Columns.Add(new DataGridTextColumn { Header = headers[i], Binding = new Binding($"[{i}]") });
        grid.ItemsSource = rows;
    }

    static string Cell(Element e, string field)
    {
        var type = e.Document.GetElement(e.GetTypeId());
        return field switch
        {
            "Name" => e.Name,
            "Category" => e.Category?.Name,
            "Family" => (type as ElementType)?.FamilyName,
            "Type" => type?.Name,
            "Level" => e.Document.GetElement(e.LevelId)?.Name,
            _ => e.LookupParameter(field) is { } p ? p.AsValueString() ?? p.AsString() : null,
        } ?? "";
    }

    /// <summary>
    /// Sends the viewer the geometry of its view: View by name, else its view picker's 3D choice,
    /// else the active view when 3D, else the first 3D view.
    /// </summary>
    static void Show(Viewer3D viewer)
    {
        var source = Named(viewer, viewer.DependsOn);
        var doc = Doc(source);
        if (doc == null) return;
        // Listed only when the fallbacks or the View name need it.
        var views = Of<View3D>(doc).Where(v => !v.IsTemplate);
        var view = string.IsNullOrEmpty(viewer.View)
            ? Choice(source) as View3D ?? doc.ActiveView as View3D ?? views.FirstOrDefault()
            : views.FirstOrDefault(v => v.Name == viewer.View);
        if (view == null) return;
        var model = new Dictionary<string, List<double>>();
        var options = new Options { View = view };
        foreach (var e in new FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType())
        {
            var triangles = new List<double>();
            Triangulate(e.get_Geometry(options), triangles);
            if (triangles.Count > 0) model[e.Id.Value.ToString()] = triangles;
        }
        Post(viewer, new { view = view.Name, toolbar = viewer.Toolbar, model });
    }

    /// <summary>Adds each triangle's corners as x, y, z in model coordinates.</summary>
    static void Triangulate(IEnumerable<GeometryObject> geometry, List<double> triangles)
    {
        foreach (var g in geometry ?? [])
            switch (g)
            {
                case Solid solid:
                    foreach (Face face in solid.Faces) Triangulate([face.Triangulate()], triangles);
                    break;
                case Mesh mesh:
                    for (var i = 0; i < mesh.NumTriangles; i++)
                        for (var k = 0; k < 3; k++)
                        {
                            var p = mesh.get_Triangle(i).get_Vertex(k);
                            triangles.AddRange([p.X, p.Y, p.Z]);
                        }
                    break;
                case GeometryInstance instance:
                    Triangulate(instance.GetInstanceGeometry(), triangles);
                    break;
            }
    }

    /// <summary>Posts once the page has loaded; messages keep their order.</summary>
    static async void Post(Viewer3D viewer, object message)
    {
        var json = JsonSerializer.Serialize(message);
        await Pages.GetValue(viewer, Load);
        viewer.CoreWebView2.PostWebMessageAsJson(json);
    }

    static async Task Load(Viewer3D viewer)
    {
        // Revit's own folder is not writable, where the browser would keep its data by default.
        viewer.CreationProperties ??= new() { UserDataFolder = Path.Combine(Path.GetTempPath(), "RevitControls") };
        await viewer.EnsureCoreWebView2Async();
        var folder = Path.Combine(Path.GetDirectoryName(typeof(Bridge).Assembly.Location), "viewer");
        viewer.CoreWebView2.SetVirtualHostNameToFolderMapping(Host, folder, CoreWebView2HostResourceAccessKind.Allow);
        var loaded = new TaskCompletionSource();
        viewer.CoreWebView2.NavigationCompleted += (_, _) => loaded.TrySetResult();
        viewer.CoreWebView2.Navigate($"https://{Host}/Viewer3D.html");
        await loaded.Task;
    }
}
