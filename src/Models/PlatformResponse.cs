/*
 * Platform type as an int, plus installer and version strings.
 */
namespace GalreRo.Models
{
    public class PlatformResponse
    {
        public int platform_type { get; set; }
        public string installer_version { get; set; }
        public string version { get; set; }
    }
}
