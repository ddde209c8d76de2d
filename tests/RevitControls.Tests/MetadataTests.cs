/*
 * Checks the designer metadata that Metadata builds, read back through its attribute table by type
 * name and optional member name. Every listed control must sit on the Revit toolbox tab. The base
 * RevitPicker must be hidden from the toolbox. Each picker's DependsOn, AlsoDependsOn and Kind
 * must carry one Revit category and a non-blank description. The last test reads the built
 * RevitControls.dll as raw metadata, without loading it. It confirms that each name is a real
 * public type having the described properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Microsoft.VisualStudio.DesignTools.Extensibility;
using Microsoft.VisualStudio.DesignTools.Extensibility.Metadata;
using RevitControls.DesignTools;
using Xunit;

public class MetadataTests
{
    /// <summary>
    /// This is rebuilt for every test, since xUnit makes a new instance of the class per test.
    /// </summary>
    readonly AttributeTable _table = new Metadata().AttributeTable;

    [Fact]
    public void ControlsAreOnTheRevitTabAndTheBasePickerIsHidden()
    {
        foreach (var control in Metadata.Controls)
            Assert.Equal("Revit", Assert.Single(_table.GetCustomAttributes(control).OfType<ToolboxCategoryAttribute>()).Category);
        // The base picker is not a toolbox control; it must instead carry a single
        // ToolboxBrowsable set to false.
        Assert.DoesNotContain("RevitControls.RevitPicker", Metadata.Controls);
        Assert.False(Assert.Single(_table.GetCustomAttributes("RevitControls.RevitPicker").OfType<ToolboxBrowsableAttribute>()).Browsable);
    }

    [Fact]
    public void EveryPickerLinkIsDescribedUnderRevit()
    {
        foreach (var picker in Metadata.Pickers)
            foreach (var member in new[] { "DependsOn", "AlsoDependsOn", "Kind" })
            {
                var attributes = _table.GetCustomAttributes(picker, member);
                Assert.Equal("Revit", Assert.Single(attributes.OfType<CategoryAttribute>()).Category);
                Assert.False(string.IsNullOrWhiteSpace(Assert.Single(attributes.OfType<DescriptionAttribute>()).Description));
            }
    }

    [Theory]
    [InlineData("RevitControls.RevitGrid")]
    [InlineData("RevitControls.Viewer3D")]
    public void GridAndViewerDependsOnHaveOneDescription(string control) =>
        Assert.Single(_table.GetCustomAttributes(control, "DependsOn").OfType<DescriptionAttribute>());

    /// <summary>
    /// The designer matches the names as text, so each must name a public type of RevitControls.dll
    /// and a property of it or of a base class there.
    /// </summary>
    [Fact]
    public void EveryNameIsARealControlAndProperty()
    {
        using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "RevitControls.dll")));
        var reader = pe.GetMetadataReader();
        var types = reader.TypeDefinitions.Select(reader.GetTypeDefinition)
            .Where(t => (t.Attributes & TypeAttributes.VisibilityMask) == TypeAttributes.Public)
            .ToDictionary(t => $"{reader.GetString(t.Namespace)}.{reader.GetString(t.Name)}");
        // This climbs the base-type chain only while the base is defined in this assembly. A WPF
        // base is a TypeReference, so the recursion stops there and framework properties are not
        // counted.
        IEnumerable<string> Properties(TypeDefinition t) =>
            t.GetProperties().Select(p => reader.GetString(reader.GetPropertyDefinition(p).Name))
                .Concat(t.BaseType.Kind == HandleKind.TypeDefinition
                    ? Properties(reader.GetTypeDefinition((TypeDefinitionHandle)t.BaseType)) : []);

        // The name is the failure message, so a misspelt entry is reported by name.
        foreach (var name in Metadata.Controls.Concat(Metadata.Pickers))
            Assert.True(types.ContainsKey(name), name);
        foreach (var picker in Metadata.Pickers)
            Assert.Superset(new HashSet<string> { "DependsOn", "AlsoDependsOn", "Kind" }, Properties(types[picker]).ToHashSet());
        Assert.Superset(new HashSet<string> { "DependsOn", "Fields" }, Properties(types["RevitControls.RevitGrid"]).ToHashSet());
        Assert.Superset(new HashSet<string> { "DependsOn", "View", "Toolbar", "Highlight", "FlyToHighlight" },
            Properties(types["RevitControls.Viewer3D"]).ToHashSet());
    }
}
