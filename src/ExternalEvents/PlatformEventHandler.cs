/*
 * Answers a platform query. Execute fills a PlatformResponse with the constant platform id, plugin
 * version and Revit version, and stores it with a success status in the static
 * PlatformEventResult.status. Before that it deletes the files in the installers folder, unless
 * App.updateInstaller is set.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System.IO;

namespace GalreRo.ExternalEvents
{
    public class PlatformEventHandler : IExternalEventHandler
    {
        public string ImportData { get; set; } 

        public void Execute(UIApplication app)
        {
            EventResult status = new EventResult();
            PlatformResponse platformResponse = new PlatformResponse();

            // Files are removed only when the folder exists and no installer update is flagged.
            // Subfolders and their contents are left in place, because only the top-level files
            // from GetFiles are deleted.
            if (Directory.Exists(Constants.Constants.INSTALLERS_FOLDER) && App.updateInstaller == false)
            {
                DirectoryInfo di = new DirectoryInfo(Constants.Constants.INSTALLERS_FOLDER);
                foreach (FileInfo files in di.GetFiles())
                {
                    files.Delete();
                }
            }

            platformResponse.platform_type = Constants.Constants.PLATFORM_ID;
            platformResponse.installer_version = Constants.Constants.PLUGIN_VERSION;
            platformResponse.version = Constants.Constants.REVIT_VERSION;
            status.platform_response = platformResponse;
            // Status is set to true unconditionally once the response is filled in.
            status.Status = true;
            PlatformEventResult.status = status;
        }

        public string GetName()
        {
            return "Platform";
        }
    }

    public class PlatformEventResult
    {
        public static EventResult status;
    }
}
