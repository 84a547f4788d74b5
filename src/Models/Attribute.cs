/*
 * One attribute as four strings: name, value, type and unit.
 */
namespace GalreRo.Models
{
    public class Attributes
    {
        public string name { get; set; }
        public string value { get; set; }
        public string type { get; set; }
        public string unit { get; set; }
    }
}
