// Stand-in for the XAML designer's extensibility API, which the registry does not serve: only what
// RevitControls.DesignTools calls. The table keeps what the builder was given and answers, for a type
// name and an optional member name, the attributes registered there, as the designer reads it.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.DesignTools.Extensibility
{
    /// <summary>Puts a control on the named toolbox tab.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToolboxCategoryAttribute(string category, bool alwaysShows) : Attribute
    {
        public string Category { get; } = category;
        public bool AlwaysShows { get; } = alwaysShows;
    }

    /// <summary>Shows or hides a control in the toolbox.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToolboxBrowsableAttribute(bool browsable) : Attribute
    {
        public bool Browsable { get; } = browsable;
    }
}

namespace Microsoft.VisualStudio.DesignTools.Extensibility.Metadata
{
    /// <summary>What the designer asks a design-time assembly for.</summary>
    public interface IProvideAttributeTable
    {
        AttributeTable AttributeTable { get; }
    }

    public sealed class AttributeTable
    {
        readonly Dictionary<(string Type, string Member), List<Attribute>> _entries;

        internal AttributeTable(Dictionary<(string, string), List<Attribute>> entries) => _entries = entries;

        /// <summary>The attributes registered on a type (no member name) or on one of its members.</summary>
        public IReadOnlyList<Attribute> GetCustomAttributes(string typeName, string memberName = null) =>
            _entries.TryGetValue((typeName, memberName), out var found) ? found : [];
    }

    public sealed class AttributeTableBuilder
    {
        readonly Dictionary<(string, string), List<Attribute>> _entries = new();

        public void AddCustomAttributes(string typeName, params Attribute[] attributes) =>
            AddCustomAttributes(typeName, null, attributes);

        public void AddCustomAttributes(string typeName, string memberName, params Attribute[] attributes)
        {
            if (!_entries.TryGetValue((typeName, memberName), out var list)) _entries[(typeName, memberName)] = list = [];
            list.AddRange(attributes);
        }

        public AttributeTable CreateTable() => new(_entries);
    }
}
