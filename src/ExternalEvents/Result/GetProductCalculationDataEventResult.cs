/*
 * Static slot where GetProductCalculationDataEventHandler publishes its calculation EventResult.
 */
namespace GalreRo.ExternalEvents
{
    public class GetProductCalculationDataEventResult
    {
        public static Result.EventResult status;
    }
}
