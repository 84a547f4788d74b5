using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.ExternalEvents.Result;
using System;
using System.Collections.Generic;

namespace GalreRo.RevitDBManager.Interfaces
{
    /// <summary>
    /// Interface for managing Revit element types.
    /// </summary>
    public interface ITypesManager
    {
        /// <summary>
        /// Sets the Revit document for the types manager.
        /// </summary>
        /// <param name="app">The UIApplication instance.</param>
        void SetRevitDocument(UIApplication app);

        /// <summary>
        /// Create or get the user defined new type name for the element
        /// </summary>
        /// <param name="typeName">The given type name</param>
        /// <param name="classTypeOfTheElement">The given type to be created</param>
        /// <param name="categoryOfTheType">The given category for the type</param>
        /// <returns>Null if the element type can`t be created or the element which will be create or get from the model and rename with the new type name</returns>
        Element CreateNewElementTypeObjectFromExistingOne(string typeName, Type classTypeOfTheElement, BuiltInCategory categoryOfTheType);

        /// <summary>
        /// Retrieves a list of type names from the given FamilyTypeSet.
        /// </summary>
        /// <param name="fts">The FamilyTypeSet containing the types.</param>
        /// <returns>A list of type names.</returns>
        List<string> GetListOfTypeNames(FamilyTypeSet fts);

        /// <summary>
        /// Gets a list of type IDs from a given family.
        /// </summary>
        /// <param name="family">The Revit family.</param>
        /// <returns>A list of type IDs.</returns>
        List<ElementId> GetListOfTypeIds(Family family);

        /// <summary>
        /// Loads the family types for the Altatia family.
        /// </summary>
        /// <param name="familyDoc">The Revit document.</param>
        /// <param name="loadanleFamilyName">The name of the loadable family.</param>
        /// <param name="disableMoveButtons">Whether to disable move buttons.</param>
        /// <param name="eventResult">The event result object to store the loaded family.</param>
        /// <param name="sandboxProp">Whether to enable sanbox before loading</param>
        /// <returns>The loaded family.</returns>
        Family LoadFamilyTypes(Document familyDoc, string loadanleFamilyName, bool disableMoveButtons, EventResult eventResult, bool sandboxProp);

        /// <summary>
        /// Updates the family types of an existing Altatia family.
        /// </summary>
        /// <param name="familyDoc">The Revit document.</param>
        /// <param name="loadanleFamilyName">The name of the loadable family.</param>
        /// <param name="disableMoveButtons">Whether to disable move buttons.</param>
        /// <param name="eventResult">The event result object to store the updated family.</param>
        /// <param name="sandboxProp">Whether to enable sanbox before loading</param>
        /// <returns>The updated family.</returns>
        Family UpdateFamilyTypes(Document familyDoc, string loadanleFamilyName, bool disableMoveButtons, EventResult eventResult, bool sandboxProp);
    }
}
