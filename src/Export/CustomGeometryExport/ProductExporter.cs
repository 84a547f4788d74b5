/*
 * Holds the application, its active document and the element collector, all set together by
 * SetRevitDependecies. That method must run before any of these fields is read.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.Export.CustomGeometryExport.Interfaces;

namespace GalreRo.Export.CustomGeometryExport
{
    public class ProductExporter : IProductExporter
    {
        private UIApplication _app;
        private Document _document;
        private IElementCollector _elementCollector;

        public void SetRevitDependecies(UIApplication app, IElementCollector elementCollector)
        {
            _app = app;
            _document = app.ActiveUIDocument.Document;
            _elementCollector = elementCollector;
        }
    }
}
