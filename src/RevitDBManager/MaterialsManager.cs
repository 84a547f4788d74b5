/*
 * Synchronises Revit materials with article data from a material catalogue. It finds or creates a
 * material by name, creates project parameters for the article's attributes, and writes identity,
 * graphics, appearance, structural and thermal data onto the material. SetDependencies must run
 * first, because every other method works on the document, shared-parameter manager, element
 * collector and appearance library that it stores. UpdateMaterial is the main path: it writes
 * attribute parameters, removes the old structural and thermal assets, renames the material, then
 * calls each Set method in turn. Those methods build fill patterns, appearance elements and
 * property sets, and may download texture images. Every edit changes the Revit document, so
 * callers must hold an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using GalreRo.Models;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.Collector.Interfaces;
using GalreRo.Web;
using System.Globalization;
using System.IO;
using GalreRo.Constants;
using GalreRo.SharedParameterManager;
using Autodesk.Revit.DB.Visual;

namespace GalreRo.RevitDBManager
{
    /// <summary>
    /// Keeps no per-material state; the same instance reuses the document and the asset list
    /// captured in SetDependencies for every later call.
    /// </summary>
    public class MaterialsManager : IMaterialsManager
    {
        /// <summary>
        /// HTTP client used only by SetBumpMapImage to fetch texture images; each SetDependencies
        /// call replaces it with a fresh HttpRequest.
        /// </summary>
        public IHttpRequest _httpRequest;
        private Document revitDocument { get; set; }
        private UIApplication uiapp { get; set; }
        private ITypeSharedParameterManager _typeSharedParameterManager { get; set; }
        private IElementCollector _elementCollector { get; set; }
        private IParameterTypeParser _parameterTypeParser { get; set; }
        /// <summary>
        /// Snapshot of the appearance assets in Revit's library, read once in SetDependencies.
        /// GetAssetForEdite searches only this list for a template when an appearance element of
        /// the wanted name does not yet exist.
        /// </summary>
        private List<Asset> _allAssets { get; set; }

        /// <summary>
        /// Binds the manager to the document open in the active UI view at call time. If the user
        /// later switches documents, every method keeps working on the document captured here until
        /// this is called again.
        /// </summary>
        public void SetDependencies(
            UIApplication app,
            ITypeSharedParameterManager typeSharedParameterManager,
            IElementCollector elementCollector)
        {
            this.revitDocument = app.ActiveUIDocument.Document;
            this.uiapp = app;
            this._typeSharedParameterManager = typeSharedParameterManager;
            this._elementCollector = elementCollector;
            this._httpRequest = new HttpRequest();
            this._allAssets = uiapp.Application.GetAssets(AssetType.Appearance).Cast<Asset>().ToList();
            this._parameterTypeParser = new ParameterTypeParser();
        }

        /// <summary>
        /// Scans every Material in the document and returns the first whose name matches after
        /// trimming and upper-casing both sides, so " oak " finds "OAK". Returns null when nothing
        /// matches.
        /// </summary>
        private Material? FindMaterial(string name)
        {
            Material material = null;
            FilteredElementCollector collector = new FilteredElementCollector(revitDocument);
            collector.WherePasses(new ElementClassFilter(typeof(Material)));
            IList<Element> elements = collector.ToElements();

            foreach (var element in elements)
            {
                if (name.Trim().ToUpper() == element.Name.Trim().ToUpper())
                {
                    material = element as Material;
                    break;
                }
            }
            return material;
        }

        /// <summary>
        /// Public entry point that delegates to FindMaterial, so it uses the same trimmed,
        /// case-insensitive matching.
        /// </summary>
        public Material? Find(string name)
        {
            return FindMaterial(name);
        }

        /// <summary>
        /// Revit's uniqueness test reports true for a free name, so negating it gives true when
        /// some material already uses the name.
        /// </summary>
        public bool MaterialExists(string name)
        {
            return !Material.IsNameUnique(revitDocument, name);
        }

        /// <summary>
        /// Material.Create needs an open transaction and a name that is valid and not yet in use;
        /// any exception it raises propagates. The new element is fetched back by its id and cast
        /// to Material.
        /// </summary>
        public Material? Create(string name)
        {
            ElementId materialId = Material.Create(revitDocument, name);
            Material material = revitDocument.GetElement(materialId) as Material;
            return material;
        }

        /// <summary>
        /// When the name is taken, the existing material is looked up by name; otherwise a new
        /// material is created with exactly this name. Both branches work in the document captured
        /// by SetDependencies.
        /// </summary>
        public Material? FindOrCreate(Document document, string name)
        {
            if (MaterialExists(name))
                return Find(name);
            else
                return Create(name);
        }

        /// <summary>
        /// Flattens the articles of all products into one map keyed by the string form of the
        /// article id. When two products list the same id, the first one met in list order is kept
        /// and later duplicates are ignored. For example, products A and B both holding article 42
        /// yield one entry, taken from A.
        /// </summary>
        public Dictionary<string, Article> GetAllArticleslsFromJson(List<MaterialProduct> materials)
        {
            Dictionary<string, Article> articles = new Dictionary<string, Article>();

            foreach (var material in materials)
            {
                foreach (var article in material.articles)
                {
                    if (!articles.ContainsKey(article.id.ToString()))
                    {
                        articles[article.id.ToString()] = article;
                    }
                }
            }
            return articles;
        }

        /// <summary>
        /// Returns the first product whose id equals the given string exactly, so the match is
        /// case-sensitive. Returns null when nothing matches or the list is empty.
        /// </summary>
        public MaterialProduct? GetMaterialByGUUID(List<MaterialProduct> materials, string guuid)
        {
            MaterialProduct material = materials.Where(m => m.id == guuid)
                                         .FirstOrDefault();
            return material;
        }

        /// <summary>
        /// Refreshes an existing material from one article, and the order of steps matters.
        /// Attribute parameters must exist before SetMaterialProperties writes them, because
        /// SetPropertieValue silently skips missing ones. The old structural and thermal assets are
        /// dropped before new ones are made. The rename runs before the appearance step, so
        /// downloaded texture files are named after the new material name.
        /// </summary>
        public bool UpdateMaterial(Material material, Article article)
        {
            bool response = true;

            UpdateMaterialPropertyValue(material, article);

            // Deletes the asset elements the material currently references, so the physical and
            // thermal steps below can attach fresh ones. If a tab is null, those steps return
            // early and the material is left without an asset of that kind.
            DeletePhysicalTab(material, revitDocument);

            // A null article name becomes an empty string, so the comparison below never sees
            // null.
            var articleName = article.name ?? "";
            if (articleName != material.Name)
            {
                UpdateMaterialName(material, articleName);
            }

            SetMaterialProperties(article, material);
            // Each of these setters returns early on a null tab, so an article missing a section
            // leaves that part of the material as it was, except the structural and thermal assets
            // already removed above.
            SetMaterialIdentityData(material, article.identity);
            SetMaterialGraphicData(material, article.graphics);
            SetMaterialAppearanceAssetData(uiapp, material, article);
            SetMaterialPhysicalData(material, article.physical);
            SetMaterialThermalData(material, article.thermal);

            return response; // zal regidele true returnen
        }

        /// <summary>
        /// Each asset id is checked against InvalidElementId because a material may have no asset
        /// of either kind. Delete removes the asset element from the document, not just this
        /// material's link to it, so any other material pointing to the same element is affected
        /// too.
        /// </summary>
        private void DeletePhysicalTab(Material material, Document revitDocument)
        {
            if (material.StructuralAssetId != ElementId.InvalidElementId)
            {
                revitDocument.Delete(material.StructuralAssetId);
            }
            if (material.ThermalAssetId != ElementId.InvalidElementId)
            {
                revitDocument.Delete(material.ThermalAssetId);
            }
        }

        // Deze methode checked of we de parameter hebben en zo niet, maken we hem aan
        private void UpdateMaterialPropertyValue(Material material, Article article)
        {
            // For every attribute in every tab, the parameter name is the project prefix plus the
            // attribute name. A missing parameter is created as a text project parameter bound to
            // the Materials category and then looked up again. This relies on the new parameter
            // being visible at once through LookupParameter. Values are written with
            // SetValueString.
            foreach (var tab in article.tabs)
            {
                foreach (var attribute in tab.attributes)
                {
                    string internalDefiniationName = Constants.Constants.MATERIAL_PROJECT_PARAMETER_PREFIX + attribute.name;
                    Parameter existingParameter = material.LookupParameter(internalDefiniationName);
                    if (existingParameter == null)
                    {
                        _typeSharedParameterManager.CreateNewProjectParameter(
                        internalDefiniationName,
                        BuiltInCategory.OST_Materials,
                        SpecTypeId.String.Text,
                        true
                    );
                        existingParameter = material.LookupParameter(internalDefiniationName);
                    }
                    existingParameter.SetValueString(attribute.value);
                }
            }
        }

        /// <summary>
        /// Creates the two identification parameters as text, then one project parameter per
        /// article attribute, typed by the parser from that attribute. Project parameters bind to
        /// the whole Materials category, so the material argument is only checked for null. The
        /// method returns false in that null case and true otherwise.
        /// </summary>
        public bool CreateMaterialProperties(Material material, Article article)
        {
            bool isCreated = false;
            if (material != null)
            {
                //create identification parameters
                _typeSharedParameterManager.CreateNewProjectParameter(
                            Constants.Constants.M_BIM_UUID,
                            BuiltInCategory.OST_Materials,
                            SpecTypeId.String.Text,
                            true
                        );
                _typeSharedParameterManager.CreateNewProjectParameter(
                            Constants.Constants.M_BIM_UPDATED_AT,
                            BuiltInCategory.OST_Materials,
                            SpecTypeId.String.Text,
                            true
                        );

                //create tabs parameters
                foreach (var tab in article.tabs)
                {
                    foreach (var attribute in tab.attributes)
                    {
                        string internalDefiniationName = Constants.Constants.MATERIAL_PROJECT_PARAMETER_PREFIX + attribute.name;

                        // The attribute whose prefixed name equals the EPEA id name also gets a
                        // second parameter, under the EPEA database id name and with the same
                        // parsed type. This lets SetMaterialProperties copy the value into both.
                        if (internalDefiniationName == Constants.Constants.EPEA_PROPERTIE_ID_NAME)
                        {
                            var idType = _parameterTypeParser.GetForgeTypeId(attribute);
                            _typeSharedParameterManager.CreateNewProjectParameter(
                                Constants.Constants.EPEA_DB_PROPERTIE_ID_NAME,
                                BuiltInCategory.OST_Materials,
                                idType,
                                true
                            );
                        }
                        ForgeTypeId type = _parameterTypeParser.GetForgeTypeId(attribute);

                        _typeSharedParameterManager.CreateNewProjectParameter(
                            internalDefiniationName,
                            BuiltInCategory.OST_Materials,
                            type,
                            true
                        );
                    }
                }
                isCreated = true;
            }
            return isCreated;
        }

        /// <summary>
        /// Writes the article id, the update time and every attribute value as strings. Parameters
        /// that do not exist are skipped by SetPropertieValue, so CreateMaterialProperties or
        /// UpdateMaterialPropertyValue must run first for the values to land. Returns false only
        /// for a null material.
        /// </summary>
        public bool SetMaterialProperties(Article article, Material currentMaterial)
        {
            bool isCreated = false;
            if (currentMaterial != null)
            {
                //set identification parameters
                SetPropertieValue(currentMaterial, Constants.Constants.M_BIM_UUID, article.id);
                SetPropertieValue(currentMaterial, Constants.Constants.M_BIM_UPDATED_AT, article.updated_at);

                //set tabs parameters
                foreach (var tab in article.tabs)
                {
                    foreach (var attribute in tab.attributes)
                    {
                        string internalDefiniationName = Constants.Constants.MATERIAL_PROJECT_PARAMETER_PREFIX + attribute.name;
                        if (internalDefiniationName == Constants.Constants.EPEA_PROPERTIE_ID_NAME)
                        {
                            // Mirrors the EPEA id value into the database-id parameter created
                            // alongside it in CreateMaterialProperties.
                            SetPropertieValue(currentMaterial, Constants.Constants.EPEA_DB_PROPERTIE_ID_NAME, attribute.value);
                        }
                        SetPropertieValue(currentMaterial, internalDefiniationName, attribute.value);
                    }
                }
                isCreated = true;
            }
            return isCreated;
        }

        /// <summary>
        /// Returns false without any change when the tab is null. Regenerate brings the document up
        /// to date before the built-in identity parameters are read and written.
        /// </summary>
        public bool SetMaterialIdentityData(Material material, MaterialIdentityTab identityData)
        {
            bool response = false;
            if (identityData == null)
            {
                return response;
            }

            try
            {
                revitDocument.Regenerate();

                // The description is written even when it is empty or null, which replaces any
                // earlier text. Every other identity field below is written only when non-empty,
                // so blank source values leave the material's current value in place.
                Parameter descriptionParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_DESCRIPTION);
                descriptionParameter.Set(identityData.description);

                Parameter commentsParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                if (identityData.comments != null && identityData.comments != string.Empty)
                {
                    commentsParameter.Set(identityData.comments);
                }

                Parameter manufactureParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER);
                if (identityData.manufacturer != null && identityData.manufacturer != string.Empty)
                {
                    manufactureParameter.Set(identityData.manufacturer);
                }

                Parameter modelParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_MODEL);
                if (identityData.model != null && identityData.model != string.Empty)
                {
                    modelParameter.Set(identityData.model);
                }

                Parameter costParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_COST);
                if (identityData.cost != null && identityData.cost != string.Empty)
                {
                    // Cost is parsed with the invariant culture, where '.' is the decimal mark and
                    // ',' is taken as a thousands separator. So "12.5" becomes 12.5 and "1,250"
                    // becomes 1250; text that is not a number throws FormatException.
                    costParameter.Set(double.Parse(identityData.cost, CultureInfo.InvariantCulture));
                }

                Parameter urlParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_URL);
                if (identityData.url != null && identityData.url != string.Empty)
                {
                    urlParameter.Set(identityData.url);
                }

                Parameter keynoteParameter = material.get_Parameter(BuiltInParameter.KEYNOTE_PARAM);
                if (identityData.keynote != null && identityData.keynote != string.Empty)
                {
                    keynoteParameter.Set(identityData.keynote);
                }

                Parameter markParameter = material.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                if (identityData.mark != null && identityData.mark != string.Empty)
                {
                    markParameter.Set(identityData.mark);
                }

                // True is reached only when every write above succeeded; the catch below rethrows,
                // so failures surface as exceptions rather than as false.
                response = true;
            }
            catch (Exception)
            {
                throw;
            }

            return response;
        }

        /// <summary>
        /// Fill patterns are resolved or created before the try block, so a malformed grid row
        /// throws before any material colour is changed. Returns false for a null tab.
        /// </summary>
        public bool SetMaterialGraphicData(Material material, MaterialGraphicTab graphicData)
        {
            bool response = false;
            if (graphicData == null)
            {
                return response;
            }

            FillPatternElement background_pattern = CreateFillPattern(graphicData.background_pattern);
            FillPatternElement foreground_pattern = CreateFillPattern(graphicData.foreground_pattern);
            FillPatternElement background_cut_pattern = CreateFillPattern(graphicData.background_cut_pattern);
            FillPatternElement foreground_cut_pattern = CreateFillPattern(graphicData.foreground_cut_pattern);

            try
            {
                material.UseRenderAppearanceForShading = graphicData.render;
                material.Color = new Color(graphicData.shading_colour.r, graphicData.shading_colour.g, graphicData.shading_colour.b);
                // The shading alpha is not stored as a colour channel. It is turned into Revit's
                // 0–100 transparency by TransparencyMapping.
                material.Transparency = TransparencyMapping(graphicData.shading_colour.a);
                material.SurfaceBackgroundPatternColor = new Color(graphicData.background_colour.r, graphicData.background_colour.g, graphicData.background_colour.b);
                material.SurfaceForegroundPatternColor = new Color(graphicData.foreground_colour.r, graphicData.foreground_colour.g, graphicData.foreground_colour.b);
                material.CutBackgroundPatternColor = new Color(graphicData.background_cut_colour.r, graphicData.background_cut_colour.g, graphicData.background_cut_colour.b);
                material.CutForegroundPatternColor = new Color(graphicData.foreground_cut_colour.r, graphicData.foreground_cut_colour.g, graphicData.foreground_cut_colour.b);

                // Each of the four pattern slots follows the same rule. A resolved pattern is
                // assigned to the slot. When the source gives none and the slot already holds a
                // pattern, that fill pattern element is deleted from the document itself, not just
                // unassigned.
                if (background_pattern != null)
                {
                    material.SurfaceBackgroundPatternId = background_pattern.Id;
                }
                if (background_pattern == null && material.SurfaceBackgroundPatternId != ElementId.InvalidElementId)
                {
                    revitDocument.Delete(material.SurfaceBackgroundPatternId);
                }

                if (foreground_pattern != null)
                {
                    material.SurfaceForegroundPatternId = foreground_pattern.Id;
                }
                if (foreground_pattern == null && material.SurfaceForegroundPatternId != ElementId.InvalidElementId)
                {
                    revitDocument.Delete(material.SurfaceForegroundPatternId);
                }
                if (background_cut_pattern != null)
                {
                    material.CutBackgroundPatternId = background_cut_pattern.Id;
                }
                if (background_cut_pattern == null && material.CutBackgroundPatternId != ElementId.InvalidElementId)
                {
                    revitDocument.Delete(material.CutBackgroundPatternId);
                }

                if (foreground_cut_pattern != null)
                {
                    material.CutForegroundPatternId = foreground_cut_pattern.Id;
                }
                if (foreground_cut_pattern == null && material.CutForegroundPatternId != ElementId.InvalidElementId)
                {
                    revitDocument.Delete(material.CutForegroundPatternId);
                }
                response = true;
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Picks the appearance tab from the upper-cased material_type. For a type that is neither
        /// plastic nor generic, it returns false and leaves the appearance unchanged. The
        /// appearance element is looked up by the tab's name, so materials whose articles share
        /// that name share one element and all see the edits made here.
        /// </summary>
        public bool SetMaterialAppearanceAssetData(UIApplication uiapp, Material material, Article article)
        {
            bool response = false;

            String schemaType = article.material_type.ToUpper();
            dynamic appearanceData = getAppearanceData(article, schemaType);
            if (appearanceData == null)
            {
                return response;
            }

            try
            {
                // Library template, used only when no element of this name exists yet. The
                // variable is later reassigned to the editable copy returned by the edit scope.
                Asset materialAssetToEdit = GetAssetForEdite(schemaType);

                //Necessary: make AppearanceAssetElement to apply on material
                AppearanceAssetElement appearanceAsset = AppearanceAssetElement.GetAppearanceAssetElementByName(revitDocument, appearanceData.name);

                if (appearanceAsset == null)
                {
                    // Regenerate brings the document up to date after the new element is created,
                    // before the material is pointed at it and the edit scope opens it.
                    appearanceAsset = AppearanceAssetElement.Create(revitDocument, appearanceData.name, materialAssetToEdit);
                    revitDocument.Regenerate();
                }
                material.AppearanceAssetId = appearanceAsset.Id;

                // All asset edits go to the copy returned by Start and reach the document only on
                // Commit. The using block disposes the scope even when an exception escapes before
                // Commit.
                using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(revitDocument))
                {
                    materialAssetToEdit = editScope.Start(appearanceAsset.Id);

                    // appearanceData is dynamic, so description, keywords and the other fields
                    // read through it are bound at run time against whichever tab type was picked.
                    if (appearanceData.description != null && appearanceData.description != "")
                    {
                        AssetPropertyString descriptionProperty = materialAssetToEdit.FindByName("description") as AssetPropertyString;
                        descriptionProperty.Value = appearanceData.description;
                    }

                    if (appearanceData.keywords != null && appearanceData.keywords != "")
                    {
                        AssetPropertyString keywordProperty = materialAssetToEdit.FindByName("keyword") as AssetPropertyString;
                        keywordProperty.Value = appearanceData.keywords;
                    }

                    if (schemaType == Constants.Constants.PLASTIC_TYPE)
                    {
                        PlasticMaterialAppearanceTab plasticData = article.plastic_appearance;

                        if (plasticData.colour != null)
                        {
                            AssetPropertyDoubleArray4d assetColor = materialAssetToEdit.FindByName("plasticvinyl_color") as AssetPropertyDoubleArray4d;
                            assetColor.SetValueAsColor(new Color(plasticData.colour.r, plasticData.colour.g, plasticData.colour.b));
                        }

                        AssetPropertyInteger type = materialAssetToEdit.FindByName("plasticvinyl_type") as AssetPropertyInteger;
                        // Type and finish go through the same mapping. For example, type "vinyl"
                        // gives 2, finish "glossy" gives 1, and anything unrecognised gives 0.
                        type.Value = MapPlasticAssetValues(plasticData.type);

                        AssetPropertyInteger application = materialAssetToEdit.FindByName("plasticvinyl_application") as AssetPropertyInteger;
                        application.Value = MapPlasticAssetValues(plasticData.finish);

                        AssetPropertyReference bumpMap = materialAssetToEdit.FindByName("plasticvinyl_bump_map") as AssetPropertyReference;
                        AssetPropertyDouble bumpAmount = materialAssetToEdit.FindByName("plasticvinyl_bump_amount") as AssetPropertyDouble;
                        // A new bump image is applied only when the asset already has a bitmap
                        // connected to the bump slot; this branch never adds one. Templates chosen
                        // by GetAssetForEdite for plastic always have a connection on this slot.
                        var finishBumpMapConnectedAsset = bumpMap.GetSingleConnectedAsset();
                        if (finishBumpMapConnectedAsset != null && plasticData.image_finish_bumps != null)
                        {
                            SetBumpMapImage(material, plasticData.image_finish_bumps, Constants.Constants.IMAGE_FINISH, finishBumpMapConnectedAsset);
                        }

                        if (plasticData.amount_finish_bumps != null)
                        {
                            // Amounts are parsed with the invariant culture, so "0.3" is 0.3.
                            // Unlike the generic branch, they are not divided by 100.
                            bumpAmount.Value = Double.Parse(plasticData.amount_finish_bumps, CultureInfo.InvariantCulture);
                        }

                        AssetPropertyReference patternMap = materialAssetToEdit.FindByName("plasticvinyl_pattern_map") as AssetPropertyReference;
                        AssetPropertyDouble patternAmount = materialAssetToEdit.FindByName("plasticvinyl_pattern_amount") as AssetPropertyDouble;
                        var patternMapConnectedAsset = patternMap.GetSingleConnectedAsset();
                        if (patternMapConnectedAsset != null && plasticData.image_relief_pattern != null)
                        {
                            SetBumpMapImage(material, plasticData.image_relief_pattern, Constants.Constants.IMAGE_RELIEF, patternMapConnectedAsset);
                        }
                        if (plasticData.amount_relief_pattern != null)
                        {
                            patternAmount.Value = Double.Parse(plasticData.amount_relief_pattern, CultureInfo.InvariantCulture);
                        }

                        // When the article has no image, the existing bitmap path is blanked so
                        // that an image from an earlier update does not linger.
                        if (plasticData.image_finish_bumps == null && finishBumpMapConnectedAsset != null)
                        {
                            AssetPropertyString bitmap = finishBumpMapConnectedAsset.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString;
                            bitmap.Value = string.Empty;
                        }

                        if (plasticData.image_relief_pattern == null && patternMapConnectedAsset != null)
                        {
                            AssetPropertyString bitmap = patternMapConnectedAsset.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString;
                            bitmap.Value = string.Empty;
                        }
                    }
                    else if (schemaType == Constants.Constants.GENERIC_TYPE)
                    {
                        // Scale-like generic values arrive as percentages and are divided by 100,
                        // so glossiness "80" becomes 0.8.
                        GenericMaterialAppearanceTab genericData = article.generic_appearance;

                        AssetPropertyDouble assetImageFade = materialAssetToEdit.FindByName("generic_diffuse_image_fade") as AssetPropertyDouble;
                        AssetPropertyDouble assetGlossienss = materialAssetToEdit.FindByName("generic_glossiness") as AssetPropertyDouble;
                        AssetPropertyBoolean assetIsMetal = materialAssetToEdit.FindByName("generic_is_metal") as AssetPropertyBoolean;

                        assetImageFade.Value = mappingGenericAssetScaleValues(genericData.generic_image_fade);
                        assetGlossienss.Value = mappingGenericAssetScaleValues(genericData.glossiness);
                        // Only the exact lowercase string "metalic" turns metal highlights on.
                        // Every other value, null included, turns them off.
                        if (genericData.highlights == "metalic")
                        {
                            assetIsMetal.Value = true;
                        }
                        else
                        {
                            assetIsMetal.Value = false;
                        }

                        AssetPropertyDoubleArray4d assetColor = materialAssetToEdit.FindByName("generic_diffuse") as AssetPropertyDoubleArray4d;
                        AssetPropertyDoubleArray4d bumpMap = materialAssetToEdit.FindByName("generic_bump_map") as AssetPropertyDoubleArray4d;

                        if (genericData.generic_colour != null)
                        {
                            assetColor.SetValueAsColor(new Color(genericData.generic_colour.r, genericData.generic_colour.g, genericData.generic_colour.b));
                        }

                        // Makes sure the diffuse colour has a UnifiedBitmap texture, adding an
                        // empty one when none is connected, so an image path can later be written
                        // into it.
                        var assetColorTextureConnectetdAsset = assetColor.GetSingleConnectedAsset();
                        if (assetColorTextureConnectetdAsset == null)
                        {
                            assetColor.AddConnectedAsset("UnifiedBitmap");
                            assetColorTextureConnectetdAsset = assetColor.GetSingleConnectedAsset();
                        }

                        // A bump slot with no texture receives a copy of the diffuse texture. The
                        // copy is taken before the Invert and link flags below are set, so it
                        // carries the diffuse texture's settings as they stood at this point.
                        if (bumpMap.GetSingleConnectedAsset() == null)
                        {
                            bumpMap.AddCopyAsConnectedAsset(assetColorTextureConnectetdAsset);
                        }

                        if (assetColorTextureConnectetdAsset != null)
                        {
                            // Invert and linked texture transforms are set only when the texture
                            // exposes those properties.
                            AssetPropertyBoolean invert = assetColorTextureConnectetdAsset.FindByName("unifiedbitmap_Invert") as AssetPropertyBoolean;
                            if (invert != null)
                            {
                                invert.Value = true;
                            }

                            AssetPropertyBoolean linkTextureTransforms = assetColorTextureConnectetdAsset.FindByName("texture_LinkTextureTransforms") as AssetPropertyBoolean;
                            if (linkTextureTransforms != null)
                            {
                                linkTextureTransforms.Value = true;
                            }

                            if (genericData.generic_image != null)
                            {
                                SetBumpMapImage(material, genericData.generic_image, Constants.Constants.IMAGE_GENERIC, assetColorTextureConnectetdAsset);
                            }

                        }

                        // Reflectivity, transparency, translucency and bump amount go through the
                        // percentage scaling. Refraction index, luminance and colour temperature
                        // are converted as plain numbers, so refraction "1.5" stays 1.5.
                        AssetPropertyDouble directAmount = materialAssetToEdit.FindByName("generic_reflectivity_at_0deg") as AssetPropertyDouble;
                        AssetPropertyDouble obliqueAmout = materialAssetToEdit.FindByName("generic_reflectivity_at_90deg") as AssetPropertyDouble;
                        if (directAmount != null & genericData.direct != null)
                        {
                            directAmount.Value = mappingGenericAssetScaleValues(genericData.direct);
                        }

                        if (obliqueAmout != null & genericData.oblique != null)
                        {
                            obliqueAmout.Value = mappingGenericAssetScaleValues(genericData.oblique);
                        }

                        AssetPropertyDouble transparency_amount = materialAssetToEdit.FindByName("generic_transparency") as AssetPropertyDouble;
                        AssetPropertyDouble transparency_image_fade = materialAssetToEdit.FindByName("generic_transparency_image_fade") as AssetPropertyDouble;
                        AssetPropertyDouble translucency = materialAssetToEdit.FindByName("generic_refraction_translucency_weight") as AssetPropertyDouble;
                        AssetPropertyDouble refraction = materialAssetToEdit.FindByName("generic_refraction_index") as AssetPropertyDouble;
                        AssetPropertyInteger glossy_samples = materialAssetToEdit.FindByName("generic_refraction_glossy_samples") as AssetPropertyInteger;

                        if (transparency_amount != null & genericData.transparency_amount != null)
                        {
                            transparency_amount.Value = mappingGenericAssetScaleValues(genericData.transparency_amount);
                        }

                        if (transparency_image_fade != null & genericData.transparency_image_fade != null)
                        {
                            transparency_image_fade.Value = mappingGenericAssetScaleValues(genericData.transparency_image_fade);
                        }

                        if (translucency != null & genericData.translucency != null)
                        {
                            translucency.Value = mappingGenericAssetScaleValues(genericData.translucency);
                        }

                        if (refraction != null & appearanceData.refraction != null)
                        {
                            // In this branch appearanceData refers to the same generic tab, so
                            // refraction comes from that tab.
                            refraction.Value = Convert.ToDouble(appearanceData.refraction, CultureInfo.InvariantCulture);
                        }

                        AssetPropertyDoubleArray4d self_illum_filter_map = materialAssetToEdit.FindByName("generic_self_illum_filter_map") as AssetPropertyDoubleArray4d;
                        AssetPropertyDouble luminance = materialAssetToEdit.FindByName("generic_self_illum_luminance") as AssetPropertyDouble;
                        AssetPropertyDouble color_temperature = materialAssetToEdit.FindByName("generic_self_illum_color_temperature") as AssetPropertyDouble;
                        if (self_illum_filter_map != null & genericData.self_illumination_colour != null)
                        {
                            self_illum_filter_map.SetValueAsColor(new Color(genericData.self_illumination_colour.r, genericData.self_illumination_colour.g, genericData.self_illumination_colour.b));
                        }
                        if (luminance != null & genericData.luminance != null)
                        {
                            luminance.Value = Convert.ToDouble(genericData.luminance, CultureInfo.InvariantCulture);
                        }

                        if (color_temperature != null & genericData.color_temperature != null)
                        {
                            color_temperature.Value = Convert.ToDouble(genericData.color_temperature, CultureInfo.InvariantCulture);
                        }

                        AssetPropertyDouble bump_amount = materialAssetToEdit.FindByName("generic_bump_amount") as AssetPropertyDouble;

                        if (bump_amount != null & appearanceData.bump_amount != null)
                        {
                            bump_amount.Value = mappingGenericAssetScaleValues(appearanceData.bump_amount);
                        }

                        // The bump texture is read back after the possible copy above. It is
                        // therefore either the asset's own bump bitmap or the copy of the diffuse
                        // texture, and the downloaded image is written into it.
                        Asset bumpMapAsset = bumpMap.GetSingleConnectedAsset();
                        if (genericData.bump_image != null)
                        {

                            SetBumpMapImage(material, genericData.bump_image, Constants.Constants.IMAGE_G_BUMP, bumpMapAsset);
                            SetBumpMapImage(material, genericData.bump_image, Constants.Constants.IMAGE_G_BUMP, bumpMapAsset);
                        }

                        // When both the tint property and a tint colour are present, the tint
                        // toggle is switched on if it is off, and then the colour is set.
                        AssetPropertyDoubleArray4d tint_color = materialAssetToEdit.FindByName("common_Tint_color") as AssetPropertyDoubleArray4d;
                        if (tint_color != null && appearanceData.colour_tint != null)
                        {
                            AssetPropertyBoolean tintToggle = materialAssetToEdit.FindByName("common_Tint_toggle") as AssetPropertyBoolean;
                            if (tintToggle != null && !tintToggle.Value)
                            {
                                tintToggle.Value = true;
                            }
                            tint_color.SetValueAsColor(new Color(genericData.colour_tint.r, genericData.colour_tint.g, genericData.colour_tint.b));
                        }
                    }
                    // Commit writes every change made through materialAssetToEdit into the
                    // appearance element.
                    editScope.Commit(true);
                }

                response = true;
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Replaces the material's structural asset with a new Basic-class asset named after the
        /// tab. Any property set element with the same name is deleted first, which frees the name
        /// for the new element. The search covers all property sets, so a thermal asset with that
        /// name is removed as well.
        /// </summary>
        public bool SetMaterialPhysicalData(Material material, MaterialPhysicalTab physicalTab)
        {
            bool response = false;
            if (physicalTab == null)
            {
                return response;
            }

            try
            {
                ForgeTypeId KgPerVolume = UnitTypeId.KilogramsPerCubicMeter;

                // Get existing structAsset
                var structAsset = _elementCollector.GetElementOfType(revitDocument, typeof(PropertySetElement)).Where(e => e.Name == physicalTab.name).FirstOrDefault() as PropertySetElement;

                if (structAsset != null)
                {
                    revitDocument.Delete(structAsset.Id);
                }


                StructuralAsset structuralAssetClass = new StructuralAsset(physicalTab.name, StructuralAssetClass.Basic);
                
                    // Density arrives in kg/m³ and is converted to Revit's internal units. For
                    // example, 7850 kg/m³ becomes about 222.3 kg/ft³.
                    structuralAssetClass.Density = UnitUtils.ConvertToInternalUnits(physicalTab.density, KgPerVolume);
                    structuralAssetClass.SubClass = "Sub Class";
                
                structAsset = PropertySetElement.Create(revitDocument, structuralAssetClass);
                // Source URL, source and description are written unconditionally, so empty values
                // in the tab clear them.
                var sourceUrl = structAsset.get_Parameter(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE_URL);
                sourceUrl.Set(physicalTab.source_url);
                var source = structAsset.get_Parameter(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE);
                source.Set(physicalTab.source);
                var description = structAsset.get_Parameter(BuiltInParameter.PROPERTY_SET_DESCRIPTION);
                description.Set(physicalTab.description);

                //Assign StructAsset to Material
                material.StructuralAssetId = structAsset.Id;
                response = true;
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Follows the same steps as the structural case: any same-named property set is deleted,
        /// then a new thermal asset is created and assigned. The material type is always Solid
        /// because the mapper receives a fixed string. An unknown or null behaviour falls back to
        /// isotropic.
        /// </summary>
        public bool SetMaterialThermalData(Material material, MaterialThermalTab thermalTab)
        {
            bool response = false;
            if (thermalTab == null)
            {
                return response;
            }

            try
            {
                // Get existing thermalAsset
                var thermalAsset = _elementCollector.GetElementOfType(revitDocument, typeof(PropertySetElement)).Where(e => e.Name == thermalTab.name).FirstOrDefault() as PropertySetElement;

                if (thermalAsset != null)
                {
                    revitDocument.Delete(thermalAsset.Id);
                }

                ForgeTypeId KgPerVolume = UnitTypeId.KilogramsPerCubicMeter;

                PropertySetElement thermalAssetProperty = null;
                // Each value is converted into internal units from the unit named here.
                // Permeability is in grains per hour per square foot per inch of mercury.
                // Conductivity is in BTU per hour-foot-°F, specific heat in BTU per pound-°F and
                // density in kg/m³. Emissivity has no unit and is set as given.
                ThermalAsset thermalAssetClass = new ThermalAsset(thermalTab.name, MapThermalMaterialType("Solid"))
                {
                    TransmitsLight = false,
                    Permeability = UnitUtils.ConvertToInternalUnits(thermalTab.permeability, UnitTypeId.GrainsPerHourSquareFootInchMercury),
                    Density = UnitUtils.ConvertToInternalUnits(thermalTab.density, KgPerVolume),
                    Behavior = MapThermalMaterialBehavior(thermalTab.behavior),
                    ThermalConductivity = UnitUtils.ConvertToInternalUnits(thermalTab.termal_conductivity, UnitTypeId.BritishThermalUnitsPerHourFootDegreeFahrenheit),
                    Emissivity = thermalTab.emissivity,
                    SpecificHeat = UnitUtils.ConvertToInternalUnits(thermalTab.specific_heat, UnitTypeId.BritishThermalUnitsPerPoundDegreeFahrenheit),
                };

                if (thermalAssetProperty == null)
                {
                    thermalAssetProperty = PropertySetElement.Create(revitDocument, thermalAssetClass);
                }

                var sourceUrl = thermalAssetProperty.get_Parameter(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE_URL);
                sourceUrl.Set(thermalTab.source_url);
                var source = thermalAssetProperty.get_Parameter(BuiltInParameter.MATERIAL_ASSET_PARAM_SOURCE);
                source.Set(thermalTab.source);
                var description = thermalAssetProperty.get_Parameter(BuiltInParameter.PROPERTY_SET_DESCRIPTION);
                description.Set(thermalTab.description);

                //Assign ThermalAsset to Material
                material.ThermalAssetId = thermalAssetProperty.Id;
                response = true;
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }

        /// <summary>
        /// Returns null when there is no pattern or it has no grid rows, which
        /// SetMaterialGraphicData treats as no pattern. An existing pattern is reused only when it
        /// is found by name and type and its upper-cased target equals the requested type. A type
        /// other than model or drafting therefore never matches, so a new pattern is built from the
        /// rows on every call.
        /// </summary>
        public FillPatternElement? CreateFillPattern(GraphicsPattern graphicsPattern)
        {
            if (graphicsPattern == null || graphicsPattern.fillgridrows.Count == 0)
            {
                return null;
            }

            FillPatternElement returnFill = _elementCollector.GetFillPatternByName(revitDocument, graphicsPattern.name, graphicsPattern.type.ToUpper());
            if (returnFill != null && returnFill.GetFillPattern().Target.ToString().ToUpper() == graphicsPattern.type.ToUpper())
            {
                return returnFill;
            }
            else
            {
                Dictionary<int, List<string>> mainRowDataCollection = new Dictionary<int, List<string>>();
                Pattern allPattern = new Pattern();
                allPattern.Name = graphicsPattern.name;
                allPattern.Type = graphicsPattern.type;
                for (int i = 0; i < graphicsPattern.fillgridrows.Count(); i++)
                {
                    // Each row is a comma-separated list with empty entries dropped. So "45,,0"
                    // yields two fields, and the second is read as origin x rather than y.
                    List<string> dataStringRow = graphicsPattern.fillgridrows[i].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
                    mainRowDataCollection[i] = dataStringRow;
                }
                foreach (var row in mainRowDataCollection)
                {
                    FillPatternAttributes temporatyAttributes = new FillPatternAttributes();
                    int counter = 0;
                    // The angle is read in the document's display unit for angles. With degrees,
                    // "45" becomes π/4, about 0.785 radians, internally.
                    ForgeTypeId areaAngle = revitDocument.GetUnits().GetFormatOptions(SpecTypeId.Angle).GetUnitTypeId();
                    // Lengths default to inches. Only the units value "MM", in any case, switches
                    // to millimetres, so "cm" is read as inches.
                    ForgeTypeId areaInchMilimeters = UnitTypeId.Inches;


                    //Get the Grid Area for selected measuriment
                    if (graphicsPattern.units.ToUpper() == "MM")
                    {
                        areaInchMilimeters = UnitTypeId.Millimeters;
                    }

                    foreach (string value in row.Value)
                    {
                        if (counter == 0)
                        {
                            temporatyAttributes.angle = UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaAngle);
                        }
                        if (counter == 1)
                        {
                            temporatyAttributes.x = UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaInchMilimeters);
                        }
                        if (counter == 2)
                        {
                            temporatyAttributes.y = UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaInchMilimeters);
                        }
                        if (counter == 3)
                        {
                            temporatyAttributes.shift = UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaInchMilimeters);
                        }
                        if (counter == 4)
                        {
                            temporatyAttributes.offset = UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaInchMilimeters);

                        }
                        if (counter == 5)
                        {
                            temporatyAttributes.space = Math.Abs(UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaInchMilimeters));
                        }
                        if (counter == 6)
                        {
                            temporatyAttributes.dash = Math.Abs(UnitUtils.ConvertToInternalUnits(double.Parse(value, CultureInfo.InvariantCulture), areaInchMilimeters));
                        }
                        counter++;
                    }
                    allPattern.Attributes.Add(temporatyAttributes);
                }
                // Any type other than "MODEL", compared case-insensitively, produces a drafting
                // pattern.
                FillPatternTarget fillPatternTarget = FillPatternTarget.Drafting;
                if (allPattern.Type.ToUpper() == "MODEL")
                {
                    fillPatternTarget = FillPatternTarget.Model;
                }

                FillPattern fillPattern = new FillPattern(allPattern.Name, fillPatternTarget, FillPatternHostOrientation.ToHost);
                List<FillGrid> gridArray = new List<FillGrid>();
                foreach (var att in allPattern.Attributes)
                {
                    // A row with both space and dash equal to zero becomes a grid of continuous
                    // lines. Otherwise its segments are [space, dash], in that order.
                    if (att.space != 0 || att.dash != 0)
                    {
                        gridArray.Add(CreateGrid(new UV(att.x, att.y), att.offset, att.angle, att.shift, att.space, att.dash));
                    }
                    else
                    {
                        gridArray.Add(CreateGrid(new UV(att.x, att.y), att.offset, att.angle, att.shift));
                    }
                }
                fillPattern.SetFillGrids(gridArray);
                returnFill = FillPatternElement.Create(revitDocument, fillPattern);
                return returnFill;
            }
        }

        /// <summary>
        /// Returns the plastic or generic tab for the upper-cased type, or null for any other type.
        /// The dynamic return type lets the caller read the fields both tab types share.
        /// </summary>
        private dynamic getAppearanceData(Article article, String schemType)
        {
            dynamic appearanceData = null;
            if (Constants.Constants.PLASTIC_TYPE == schemType)
            {
                appearanceData = article.plastic_appearance;
            }
            else if (Constants.Constants.GENERIC_TYPE == schemType)
            {
                appearanceData = article.generic_appearance;
            }
            return appearanceData;
        }

        /// <summary>
        /// Downloads the image into the download folder as "&lt;material
        /// name&gt;_&lt;type&gt;&lt;extension&gt;", with characters not allowed in file names
        /// replaced. For example, material "Oak" and a path ending in "grain.jpg" give
        /// "Oak_&lt;type&gt;.jpg". Nothing changes when the download fails, and the bitmap path is
        /// set only when Revit accepts it as a valid value.
        /// </summary>
        private void SetBumpMapImage(Material material, String downloadPath, String type, Asset finishBumpMapConnectedAsset)
        {
            AssetPropertyString unifiedBitmap = finishBumpMapConnectedAsset.FindByName("unifiedbitmap_Bitmap") as AssetPropertyString;

            string fileExtension = Path.GetExtension(downloadPath);
            var fileName = ToFileName($"{material.Name}_{type}{fileExtension}");
            var filePath = $"{Constants.Constants.DOWNLOAD_FOLEDER}\\{fileName}";

            if (!_httpRequest.DownloadFile(downloadPath, filePath)) return;

            if (unifiedBitmap.IsValidValue(filePath))
            {
                unifiedBitmap.Value = filePath;
            }
        }

        /// <summary>
        /// Replaces every character not allowed in file names with '_', so "A/B" becomes "A_B". The
        /// reserved names "." and ".." become "_" and "__".
        /// </summary>
        private static string ToFileName(string name)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            string fileName = new string(name.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
            return fileName == "." || fileName == ".." ? fileName.Replace('.', '_') : fileName;
        }

        /// <summary>
        /// Reads a percentage with the invariant culture and scales it linearly by 0.01, so "75"
        /// gives 0.75 and "12.5" gives 0.125. A null string converts to 0.
        /// </summary>
        private static double mappingGenericAssetScaleValues(String number)
        {
            double numberToConvert = Convert.ToDouble(number, CultureInfo.InvariantCulture);
            double upScaling = 0.01;
            double result = numberToConvert * upScaling;//linear scale
            return result;
        }

        /// <summary>
        /// Matches case-insensitively: "orthotropic" gives Orthotropic and "TransverseIsotropic"
        /// gives TransverseIsotropic. Null and any other text give Isotropic.
        /// </summary>
        private StructuralBehavior MapThermalMaterialBehavior(string valueToMap)
        {
            if (valueToMap == null)
            {
                return StructuralBehavior.Isotropic; // or any other default value
            }

            switch (valueToMap.ToUpper())
            {
                case "ORTHOTROPIC":
                    return StructuralBehavior.Orthotropic;
                case "TRANSVERSEISOTROPIC":
                    return StructuralBehavior.TransverseIsotropic;
                default:
                    return StructuralBehavior.Isotropic;
            }
        }
        /// <summary>
        /// Maps case-insensitively to ThermalMaterialType, with unknown text giving Undefined.
        /// Unlike the behaviour mapper, it has no null check; its only caller here passes "Solid".
        /// </summary>
        private ThermalMaterialType MapThermalMaterialType(string valueToMap)
        {
            switch (valueToMap.ToUpper())
            {
                case "UNDEFINED":
                    return ThermalMaterialType.Undefined;
                case "GAS":
                    return ThermalMaterialType.Gas;
                case "LIQUID":
                    return ThermalMaterialType.Liquid;
                case "SOLID":
                    return ThermalMaterialType.Solid;
                default:
                    return ThermalMaterialType.Undefined;
            }
        }

        /// <summary>
        /// Matches case-sensitively and serves both the plastic type and the finish field.
        /// "plastic_transparent" and "glossy" give 1, "vinyl" and "matte" give 2, and anything
        /// else, null included, gives 0.
        /// </summary>
        private int MapPlasticAssetValues(string valueToMap)
        {
            var mappedValue = 0;
            if (valueToMap == "plastic_transparent" || valueToMap == "glossy")
            {
                mappedValue = 1;
            }
            else if (valueToMap == "vinyl" || valueToMap == "matte")
            {
                mappedValue = 2;
            }
            return mappedValue;
        }

        /// <summary>
        /// Returns the first library asset with a connected property named plasticvinyl_bump_map
        /// for plastic, or generic_diffuse for generic. Assets are searched in list order and their
        /// properties by index. Properties with nothing connected are skipped, so an asset without
        /// a texture on that slot is never chosen. Returns null when no asset qualifies or the type
        /// is neither plastic nor generic.
        /// </summary>
        private Asset GetAssetForEdite(String schemType)
        {
            Asset materialAssetEditable = null;

            foreach (Asset item in _allAssets)
            {
                bool foundItem = false;
                for (int i = 0; i < item.Size; i++)
                {
                    AssetProperty singleProperty = item[i];
                    if (singleProperty.NumberOfConnectedProperties < 1)
                        continue;

                    if (singleProperty.Name == "plasticvinyl_bump_map" && schemType == Constants.Constants.PLASTIC_TYPE)
                    {
                        materialAssetEditable = item;
                        foundItem = true;
                        break;
                    }
                    else if (singleProperty.Name == "generic_diffuse" && schemType == Constants.Constants.GENERIC_TYPE)
                    {
                        materialAssetEditable = item;
                        foundItem = true;
                        break;
                    }
                }
                // The inner break only leaves the property loop; this flag stops the outer scan at
                // the first matching asset.
                if (foundItem)
                    break;
            }

            return materialAssetEditable;
        }

        /// <summary>
        /// Turns an alpha of 0–255 into Revit's transparency percentage, where fully opaque is 0.
        /// Alpha is rounded to a whole percent and subtracted from 100: 255 gives 100% and so 0,
        /// 128 gives 50.2, rounded to 50, and so 50, and 0 gives 100. Math.Abs keeps the result
        /// non-negative.
        /// </summary>
        private int TransparencyMapping(int numberToMap)
        {
            double procentages = Math.Round(((double)numberToMap / 255) * 100);
            int intPercentages = (int)Math.Round((procentages / 100) * 100);
            int mappedValue = Math.Abs(intPercentages - 100);
            return mappedValue;
        }

        /// <summary>
        /// Builds one grid line family from origin, offset, angle and shift. Passing no segments
        /// leaves the list empty, which gives continuous lines; any segments are passed on in the
        /// order given.
        /// </summary>
        private FillGrid CreateGrid(UV origin, double offset, double angle, double shift, params double[] segments)
        {
            FillGrid fillGrid = new FillGrid();
            fillGrid.Origin = origin;
            fillGrid.Offset = offset;
            fillGrid.Angle = angle;
            fillGrid.Shift = shift;

            List<double> fillGridList = new List<double>();
            foreach (var item in segments)
            {
                fillGridList.Add(item);
            }
            fillGrid.SetSegments(fillGridList);
            return fillGrid;
        }

        /// <summary>
        /// Writes a string through LookupParameter, which returns the first parameter of that name.
        /// A missing parameter is skipped without error, while exceptions from Set propagate to the
        /// caller.
        /// </summary>
        public void SetPropertieValue(Material currentMaterial, string name, string propertyValue)
        {
            try
            {

                Parameter parameter = currentMaterial.LookupParameter(name);

                if (parameter != null)
                {
                    parameter.Set(propertyValue);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Renames through the Name setter. Any exception the setter raises reaches
        /// UpdateMaterial's caller unchanged, and true is returned only after a successful set.
        /// </summary>
        private bool UpdateMaterialName(Material material, String name)
        {
            bool response = false;
            try
            {
                material.Name = name;
                response = true;
            }
            catch (Exception)
            {
                throw;
            }
            return response;
        }
    }
}
