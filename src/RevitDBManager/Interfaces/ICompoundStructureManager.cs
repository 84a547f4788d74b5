using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Models;
using System.Collections.Generic;

namespace GalreRo.RevitDBManager.Interfaces
{
    /// <summary>
    /// Interface for managing compound structures in Revit.
    /// </summary>
    public interface ICompoundStructureManager
    {
        /// <summary>
        /// Sets the Revit document for the compound structure manager.
        /// </summary>
        /// <param name="app">The UIApplication instance.</param>
        void SetRevitDocument(UIApplication app);

        /// <summary>
        /// Gets the compound structure of the specified element.
        /// </summary>
        /// <param name="element">The element to get the compound structure from.</param>
        /// <returns>The compound structure of the element.</returns>
        CompoundStructure GetCompoundStructure(HostObjAttributes element);

        /// <summary>
        /// Creates a list of compound structure layers based on the given system data for import.
        /// </summary>
        /// <param name="systemDataForImport">The system data for import.</param>
        /// <returns>A list of compound structure layers.</returns>
        IList<CompoundStructureLayer> CreateListOfCompoundStructureLayers(SystemProduct systemDataForImport);

        /// <summary>
        /// Creates a compound structure based on the given system data for import.
        /// </summary>
        /// <param name="systemDataForImport">The system data for import.</param>
        /// <returns>The created compound structure.</returns>
        CompoundStructure CreateCompoundStructure(SystemProduct systemDataForImport);

        /// <summary>
        /// Creates system layers for a newly created type in a host object.
        /// </summary>
        /// <param name="newlyCreatedType">The newly created type.</param>
        /// <param name="compoundStructure">The compound structure of the host object.</param>
        void CreateSystemLayers(HostObjAttributes newlyCreatedType, CompoundStructure compoundStructure);
    }

    /// <summary>
    /// Interface for mapping element types.
    /// </summary>
    public interface IMapping
    {
        /// <summary>
        /// Maps an element type to its corresponding system.Type.
        /// </summary>
        /// <param name="elType">The ElementType to be mapped.</param>
        /// <returns>The mapped system.Type corresponding to the elType.</returns>
        System.Type MappingElementTypes(ElementType elType);

        /// <summary>
        /// Maps a Revit element type string to a corresponding System.Type.
        /// </summary>
        /// <param name="type">The Revit element type string.</param>
        /// <returns>The corresponding System.Type for the given Revit element type string.</returns>
        System.Type MappingElementTypeByString(string type);

        /// <summary>
        /// Maps the system type ID for the given Revit element type.
        /// </summary>
        /// <param name="type">The Revit element type.</param>
        /// <returns>The system type ID.</returns>
        string MappingSystemTypeID(ElementType type);
    }
}
