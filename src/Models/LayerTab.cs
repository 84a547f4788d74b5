/*
 * One entry in SystemProduct.layers: material id, thickness and layer type, plus four flags that
 * are each false unless set.
 */
namespace GalreRo.Models
{
    public class LayerTab
    {
        public string material_id { get; set; }
        public double thickness { get; set; }
        public string layer_type { get; set; }
        public bool is_structural_material { get; set; }
        public bool is_wrapped { get; set; }
        public bool is_variable { get; set; }
        public bool is_core_boundary { get; set; }
    }
}
