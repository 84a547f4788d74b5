/*
 * Declares the lookups the add-in runs against a Revit document: types, elements and family
 * symbols by name, id or GUUID, fill patterns, all model or active-view elements, and summaries of
 * the materials, systems, products and elements in use.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Models.Calculation;
using System;
using System.Collections.Generic;

namespace GalreRo.Collector.Interfaces
{
    /// <summary>
    /// Finds elements and types in a Revit document.
    /// </summary>
    public interface IElementCollector
    {
        /// <summary>
        /// The nullable return means a lookup may find nothing, so callers must test for null.
        /// </summary>
        HostObjAttributes? GetExistingElementTypeByName(Document doc, string name);
        HostObjAttributes? GetHostObjFromElement(ElementType elType);
        List<ElementType> GetAllActiveViewConSystems(Document doc);
        /// <summary>
        /// This and the other dynamic-returning lookups are bound at run time, so the compiler does
        /// not check a caller's member access on their results.
        /// </summary>
        dynamic GetElementOfTypeByName(Document doc, Type type, string name);
        dynamic GetListOfElementsOfTypeByName(Document doc, Type type, string name);
        dynamic GetElementOfTypeById(Document doc, Type? type, ElementId id);
        FamilySymbol? GetFamilySymbolsByFamilyName(Document doc, string name);
        FamilySymbol? GetFamilySymbolsByName(Document doc, string name);
        List<Element> GetElementOfType(Document doc, Type type);
        dynamic GetElementByGUUID(Document doc, Type type, string parameterName, string guuid);
        FillPatternElement GetFillPatternByName(Document doc, string name, string type);
        IList<Element> GetAllModelElements(Document doc);
        List<Element> GetAllActiveViewElementsByName(Document doc, string name);
        List<Element> GetAllElementsByName(UIApplication uiapp, string name);
        List<String> GetUsedMaterialNames(Document doc);
        List<ElementType> GetUsedConSystems(Document doc);
        ProductCategories GetUsedProducts(Document doc);
        ElementCategories GetUsedElements(Document doc);
        dynamic GetElementBySchemaGUUID(Document doc, Type type, string parameterName, string guuid);
        bool GetSchemaArticleValue(Document doc, Family familyElement, string parameterName);
    }
}
