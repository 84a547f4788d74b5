/*
 * A family type entry given by bim_uuid and title; selected defaults to true.
 */
namespace GalreRo.Models
{
    public class ProductTypes
    {
        public string bim_uuid { get; set; }
        public string title { get; set; }
        public bool selected { get; set; } = true;
    }
}
