// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): fill patterns and their grids.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
    }

    public enum FillPatternTarget { Drafting = 0, Model = 1 }

    public enum FillPatternHostOrientation { ToView = 0, ToHost = 1, AsInRendering = 2 }

    public class FillGrid
    {
        List<double> segments = new List<double>();

        public double Angle { get; set; }
        public UV Origin { get; set; } = new UV(0, 0);
        public double Offset { get; set; }
        public double Shift { get; set; }
        public IList<double> GetSegments() => segments.ToList();
        public void SetSegments(IList<double> segments) => this.segments = segments.ToList();
    }

    public class FillPattern
    {
        List<FillGrid> grids = new List<FillGrid>();

        public FillPattern() : this("", FillPatternTarget.Drafting, FillPatternHostOrientation.ToView) { }

        public FillPattern(string name, FillPatternTarget target, FillPatternHostOrientation orientation)
        {
            Name = name;
            Target = target;
            HostOrientation = orientation;
        }

        public string Name { get; set; }
        public FillPatternTarget Target { get; set; }
        public FillPatternHostOrientation HostOrientation { get; set; }
        public FillGrid GetFillGrid(int index) => grids[index];
        public void SetFillGrids(IList<FillGrid> fillGrids) => grids = fillGrids.ToList();
    }

    public class FillPatternElement : Element
    {
        public static FillPatternElement Create(Document document, FillPattern fillPattern)
        {
            if (document.elements.Values.OfType<FillPatternElement>().Any(e => e.Name == fillPattern.Name && e.GetFillPattern().Target == fillPattern.Target))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A fill pattern named \"" + fillPattern.Name + "\" already exists.");
            var element = new FillPatternElement();
            element.bag["Name"] = fillPattern.Name;
            element.bag["FillPattern"] = fillPattern;
            return document.AddElement(element);
        }

        public FillPattern GetFillPattern() => Get<FillPattern>("FillPattern");
    }
}

namespace Autodesk.Revit.DB.Events
{
    /// <summary>Arguments of the DocumentOpened event.</summary>
    public class DocumentOpenedEventArgs : System.EventArgs
    {
        public Document Document { get; internal set; }
    }
}

namespace Autodesk.Revit.UI.Events
{
    /// <summary>Arguments of the Idling event.</summary>
    public class IdlingEventArgs : System.EventArgs { }
}
