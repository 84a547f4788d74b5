/*
 * Holds the names and values shared across the add-in: import and system type names, parameter and
 * storage field names, texture name parts, operation names, export settings, platform identity and
 * per-user folder paths. The const values are fixed at compile time and copied into every caller.
 * The folder paths are static readonly and are computed from the current user's application data
 * folder when the class is first used.
 */
using System;
using System.IO;

namespace GalreRo.Constants
{
    public static class Constants
    {
        // import types, compared with the front end's import_type in upper case
        public const string SYSTEM_TYPE = "SYSTEM";
        public const string PRODUCT_TYPE = "PRODUCT";
        public const string MATERIAL_TYPE = "MATERIAL";
        public const string CURTAIN_WALL_TYPE = "CURTAIN_WALL";
        public const string STAIR_TYPE = "STAIR";
        public const string RALING_TYPE = "RAILING";

        // system types, also found inside the Revit class names (WallType, FloorType, ...)
        public const string TYPE_WALL = "WALL";
        public const string TYPE_FLOOR = "FLOOR";
        public const string TYPE_ROOF = "ROOF";
        public const string TYPE_CEILING = "CEILING";
        public const string FOUNDATION_WALL = "FOUNDATION_WALL";
        public const string FOUNDATION_SLAB = "FOUNDATION_SLAB";

        // appearance schemas, compared with the article's material_type in upper case
        public const string PLASTIC_TYPE = "PLASTIC";
        public const string GENERIC_TYPE = "GENERIC";

        // parameter and extensible storage field names
        public const string BIM_UUID = "BIM_UUID";
        public const string BIM_UPDATED_AT = "BIM_UPDATED_AT";
        public const string BIM_Article = "BIM_Article";
        public const string MATERIAL_PROJECT_PARAMETER_PREFIX = "GR_";
        /// <summary>
        /// Prefixed names join at compile time. For example, M_BIM_UUID is "GR_BIM_UUID" and
        /// M_BIM_UPDATED_AT is "GR_BIM_UPDATED_AT".
        /// </summary>
        public const string M_BIM_UUID = MATERIAL_PROJECT_PARAMETER_PREFIX + BIM_UUID;
        public const string M_BIM_UPDATED_AT = MATERIAL_PROJECT_PARAMETER_PREFIX + BIM_UPDATED_AT;
        /// <summary>
        /// This name contains a space after the prefix: "GR_EPEA ID".
        /// </summary>
        public const string EPEA_PROPERTIE_ID_NAME = MATERIAL_PROJECT_PARAMETER_PREFIX + "EPEA ID";
        public const string EPEA_DB_PROPERTIE_ID_NAME = "EPEA_DB_ID";
        public const string DEFAULT_DEFINITION_GROUP_NAME = "GalreRo";
        public const string DEFAULT_PARAMETER_GROUP = "Data";

        // texture file name parts
        public const string IMAGE_FINISH = "finish";
        public const string IMAGE_RELIEF = "relief";
        public const string IMAGE_GENERIC = "generic";
        public const string IMAGE_G_BUMP = "bump";

        // operations
        public const string IMPORT_OPERATION = "Import";
        public const string UPDATE_OPERATION = "Update";

        // export
        public const string AUTHORIZATION = "Authorization";
        public const string FILE = "file";
        public const string IFC_TEMPLATE_NAME = "IFC2x3 Coordination View 2.0";
        public const string IFC_PROPERTYSET = "IFC_PropertySet.txt";

        // platform
        public const int PLATFORM_ID = 1;
        public const string PLUGIN_VERSION = "1.0.0";
        public const string REVIT_VERSION = "2025";

        // folders under the user's application data folder
        public static readonly string APP_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GalreRo");
        /// <summary>
        /// The subfolders hang under APP_FOLDER, so they move with the user's roaming application
        /// data.
        /// </summary>
        public static readonly string DOWNLOAD_FOLEDER = Path.Combine(APP_FOLDER, "Downloads");
        public static readonly string IFC_DIRECTORY = Path.Combine(APP_FOLDER, "IFC");
        public static readonly string INSTALLERS_FOLDER = Path.Combine(APP_FOLDER, "Installers");
        public static readonly string ERROR_LOG_FILE = Path.Combine(APP_FOLDER, "error.log");
    }
}
