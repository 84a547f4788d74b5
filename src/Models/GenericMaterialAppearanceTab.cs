/*
 * Generic appearance settings for a material, held by Article.generic_appearance. The three
 * colours are GraphicsColors objects. Every other value, numeric-sounding ones such as glossiness,
 * transparency_amount or color_temperature included, is kept as a string, so any parsing is left
 * to the code that reads it.
 */
namespace GalreRo.Models
{
    public class GenericMaterialAppearanceTab
    {
        public string bump_image { get; set; }
        public string bump_amount { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Colour objects stay null until assigned.
        /// </summary>
        public GraphicsColors colour_tint { get; set; }
        public string glossiness { get; set; }
        public string highlights { get; set; }
        public string direct { get; set; }
        public string keywords { get; set; }
        public string oblique { get; set; }
        public string generic_image { get; set; }
        public GraphicsColors generic_colour { get; set; }
        public string description { get; set; }
        public string refraction { get; set; }
        public string translucency { get; set; }
        public string generic_image_fade { get; set; }
        public string luminance { get; set; }
        public string transparency_amount { get; set; }
        public string color_temperature { get; set; }
        public string transparency_image_fade { get; set; }
        public GraphicsColors self_illumination_colour { get; set; }


    }
}
