using Autodesk.Revit.DB;
using GalreRo.Models;

namespace GalreRo.SharedParameterManager.Interfaces
{
    /// <summary>
    /// Interface for parsing parameter types.
    /// </summary>
    public interface IParameterTypeParser
    {
        /// <summary>
        /// Gets the ForgeTypeId for the specified attribute.
        /// </summary>
        /// <param name="attribute">The attribute to get the ForgeTypeId for.</param>
        /// <returns>The ForgeTypeId for the specified attribute.</returns>
        ForgeTypeId GetForgeTypeId(Attributes attribute);
    }
}
