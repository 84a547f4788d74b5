/*
 * Creates and finds shared parameter definitions in the default group of the shared parameters
 * file, which the constructor loads, or creates when none is loaded. FinOrCreateDefinition reuses
 * a definition with the same name or creates one. A new definition is made read-only for users
 * when its name, or its name minus a three-character prefix, equals a value held by
 * LockParametersStorage.
 */
using System;
using System.Reflection;
using Autodesk.Revit.DB;
using GalreRo.Constants;
using GalreRo.SharedParameterManager.Interfaces;

namespace GalreRo.SharedParameterManager
{
    public class SharedParameterManager : ISharedParameterManager
    {
        protected DefinitionGroup definitionGroup;
        private readonly DefinitionFile definitionFile;

        private Document revitDocument { get; set; }
        /// <summary>
        /// The definition file must be set first, since creating the default group reads its
        /// Groups.
        /// </summary>
        public SharedParameterManager(Document document)
        {
            revitDocument = document;
            definitionFile = SharedParametersFileManager.CreateAndLoadSharedParametersFileIfOneIsNotLoaded(revitDocument.Application);
            definitionGroup = CreateDefinitionGroupIfNotExisting(Constants.Constants.DEFAULT_DEFINITION_GROUP_NAME);
        }

        public ForgeTypeId GetParameterBuiltinGroup(string name = "")
        {
            ForgeTypeId groupeType;
            // Null, empty and "0" all fall back to the default group name.
            string groupName = (name != null && name != "0" && name != string.Empty) ? name : Constants.Constants.DEFAULT_PARAMETER_GROUP;
            // The name must match a static property of GroupTypeId exactly, e.g. "Data"; for an
            // unknown name GetProperty returns null and GetValue then throws.
            groupeType = (ForgeTypeId)typeof(GroupTypeId).GetProperty(groupName).GetValue(null);
            return groupeType;
        }

        public bool ParameterIsBuiltInParameter(string type)
        {
            bool isBuiltinParamater = false;
            if (type == null) return isBuiltinParamater;
            // Compares against enum member names case-sensitively, so only exact spellings count.
            isBuiltinParamater = Enum.IsDefined(typeof(BuiltInParameter), type);
            return isBuiltinParamater;
        }


        public Definition FinOrCreateDefinition(string name, ForgeTypeId parameterType)
        {
            var existingLockedParameterNames = new LockParametersStorage();
            var fieldsInfo = typeof(LockParametersStorage);

            definitionGroup = CreateDefinitionGroupIfNotExisting(Constants.Constants.DEFAULT_DEFINITION_GROUP_NAME);
            Definition definition;
            if (!DefinitionExisis(name, definitionGroup))
            {
                ExternalDefinitionCreationOptions externalDefnOption = new ExternalDefinitionCreationOptions(name, parameterType);
                externalDefnOption.SetDataType(parameterType);

                //In order to set some parameters that are not native or improted as not locked we ionly use the name if the second part of the parameter name.
                //We get the full parameter name and we remove the attached prefix if the strings contains more than 3 symbols.
                string formatedName = "";

                if (name.Length > 3)
                {
                    // For "ABCWidth" this gives "Width"; a name of three characters or fewer
                    // leaves the trimmed name empty.
                    formatedName = name.Remove(0, 3);
                }

                FieldInfo[] infos = fieldsInfo.GetFields();

                // Each public field of a LockParametersStorage instance holds one locked name; the
                // first match locks the new definition against user edits.
                foreach (FieldInfo info in infos)
                {
                    string lockedNameValidation = info.GetValue(existingLockedParameterNames).ToString();
                    if (name == lockedNameValidation || formatedName == lockedNameValidation)
                    {
                        externalDefnOption.UserModifiable = false;
                        break;
                    }
                }

                definition = definitionGroup.Definitions.Create(externalDefnOption);
            }
            else
            {
                // An existing definition is returned as found, so the lock check above is not
                // applied to it again.
                definition = definitionGroup.Definitions[name];
            }

            return definition;
        }

        /// <summary>
        /// Checks if the given parameter name exisis
        /// </summary>
        /// <param name="name"></param>
        /// <param name="definitionGroup"></param>
        /// <returns>
        /// <see cref="bool"/>
        /// </returns>
        private bool DefinitionExisis(string name, DefinitionGroup definitionGroup)
        {
            // Linear scan with an exact, case-sensitive name comparison.
            foreach (Definition definition in definitionGroup.Definitions)
            {
                if (definition.Name == name)
                {
                    return true;
                }
            }

            return false;
        }


        public DefinitionGroup CreateDefinitionGroupIfNotExisting(string name)
        {
            DefinitionGroup group;

            DefinitionGroups groups = definitionFile.Groups;
            // The indexer returns null for a missing group, which leads to its creation below.
            group = groups[name];
            if (group != null) return group;
            return groups.Create(name);
        }
    }
}
