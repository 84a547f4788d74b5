/*
 * Static EventResult slot shared by every reader of this class.
 */
namespace GalreRo.ExternalEvents
{
    public class GetCalculationDataEventResult
    {
        public static Result.EventResult status;
    }
}
