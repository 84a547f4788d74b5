/*
 * Identity data for a material, held by Article.identity, as eleven strings; cost is also a
 * string, so it gets no numeric check here.
 */
namespace GalreRo.Models
{
    public class MaterialIdentityTab
    {
        public string name { get; set; }
        public string description { get; set; }
        public string _class { get; set; }
        public string comments { get; set; }
        public string keywords { get; set; }
        public string manufacturer { get; set; }
        public string model { get; set; }
        public string cost { get; set; }
        public string url { get; set; }
        public string keynote { get; set; }
        public string mark { get; set; }
    }
}
