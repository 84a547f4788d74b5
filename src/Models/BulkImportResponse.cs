/*
 * Status, id, name and image links for one bulk import result.
 */
namespace GalreRo.Models
{
    public class BulkImportResponse
    {
        public string status { get; set; }
        public string id;
        public string name { get; set; }
        public string image { get; set; }
        public string thumbnail { get; set; }
    }
}
