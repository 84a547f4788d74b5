/*
 * Static holder for the material replacement outcome, read by the caller after the event runs.
 */
using GalreRo.ExternalEvents.Result;

namespace GalreRo.ExternalEvents
{
    public class ReplaceMaterialEventResult
    {
        public static EventResult status;
    }
}
