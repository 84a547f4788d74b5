/*
 * Seven doubles for one fill pattern line: angle, x, y, shift, offset, dash and space; Pattern
 * keeps a list of these.
 */
namespace GalreRo.Models
{
    public class FillPatternAttributes
    {
        public double angle { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double shift { get; set; }
        public double offset { get; set; }
        public double dash { get; set; }
        public double space { get; set; }
    }
}
