using GalreRo.Models;
using System.Collections.Generic;

namespace GalreRo.RevitDBManager.Interfaces
{
    /// <summary>
    /// Interface for parsing structure data.
    /// </summary>
    public interface IStructureParserManager
    {
        /// <summary>
        /// Gets the product based on the provided product data.
        /// </summary>
        /// <param name="productData">The product data as a JSON string.</param>
        /// <returns>The imported structure.</returns>
        ImportStructure GetProduct(string productData);

        /// <summary>
        /// Gets the update status of a structure based on the provided update data.
        /// </summary>
        /// <param name="updateData">The update data to check.</param>
        /// <returns>The update status of the structure.</returns>
        UpdateStatus GetUpdateStatusStructure(string updateData);

        /// <summary>
        /// Gets multiple products based on the provided product data.
        /// </summary>
        /// <param name="productData">The product data as a JSON string.</param>
        /// <returns>The multiple products imported.</returns>
        ImportMultipleStructures GetMultipleProducts(string productData);

        /// <summary>
        /// Gets the headers from the export data.
        /// </summary>
        /// <param name="exportData">The export data as a JSON string.</param>
        /// <returns>The headers as dictionaries of key-value pairs.</returns>
        IEnumerable<Dictionary<string, string>> GetHeaders(string exportData);
    }
}
