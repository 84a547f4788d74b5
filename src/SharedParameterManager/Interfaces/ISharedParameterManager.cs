using Autodesk.Revit.DB;

namespace GalreRo.SharedParameterManager.Interfaces
{
    /// <summary>
    /// Finds and creates shared parameter definitions and definition groups. The definition and
    /// group methods reuse an existing entry with the same name instead of adding another, so
    /// calling them again with a known name does not create a duplicate.
    /// </summary>
    public interface ISharedParameterManager
    {
        /// <summary>
        /// Check for needed types to get builtin parameters that should never be createdvia kif
        /// </summary>
        public bool ParameterIsBuiltInParameter(string type);

        /// <summary>
        /// Parses the type of the property and returns the provided forgetypeid.
        /// </summary>
        public ForgeTypeId GetParameterBuiltinGroup(string name);

        /// <summary>
        /// Method to get an already created Definition or to create an new one.
        /// </summary>
        /// <param name="name">Name of the parameter to be created</param>
        /// <param name="paramType">Type of Parameter (Length or Text or Stretch...). Can be created out of string name by using the following construct: ForgeTypeId paramType = new ForgeTypeId(DefinitionPropType); </param>
        /// <returns>Returns a Defintion which gets handled by the Revit API.</returns>
        public Definition FinOrCreateDefinition(string name, ForgeTypeId paramType);

        /// <summary>
        /// Create a new definition group if not existing
        /// </summary>
        /// <param name="name">Provided definition group</param>
        /// <returns>Definition group object</returns>
        public DefinitionGroup CreateDefinitionGroupIfNotExisting(string name);
    }
}
