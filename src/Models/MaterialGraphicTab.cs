/*
 * Graphics settings for a material, held by Article.graphics: a render flag, a shading colour with
 * an integer transparency, and foreground and background colour and pattern pairs, once for
 * surfaces and once more for cut.
 */
namespace GalreRo.Models
{
    public class MaterialGraphicTab
    {
        public bool render { get; set; }
        public GraphicsColors shading_colour { get; set; }
        public int transparency { get; set; }
        public GraphicsColors background_colour { get; set; }
        public GraphicsColors foreground_colour { get; set; }
        public GraphicsPattern background_pattern { get; set; }
        public GraphicsPattern foreground_pattern { get; set; }
        public GraphicsColors background_cut_colour { get; set; }
        public GraphicsColors foreground_cut_colour { get; set; }
        public GraphicsPattern background_cut_pattern { get; set; }
        public GraphicsPattern foreground_cut_pattern { get; set; }
    }
}
