/*
 * Quantity data for one product in a calculation. It holds identity fields, weight, area, volume
 * and length as doubles, pieces and a default value as text, an article flag, and an attribute
 * list that the constructor creates empty.
 */
using System.Collections.Generic;

namespace GalreRo.Models.Calculation
{
    public class ProductCalculationInfo
    {
        public string type { get; set; }
        public string name { get; set; }
        public double weight { get; set; }
        public string pieces { get; set; }
        public double area { get; set; }
        public double volume { get; set; }
        public double length { get; set; }
        public string default_value { get; set; }
        public string bim_uuid { get; set; }
        public int id { get; set; }
        public bool is_article { get; set; }
        public List<Attributes> attributes { get; set; }

        public ProductCalculationInfo()
        {
            attributes = new List<Attributes>();
        }

    }
}
