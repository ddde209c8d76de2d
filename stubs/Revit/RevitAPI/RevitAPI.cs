// Compile stand-in for Revit's RevitAPI.dll (Revit 2025 and later), which can't be had outside Revit:
// only the types and members that Bridge calls, under the host's namespaces, names and signatures.
// Bodies do nothing; Revit loads the real assembly.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public DB.DocumentSet Documents { get; }
    }
}

namespace Autodesk.Revit.DB
{
    public class Document
    {
        public string Title { get; }
        public View ActiveView { get; }
        public Settings Settings { get; }
        public Element GetElement(ElementId id) => null;
    }

    public class DocumentSet : IEnumerable
    {
        /// <summary>
        /// GetEnumerator gives null in this stub, so enumerating the set throws
        /// NullReferenceException; Revit's DocumentSet yields the open documents.
        /// </summary>
        public IEnumerator GetEnumerator() => null;
    }

    public class Settings
    {
        public Categories Categories { get; }
    }

    public class Categories : IEnumerable
    {
        public IEnumerator GetEnumerator() => null;
    }

    public class Category
    {
        public ElementId Id { get; }
        public string Name { get; }
    }

    public class ElementId
    {
        public long Value { get; }
    }

    public class Element
    {
        public ElementId Id { get; }
        public string Name { get; }
        public Category Category { get; }
        public ElementId LevelId { get; }
        public ElementId CreatedPhaseId { get; }
        public Document Document { get; }
        public ElementId GetTypeId() => null;
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => null;
        public Parameter LookupParameter(string name) => null;
        public GeometryElement get_Geometry(Options options) => null;
    }

    public class ElementType : Element
    {
        public string FamilyName { get; }
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; }
    }

    public class Family : Element
    {
        public Category FamilyCategory { get; }
    }

    public class Level : Element { }
    public class Phase : Element { }
    public class Material : Element { }

    public enum ViewDiscipline { Architectural, Structural, Mechanical, Electrical, Plumbing, Coordination }

    public class View : Element
    {
        public bool IsTemplate { get; }
        public ViewDiscipline Discipline { get; }
        /// <summary>
        /// This is always false in this stub, so no view passes a discipline choice; Revit answers
        /// whether the view has the Discipline property.
        /// </summary>
        public bool HasViewDiscipline() => false;
    }

    public class View3D : View { }

    public class ViewSheet : View
    {
        public ISet<ElementId> GetAllPlacedViews() => null;
    }

    public class ViewSchedule : View
    {
        public TableData GetTableData() => null;
        public string GetCellText(SectionType sectionType, int row, int column) => null;
    }

    public enum SectionType { Header, Body }

    public class TableData
    {
        public TableSectionData GetSectionData(SectionType sectionType) => null;
    }

    public class TableSectionData
    {
        public int NumberOfRows { get; }
        public int NumberOfColumns { get; }
    }

    public class Parameter
    {
        public string AsString() => null;
        public string AsValueString() => null;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        public FilteredElementCollector(Document document) { }
        public FilteredElementCollector(Document document, ElementId viewId) { }
        /// <summary>
        /// OfClass here ignores the type and filters nothing, and the enumerator below is null;
        /// Revit's collector keeps only elements of that class and enumerates them.
        /// </summary>
        public FilteredElementCollector OfClass(Type type) => this;
        public FilteredElementCollector WhereElementIsNotElementType() => this;
        public IEnumerator<Element> GetEnumerator() => null;
        IEnumerator IEnumerable.GetEnumerator() => null;
    }

    public class Options
    {
        public View View { get; set; }
    }

    public class GeometryObject { }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        public IEnumerator<GeometryObject> GetEnumerator() => null;
        IEnumerator IEnumerable.GetEnumerator() => null;
    }

    public class GeometryInstance : GeometryObject
    {
        public GeometryElement GetInstanceGeometry() => null;
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; }
    }

    public class FaceArray : IEnumerable
    {
        public IEnumerator GetEnumerator() => null;
    }

    public class Face : GeometryObject
    {
        public Mesh Triangulate() => null;
    }

    public class Mesh : GeometryObject
    {
        public int NumTriangles { get; }
        public MeshTriangle get_Triangle(int index) => null;
    }

    public class MeshTriangle
    {
        public XYZ get_Vertex(int index) => null;
    }

    public class XYZ
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
