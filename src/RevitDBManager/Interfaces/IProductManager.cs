using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Models;
using System.Collections.Generic;

namespace GalreRo.RevitDBManager.Interfaces
{
    /// <summary>
    /// Interface for managing loadable family products.
    /// </summary>
    public interface IProductManager
    {
        /// <summary>
        /// Sets the dependencies for the product manager.
        /// </summary>
        /// <param name="app">The UIApplication instance.</param>
        void SetDependencies(UIApplication app);

        /// <summary>
        /// Retrieves all the attributes for a given loadable family product.
        /// </summary>
        /// <param name="loadableFamily">The loadable family product.</param>
        /// <returns>A list of attributes.</returns>
        List<Attributes> GetAllAttributes(LoadableFamilyProduct loadableFamily);
    }
}
