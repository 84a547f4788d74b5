using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace GalreRo.Importers.Interfaces
{
    /// <summary>
    /// Interface for importing system types.
    /// </summary>
    public interface ITypeImporter
    {
        /// <summary>
        /// Makes a new type of the given class and category from an existing one, or gets the type of that name.
        /// </summary>
        /// <param name="app">The UIApplication instance.</param>
        /// <param name="typeName">The name of the new type.</param>
        /// <param name="classTypeOfTheElement">The class of the type.</param>
        /// <param name="categoryOfTheType">The category of the type.</param>
        /// <returns>The new or existing type.</returns>
        Element ImportType(UIApplication app, string typeName, Type classTypeOfTheElement, BuiltInCategory categoryOfTheType);
    }
}
