using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace GalreRo.SharedParameterManager
{
    public static class SharedParametersFileManager
    {
        private const string SHARED_PARAMETERS_FILE_NAME = "GalreRo_SharedParameters.txt";

        /// <summary>
        /// Returns the application's shared parameter file; when none is set or it does not exist,
        /// makes the add-in's own file, sets it on the application and opens it.
        /// </summary>
        /// <param name="application">The Revit application.</param>
        /// <returns>The opened shared parameter file.</returns>
        public static DefinitionFile CreateAndLoadSharedParametersFileIfOneIsNotLoaded(Application application)
        {
            DefinitionFile definitionFile = application.OpenSharedParameterFile();
            // Returns the file already set on the application when Revit can open it, so a user's
            // own shared parameter file is never replaced.
            if (definitionFile != null) return definitionFile;

            Directory.CreateDirectory(Constants.Constants.APP_FOLDER);
            string filePath = Path.Combine(Constants.Constants.APP_FOLDER, SHARED_PARAMETERS_FILE_NAME);
            // The empty file is made only when missing, so definitions already saved in it are
            // kept.
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Close();
            }

            // This points the whole Revit session at the add-in's file, not just this call.
            application.SharedParametersFilename = filePath;
            return application.OpenSharedParameterFile();
        }
    }
}
