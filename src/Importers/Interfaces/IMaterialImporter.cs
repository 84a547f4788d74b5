/*
 * Declares the material import operations. SetRevitDependecies supplies the application, shared
 * parameter manager and collector. Import either takes a list and returns materials or takes a
 * name and returns one material. BulkImport returns responses and steps a progress bar. A further
 * operation duplicates a material's appearance asset with an image path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.Models;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Windows_Forms;
using System.Collections.Generic;

namespace GalreRo.Importers.Interfaces
{
    /// <summary>
    /// Interface for importing materials into Revit.
    /// </summary>
    public interface IMaterialImporter
    {
        void SetRevitDependecies(UIApplication app, ITypeSharedParameterManager typeSharedParameterManager, IElementCollector elementCollector);

        List<Material> Import(List<MaterialProduct> materials, bool sandboxProp);

        List<BulkImportResponse> BulkImport(List<MaterialProduct> materials, ref BackgroundProgress prBar, bool sandboxProp);

        Material Import(string name);

        void DuplicateAndModifyAppearanceAsset(UIDocument uidoc, Material material, string imgPath, string materialName);
    }
}
