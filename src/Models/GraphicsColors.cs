/*
 * r, g and b are bytes, 0 to 255; a is an int.
 */
namespace GalreRo.Models
{
    public class GraphicsColors
    {
        public byte r { get; set; }
        public byte g { get; set; }
        public byte b { get; set; }
        public int a { get; set; }
    }
}
