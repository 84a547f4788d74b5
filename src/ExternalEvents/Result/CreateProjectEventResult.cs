/*
 * Static flag set to true once CreateProjectEventHandler runs.
 */
namespace GalreRo.ExternalEvents
{
    public class CreateProjectEventResult
    {
        public static bool Result { get; set; }
    }
}
