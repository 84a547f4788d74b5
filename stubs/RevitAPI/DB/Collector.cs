// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): element filters and the filtered element collector.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter : IDisposable
    {
        internal abstract bool Passes(Element element);
        public void Dispose() { }
    }

    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;
        readonly bool inverted;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted)
        {
            this.type = type ?? throw new ArgumentNullException(nameof(type));
            this.inverted = inverted;
        }
        /// <summary>
        /// Any type is accepted here, unlike Revit, which throws for Element subclasses its class
        /// filter does not support.
        /// </summary>
        internal override bool Passes(Element element) => type.IsInstanceOfType(element) != inverted;
    }

    public class ElementCategoryFilter : ElementFilter
    {
        readonly BuiltInCategory category;
        readonly bool inverted;
        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) { this.category = category; this.inverted = inverted; }
        internal override bool Passes(Element element) => (element.CategoryId == category) != inverted;
    }

    public class ElementIsElementTypeFilter : ElementFilter
    {
        readonly bool inverted;
        public ElementIsElementTypeFilter() : this(false) { }
        public ElementIsElementTypeFilter(bool inverted) { this.inverted = inverted; }
        internal override bool Passes(Element element) => (element is ElementType) != inverted;
    }

    public class LogicalOrFilter : ElementFilter
    {
        readonly ElementFilter[] filters;
        public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { filters = new[] { filter1, filter2 }; }
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToArray(); }
        internal override bool Passes(Element element) => filters.Any(f => f.Passes(element));
    }

    public class LogicalAndFilter : ElementFilter
    {
        readonly ElementFilter[] filters;
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { filters = new[] { filter1, filter2 }; }
        public LogicalAndFilter(IList<ElementFilter> filters) { this.filters = filters.ToArray(); }
        internal override bool Passes(Element element) => filters.All(f => f.Passes(element));
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document document;
        readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        /// <summary>Collects what the view shows: the drawn model instances.</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            // Unlike Revit, which keeps only what is visible in that view, this stub passes every
            // model instance of the document, whatever the view hides.
            if (!(document.GetElement(viewId) is View))
                throw new Autodesk.Revit.Exceptions.ArgumentException("viewId is not a view.");
            filters.Add(new ShownInViewFilter());
        }

        class ShownInViewFilter : ElementFilter
        {
            internal override bool Passes(Element element) => element.IsModelInstance;
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new ElementIsElementTypeFilter(true));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            filters.Add(filter);
            return this;
        }

        public IList<Element> ToElements() => this.ToList();

        /// <summary>
        /// With no filter this stub yields every element, unlike Revit, which throws when a
        /// collector without any filter is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator()
            => document.elements.Values.Where(e => filters.All(f => f.Passes(e))).ToList().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }
}
