/*
 * Revit external event that shows an info dialog and then sets CreateProjectEventResult.Result to
 * true.
 */
using Autodesk.Revit.UI;

namespace GalreRo.ExternalEvents
{
    public class CreateProjectEventHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            TaskDialog.Show("Info", "Raised Create");
            CreateProjectEventResult.Result = true;
        }

        public string GetName()
        {
            return "Create Project";
        }
    }
}
