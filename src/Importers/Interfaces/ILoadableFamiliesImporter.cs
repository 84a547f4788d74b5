using Autodesk.Revit.DB;
using GalreRo.Collector.Interfaces;

namespace GalreRo.Importers
{
    /// <summary>
    /// Interface for loading families into Revit.
    /// </summary>
    public interface ILoadableFamiliesImporter
    {
        /// <summary>
        /// Returns null when no family was loaded.
        /// </summary>
        Family FamilyImport(Document doc, string importPathDirectory);

        bool CheckFamilyExists(Document doc, IElementCollector elementCollector, string familyName);
    }
}
