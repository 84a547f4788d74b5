/*
 * Static slot where ExportEventHandler publishes its export-and-upload EventResult.
 */
namespace GalreRo.ExternalEvents
{
    public class ExportEventResult
    {
        public static Result.EventResult status;
    }
}
