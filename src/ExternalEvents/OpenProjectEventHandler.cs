/*
 * Shows an informational dialog when its external event runs and sets the static
 * OpenProjectEventResult.Result flag to true. Nothing in this file sets the flag back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace GalreRo.ExternalEvents
{
    public class OpenProjectEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            TaskDialog.Show("Info", "Raised Open");
            OpenProjectEventResult.Result = true;
        }

        public string GetName()
        {
            return "Open Project";
        }
    }

    public class OpenProjectEventResult
    {
        public static bool Result { get; set; }
    }
}
