/*
 * Creates or updates Revit materials from payload products. SetRevitDependecies must run first: it
 * stores the UI application and active document and binds the materials manager, and the stored
 * document backs the transactions here. Import and BulkImport hand each product to
 * ImportCurrentMaterial. For each article, it creates a material, or reuses an existing one of
 * that name after the user confirms (outside sandbox mode), then writes properties, identity,
 * graphics, appearance, physical and thermal data in one transaction. Import(string) only creates
 * a bare material. DuplicateAndModifyAppearanceAsset gives a material a new white appearance asset
 * with a bitmap path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.Importers.Interfaces;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Windows_Forms;
using Altatia_NGP.WarningCatcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GalreRo.Importers
{

    /// <summary>
    /// Represents a class for importing materials into Revit.
    /// Implements the IMaterialImporter interface.
    /// </summary>
    public class MaterialImporter : IMaterialImporter
    {
        /// <summary>
        /// These four are set by the constructor and by SetRevitDependecies; revitDocument and
        /// uiapp stay null until SetRevitDependecies is called.
        /// </summary>
        private Document revitDocument { get; set; }
        private UIApplication uiapp { get; set; }
        private IMaterialsManager _materialsManager { get; set; }
        private IElementCollector _elementCollector { get; set; }

        public MaterialImporter(IMaterialsManager materialsManager, IElementCollector elementCollector)
        {
            _materialsManager = materialsManager;
            _elementCollector = elementCollector;
        }

        /// <summary>
        /// Sets the Revit dependencies for the MaterialImporter.
        /// </summary>
        /// <param name="app">UIApplication instance.</param>
        /// <param name="typeSharedParameterManager">ITypeSharedParameterManager instance.</param>
        /// <param name="elementCollector">IElementCollector instance.</param>
        public void SetRevitDependecies(UIApplication app, ITypeSharedParameterManager typeSharedParameterManager, IElementCollector elementCollector)
        {
            uiapp = app;
            revitDocument = app.ActiveUIDocument.Document;
            _materialsManager.SetDependencies(app, typeSharedParameterManager, _elementCollector);
        }

        /// <summary>
        /// Imports the list of materials.
        /// </summary>
        /// <param name="materials">List of MaterialProduct objects.</param>
        /// <param name="sandboxProp">Boolean value indicating whether to enable sandbox mode.</param>
        public List<Material> Import(List<MaterialProduct> materials, bool sandboxProp)
        {
            // Products whose ImportCurrentMaterial returns null are left out, so the list can be
            // shorter than the input.
            List<Material> resultMaterial = new List<Material>();
            foreach (var material in materials)
            {
                Material newMaterial = ImportCurrentMaterial(sandboxProp, material);
                if(newMaterial != null)
                {
                    resultMaterial.Add(newMaterial);
                }                
            }
            return resultMaterial;
        }

        /// <summary>
        /// Imports the current material.
        /// </summary>
        /// <param name="sandboxProp">Boolean value indicating whether to enable sandbox mode.</param>
        /// <param name="material">MaterialProduct object.</param>
        private Material ImportCurrentMaterial(bool sandboxProp, MaterialProduct material)
        {
            // Only the last article's material is returned. Earlier articles are still committed
            // to the document. For a product with articles A and B where B is cancelled, the
            // result is null even though A was created.
            Material resultMaterial = null;
            foreach (var materialInserted in material.articles)
            {
                // A null article name becomes an empty string for both lookup and creation.
                string materialName = materialInserted.name != null ? materialInserted.name : "";
                resultMaterial = null;
                // Each article has its own transaction, so a failure rolls back only that article
                // and earlier commits stay.
                using (Transaction t = new Transaction(revitDocument, "Create"))
                {
                    try
                    {
                        t.Start();
                        // No material with this name exists yet, so a new one is created.
                        if (_materialsManager.Find(materialName) == null)
                        {
                            resultMaterial = _materialsManager.Create(materialName);                        
                        }
                        else
                        {
                            using MaterialName materialNameForm = new MaterialName();
                            materialNameForm.materialName = materialName;
                            // Outside sandbox mode the dialog shows the existing name and the user
                            // may cancel. In that case continue skips Commit, the transaction is
                            // rolled back when disposed, and this article yields null. In sandbox
                            // mode the existing material is reused without asking.
                            if (!sandboxProp)
                            {                           
                                if (materialNameForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) { continue; }                            
                            }
                            // The existing material is reused, and its data is overwritten from
                            // the article below.
                            resultMaterial = _materialsManager.Find(materialName);                       
                        }
                        if (resultMaterial != null)
                        {
                            // Properties are created before they are filled from the same article;
                            // the remaining data groups are then written from the article's
                            // sub-objects.
                            _materialsManager.CreateMaterialProperties(resultMaterial, materialInserted);
                            _materialsManager.SetMaterialProperties(materialInserted, resultMaterial);

                            _materialsManager.SetMaterialIdentityData(resultMaterial, materialInserted.identity);
                            _materialsManager.SetMaterialGraphicData(resultMaterial, materialInserted.graphics);
                            _materialsManager.SetMaterialAppearanceAssetData(uiapp, resultMaterial, materialInserted);
                            _materialsManager.SetMaterialPhysicalData(resultMaterial, materialInserted.physical);
                            _materialsManager.SetMaterialThermalData(resultMaterial, materialInserted.thermal);                        
                        }
                        // Called before Commit so it is attached when failures raised by
                        // committing are processed.
                        WarningSwallower.setFailureDialogSuppressor(t);
                        t.Commit();
                    }
                    catch (System.Exception)
                    {
                        // Rolls back only this article and rethrows, so the product's remaining
                        // articles are skipped; BulkImport records this as a failed status.
                        t.RollBack();
                        throw;
                    }
                }
            }
            return resultMaterial;
        }
        /// <summary>
        /// Imports the list of materials in bulk.
        /// </summary>
        /// <param name="materials">List of MaterialProduct objects.</param>
        /// <param name="sandboxProp">Boolean value indicating whether to enable sandbox mode.</param>
        public List<BulkImportResponse> BulkImport(List<MaterialProduct> materials, ref BackgroundProgress prBar, bool sandboxProp)
        {
            // Yields one response per product in input order; the progress bar advances once per
            // product whether the import succeeded or failed.
            List<BulkImportResponse> materialsBulkImportResponse = new List<BulkImportResponse>();
            foreach (var material in materials)
            {
                BulkImportResponse materialBulkImportResponse = new BulkImportResponse();                
                materialBulkImportResponse.id = material.id.ToString();
                materialBulkImportResponse.name = material.name.ToString();                                
                materialBulkImportResponse.image = material.image.ToString();
                materialBulkImportResponse.thumbnail = material.thumbnail.ToString();                    
                try
                {
                    // Status is decided before import: "overwritten" if any article name already
                    // matches a material, else "imported". A null result or an exception then
                    // replaces it with "failed". For example, articles A (existing) and B (new)
                    // give "overwritten", although B is newly created.
                    if(material.articles.Any(a => _materialsManager.Find(a.name ?? "") != null))
                    {
                        materialBulkImportResponse.status = "overwritten";
                    }
                    else
                    {
                        materialBulkImportResponse.status = "imported";
                    }
                    if (ImportCurrentMaterial(sandboxProp, material) == null)
                    {
                        materialBulkImportResponse.status = "failed";
                    }

                }
                catch (System.Exception)
                {
                    materialBulkImportResponse.status = "failed";                   
                }
                materialsBulkImportResponse.Add(materialBulkImportResponse);
                prBar.ProgrssBarChange();
            }
            return materialsBulkImportResponse;
        }        
        /// <summary>
        /// Imports the material with the specified name.
        /// </summary>
        /// <param name="name">Material name.</param>
        public Material Import(string name)
        {
            // Creates a material with the given name in its own transaction, without the existence
            // check or data writes of ImportCurrentMaterial.
            Material materialResult = null;
            using (Transaction t = new Transaction(revitDocument, "Create"))
            {
                t.Start();                
                materialResult = _materialsManager.Create(name);
                t.Commit();
            }
            return materialResult;
        }

        /// <summary>
        /// Duplicates and modifies the appearance asset of a material.
        /// </summary>
        /// <param name="uidoc">The active UIDocument.</param>
        /// <param name="material">The material to modify.</param>
        /// <param name="imgPath">The path to the new image.</param>
        /// <param name="materialName">The name of the material.</param>
        public void DuplicateAndModifyAppearanceAsset(UIDocument uidoc, Material material, string imgPath, string materialName)
        {
            UIApplication app = uidoc.Application;

            AppearanceAssetElement duplicatedAppearanceAsset = null;

            ElementId duplicatedElementId = ElementId.InvalidElementId;

            // The first appearance asset the application library returns becomes the base of the
            // new asset element.
            Asset asset = (from Asset ast in app.Application.GetAssets(AssetType.Appearance) select ast).FirstOrDefault();
            
            // The first transaction creates an AppearanceAssetElement named after the material,
            // assigns it to the material and regenerates; it is committed before the edit scope
            // opens on the new element.
            using (Transaction trans = new Transaction(material.Document, "Duplicate Material"))
            {
                trans.Start();

                duplicatedAppearanceAsset = AppearanceAssetElement.Create(revitDocument, materialName, asset);
                material.AppearanceAssetId = duplicatedAppearanceAsset.Id;
                duplicatedElementId = duplicatedAppearanceAsset.Id;                

                revitDocument.Regenerate();

                trans.Commit();
            }

            using (Transaction trans = new Transaction(material.Document, "Change Material"))
            {
                trans.Start();

                // Start returns an editable asset; its changes take effect when
                // editScope.Commit(true) runs inside this second transaction.
                using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(duplicatedAppearanceAsset.Document))
                {
                    asset = editScope.Start(duplicatedElementId);

                    AssetPropertyString description = asset.FindByName("description") as AssetPropertyString;
                    description.Value = materialName;

                    AssetPropertyDoubleArray4d assetPropertyColor = asset.FindByName("generic_diffuse") as AssetPropertyDoubleArray4d;
                    // ColorNumbers defaults every channel to 255, so the diffuse colour becomes
                    // white (255, 255, 255).
                    MaterialImporter.ColorNumbers colors = new MaterialImporter.ColorNumbers();
                    assetPropertyColor.SetValueAsColor(new Autodesk.Revit.DB.Color(colors.Red, colors.Green, colors.Blue));

                    Asset product = assetPropertyColor.GetSingleConnectedAsset();
                    AssetProperty diffusePropertyCopy = asset.FindByName("generic_diffuse");


                    // If no texture is connected to the diffuse property, a UnifiedBitmap asset is
                    // attached, and the second lookup reads back that new asset so a bitmap path
                    // can be written.
                    if (product == null)
                    {
                        diffusePropertyCopy.AddConnectedAsset("UnifiedBitmap");
                        product = diffusePropertyCopy.GetSingleConnectedAsset();
                    }

                    if (product != null)
                    {
                        AssetPropertyString path = product.FindByName(UnifiedBitmap.UnifiedbitmapBitmap) as AssetPropertyString;
                        // The path is written only if the property accepts it; otherwise the
                        // bitmap keeps its current path.
                        if (path.IsValidValue(imgPath))
                        {
                            path.Value = imgPath;
                        }
                    }                   
                    editScope.Commit(true);
                }
                trans.Commit();
            }
        }
        /// <summary>
        /// RGB triple whose constructor sets all three channels to byte.MaxValue (255).
        /// </summary>
        class ColorNumbers
        {
            public byte Red { get; set; }
            public byte Green { get; set; }
            public byte Blue { get; set; }
            public ColorNumbers()
            {
                this.Red = byte.MaxValue;
                this.Green = byte.MaxValue;
                this.Blue = byte.MaxValue;
            }
        }
    }
}
