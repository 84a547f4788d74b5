using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.Models;
using GalreRo.SharedParameterManager.Interfaces;
using System.Collections.Generic;

namespace GalreRo.RevitDBManager.Interfaces
{
    /// <summary>
    /// Interface for managing materials in Revit.
    /// </summary>
    public interface IMaterialsManager
    {
        /// <summary>
        /// Finds a material by its name.
        /// </summary>
        /// <param name="name">The name of the material.</param>
        /// <returns>The found material.</returns>
        Material Find(string name);

        /// <summary>
        /// Sets the dependencies for the materials manager.
        /// </summary>
        /// <param name="app">The UI application.</param>
        /// <param name="typeSharedParameterManager">The shared parameter manager for types.</param>
        /// <param name="elementCollector">The element collector.</param>
        void SetDependencies
        (
            UIApplication app,
            ITypeSharedParameterManager typeSharedParameterManager,
            IElementCollector elementCollector
        );

        /// <summary>
        /// Checks if a material with the specified name exists.
        /// </summary>
        /// <param name="name">The name of the material.</param>
        /// <returns>True if the material exists, otherwise false.</returns>
        bool MaterialExists(string name);

        /// <summary>
        /// Creates a new material in Revit.
        /// </summary>
        /// <param name="name">The name of the new material.</param>
        /// <returns>The created Revit material.</returns>
        Material Create(string name);

        /// <summary>
        /// Finds or creates a material with the specified name in the given document.
        /// </summary>
        /// <param name="document">The Revit document.</param>
        /// <param name="name">The name of the material.</param>
        /// <returns>The found or created material.</returns>
        Material FindOrCreate(Document document, string name);

        /// <summary>
        /// Gets all articles from a JSON file.
        /// </summary>
        /// <param name="materials">The list of materials products.</param>
        /// <returns>A dictionary of article trade names and their corresponding articles.</returns>
        Dictionary<string, Article> GetAllArticleslsFromJson(List<MaterialProduct> materials);

        /// <summary>
        /// Gets the material product by GUID.
        /// </summary>
        /// <param name="materials">The list of material products.</param>
        /// <param name="guuid">The GUID to search for.</param>
        /// <returns>The material product with the specified GUID.</returns>
        MaterialProduct GetMaterialByGUUID(List<MaterialProduct> materials, string guuid);

        /// <summary>
        /// Updates a material with the specified material and article.
        /// </summary>
        /// <param name="materila">The material to update.</param>
        /// <param name="article">The article containing the updated information.</param>
        /// <returns>True if the material is successfully updated; otherwise, false.</returns>
        bool UpdateMaterial(Material materila, Article article);

        /// <summary>
        /// Creates material properties based on the given material and article.
        /// </summary>
        /// <param name="material">The material to set the properties for.</param>
        /// <param name="article">The article containing the data for the material properties.</param>
        /// <returns>True if the material properties are successfully created; otherwise, false.</returns>
        bool CreateMaterialProperties(Material material, Article article);

        /// <summary>
        /// Sets the material properties for the specified material based on the provided article data.
        /// </summary>
        /// <param name="article">The article containing the material properties.</param>
        /// <param name="currentMaterial">The material to set the properties for.</param>
        /// <returns>True if the material properties are successfully set; otherwise, false.</returns>
        bool SetMaterialProperties(Article article, Material currentMaterial);

        /// <summary>
        /// Sets the material identity data for a given material.
        /// </summary>
        /// <param name="material">The material to set the identity data for.</param>
        /// <param name="identityData">The identity data to be set.</param>
        /// <returns>True if the identity data is successfully set; otherwise, false.</returns>
        bool SetMaterialIdentityData(Material material, MaterialIdentityTab identityData);

        /// <summary>
        /// Sets the graphic data for a material.
        /// </summary>
        /// <param name="material">The material to set the graphic data for.</param>
        /// <param name="graphicData">The graphic data to be set.</param>
        /// <returns>True if the graphic data is successfully set; otherwise, false.</returns>
        bool SetMaterialGraphicData(Material material, MaterialGraphicTab graphicData);

        /// <summary>
        /// Sets the material appearance asset data for a given material.
        /// </summary>
        /// <param name="uiapp">The UI application.</param>
        /// <param name="material">The material to set the appearance asset for.</param>
        /// <param name="article">The article containing the material's advanced asset parameters and root asset name.</param>
        /// <returns>True if the appearance asset data was successfully set; otherwise, false.</returns>
        bool SetMaterialAppearanceAssetData(UIApplication uiapp, Material material, Article article);

        /// <summary>
        /// Sets the physical data for a material.
        /// </summary>
        /// <param name="material">The material to set the data for.</param>
        /// <param name="physicalTab">The physical data to be set.</param>
        /// <returns>True if the data was set successfully; otherwise, false.</returns>
        bool SetMaterialPhysicalData(Material material, MaterialPhysicalTab physicalTab);

        /// <summary>
        /// Sets the thermal data for a material.
        /// </summary>
        /// <param name="material">The material to set the thermal data for.</param>
        /// <param name="thermalTab">The thermal data to be set.</param>
        /// <returns>True if the thermal data is successfully set; otherwise, false.</returns>
        bool SetMaterialThermalData(Material material, MaterialThermalTab thermalTab);

        /// <summary>
        /// Creates a new fill pattern element from the given graphics pattern.
        /// </summary>
        /// <param name="graphicsPattern">Graph pattern that get stored</param>
        /// <returns>The newly created fill pattern on success, null otherwise.</returns>
        FillPatternElement CreateFillPattern(GraphicsPattern graphicsPattern);

        /// <summary>
        /// Sets one named property on the given material from a text value. Unlike the other
        /// setters on this interface, it returns nothing, so a caller cannot tell from the call
        /// whether the property was found or the value was accepted. The value always arrives as a
        /// string, whatever the property's own type, so any conversion to the stored form is left
        /// to the implementation.
        /// </summary>
        void SetPropertieValue(Material currentMaterial, string name, string propertyValue);
    }
}
