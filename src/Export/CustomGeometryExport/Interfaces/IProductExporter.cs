using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;

namespace GalreRo.Export.CustomGeometryExport.Interfaces
{
    /// <summary>
    /// Exports the drawn products of the active document.
    /// </summary>
    public interface IProductExporter
    {
        /// <summary>
        /// Takes the active document at the time of the call, so it must be called before an export
        /// and again after the active document changes.
        /// </summary>
        void SetRevitDependecies(UIApplication app, IElementCollector elementCollector);
    }
}
