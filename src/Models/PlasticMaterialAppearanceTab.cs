/*
 * Plastic appearance settings for a material, held by Article.plastic_appearance: two
 * GraphicsColors (colour, colour_tint) and strings for type, finish, descriptive text, and image
 * and amount pairs for relief pattern and finish bumps.
 */
namespace GalreRo.Models
{
    public class PlasticMaterialAppearanceTab
    {
        public string type { get; set; }
        public GraphicsColors colour { get; set; }
        public string finish { get; set; }
        public string name { get; set; }
        public GraphicsColors colour_tint { get; set; }
        public string keywords { get; set; }
        public string description { get; set; }
        public string image_relief_pattern { get; set; }
        public string amount_relief_pattern { get; set; }
        public string image_finish_bumps { get; set; }
        public string amount_finish_bumps { get; set; }
    }
}
