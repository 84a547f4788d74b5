/*
 * Static slot where BulkImportEventHandler publishes its latest EventResult.
 */
namespace GalreRo.ExternalEvents
{
    public class BulkImportEventResult
    {
        public static Result.EventResult status;
    }
}
