/*
 * Sorts Revit elements for seven product buckets, from doors to columns, a subset of those in
 * ElementCategories; the constructor creates each list empty so callers can add without null
 * checks.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace GalreRo.Models.Calculation
{
    public class ProductCategories
    {
        public List<Element> DOORS { get; set; }
        public List<Element> WINDOWS { get; set; }
        public List<Element> FURNITURES { get; set; }
        public List<Element> BEAMS { get; set; }
        public List<Element> DUCTS { get; set; }
        public List<Element> PIPES { get; set; }
        public List<Element> COLUMNS { get; set; }

        public ProductCategories()
        {
            DOORS = new List<Element>();
            WINDOWS = new List<Element>();
            FURNITURES = new List<Element>();
            BEAMS = new List<Element>();
            DUCTS = new List<Element>();
            PIPES = new List<Element>();
            COLUMNS = new List<Element>();
        }
    }
}
