using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Export.CustomGeometryExport.Interfaces;
using GalreRo.Models;
using System.Collections.Generic;

namespace GalreRo.SharedParameterManager.Interfaces
{
    /// <summary>
    /// Interface for managing shared parameters of element types.
    /// </summary>
    public interface ITypeSharedParameterManager
    {
        /// <summary>
        /// Sets the Revit dependencies.
        /// </summary>
        /// <param name="app">The UIApplication instance.</param>
        void SetRevitDependecies(UIApplication app);

        /// <summary>
        /// Creates a new project parameter.
        /// </summary>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="category">The built-in category of the element.</param>
        /// <param name="paramType">The forge type ID of the parameter.</param>
        /// <param name="instance">Whether the parameter is instance-based or not.</param>
        void CreateNewProjectParameter(string parameterName, BuiltInCategory category, ForgeTypeId paramType, bool instance = false);

        /// <summary>
        /// Creates and sets the shared parameters for a given element and built-in category.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="article">The article containing the data for the shared parameters.</param>
        /// <param name="element">The Revit element.</param>
        /// <param name="builtInCategory">The built-in category of the element.</param>
        /// <param name="instance">Indicates whether the shared parameters should be instance parameters. Defaults to false.</param>
        void CreatSharedParameters(Document doc, Article article, Element element, BuiltInCategory builtInCategory, bool instance = false);

        /// <summary>
        /// Creates and sets shared parameters for a given list of attributes.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="attributes">The list of attributes.</param>
        /// <param name="element">The Revit element.</param>
        /// <param name="builtInCategory">The built-in category of the element.</param>
        /// <param name="instance">Indicates whether the shared parameters should be instance parameters.</param>
        void CreatSharedParameters(Document doc, List<Attributes> attributes, Element element, BuiltInCategory builtInCategory, bool instance = false);

        /// <summary>
        /// Creates and sets shared parameters for a system product.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="systemDataForImport">The system product data for import.</param>
        /// <param name="element">The Revit element.</param>
        /// <param name="builtInCategory">The built-in category of the element.</param>
        /// <param name="instance">Determines whether the shared parameters should be instance parameters.</param>
        void CreateAndSetSharedParameters(Document doc, SystemProduct systemDataForImport, Element element, BuiltInCategory builtInCategory, bool instance = false);

        /// <summary>
        /// Sets the parameters of a Revit element based on the given article.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="article">The article containing the parameters to set.</param>
        /// <param name="element">The Revit element.</param>
        void SetParameters(Document doc, Article article, Element element);

        /// <summary>
        /// Sets the parameters of a Revit element based on the given list of attributes.
        /// </summary>
        /// <param name="doc">The Revit document.</param>
        /// <param name="attributes">The list of attributes to set.</param>
        /// <param name="element">The Revit element.</param>
        void SetParameters(Document doc, List<Attributes> attributes, Element element);

        /// <summary>
        /// Sets a parameter of a Revit element.
        /// </summary>
        /// <param name="element">The Revit element.</param>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value to set.</param>
        void SetParameter(Element element, string name, string value);

        /// <summary>
        /// Sets the wall function type for a given element ID.
        /// </summary>
        /// <param name="createdElementId">The ID of the created element.</param>
        /// <param name="functionType">The function type to set.</param>
        void SetWallFunction(ElementId createdElementId, string functionType);

        /// <summary>
        /// Sets the floor function for a given element.
        /// </summary>
        /// <param name="createdElementId">The ID of the created element.</param>
        /// <param name="functionType">The function type to set.</param>
        void SetFloorFunction(ElementId createdElementId, string functionType);

        /// <summary>
        /// Sets the parameters for loadable family types in Revit.
        /// </summary>
        /// <param name="familyTypesIds">The IDs of the family types.</param>
        /// <param name="loadableFamily">The loadable family product.</param>
        /// <param name="atributes">The list of attributes.</param>
        /// <param name="productTypes">The list of product types.</param>
        bool SetLoadableFamilyTypesParameters(List<ElementId> familyTypesIds, LoadableFamilyProduct loadableFamily, List<Attributes> atributes, List<ProductTypes> productTypes);

        /// <summary>
        /// Sets the hardcoded attributes for the Revit element.
        /// </summary>
        /// <param name="app">The Revit UIApplication.</param>
        /// <param name="element">The Revit element.</param>
        /// <param name="builtInCategory">The built-in category of the element.</param>
        /// <param name="parameterStorage">The parameter storage interface.</param>
        /// <param name="prefix">The prefix for the attributes. Default is null.</param>
        /// <returns>The list of attributes set.</returns>
        List<Attributes> SetHardcodedAttributes(UIApplication app, Element element, BuiltInCategory builtInCategory, IParameterStorage parameterStorage, string prefix = null);

        /// <summary>
        /// Sets the schema fields for a given Revit element.
        /// </summary>
        /// <param name="element">The Revit element to set the schema fields for.</param>
        /// <param name="bimID">The BIM ID to set.</param>
        /// <param name="bimDate">The BIM date to set.</param>
        /// <param name="isArticle">A flag indicating whether the element is an article.</param>
        /// <returns>True if the schema fields are successfully set, otherwise false.</returns>
        bool SetSchemaFields(Element element, string bimID, string bimDate, bool isArticle);
    }
}
