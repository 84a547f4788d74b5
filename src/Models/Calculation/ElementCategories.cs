/*
 * Sorts Revit elements into one list per category bucket, among them doors, windows, furniture,
 * beams, ducts, pipes, columns, curtain panels, mullions, grid lines, stairs, railings, electrical
 * and lighting items, foundations, structural connections and generic models. The constructor
 * creates every list empty, so callers can add to any bucket without null checks. An empty list
 * means nothing of that kind was gathered.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace GalreRo.Models.Calculation
{
    public class ElementCategories
    {
        public List<Element> DOORS { get; set; }
        public List<Element> WINDOWS { get; set; }
        public List<Element> FURNITURES { get; set; }
        public List<Element> BEAMS { get; set; }
        public List<Element> DUCTS { get; set; }
        public List<Element> PIPES { get; set; }
        public List<Element> COLUMNS { get; set; }
        public List<Element> PANELS { get; set; }
        public List<Element> MULLIONS { get; set; }
        public List<Element> GRIDLINES { get; set; }
        public List<Element> CONSYSTEMTYPES { get; set; }
        public List<Element> STAIRS { get; set; }
        public List<Element> RAILINGS { get; set; }
        public List<Element> ELECTRICAL_FIXTURES { get; set; }
        public List<Element> ELECTRICAL_EQUIPMENT { get; set; }
        public List<Element> LIGHTING_DEVICES { get; set; }
        public List<Element> LIGHTING_FIXTURES { get; set; }
        public List<Element> ISOLATED_FOUNDATION { get; set; }
        public List<Element> STRUCTURAL_CONNECTIONS { get; set; }
        public List<Element> GENERIC_MODELS { get; set; }

        /// <summary>
        /// All twenty lists are created here; a list added as a new property must also be
        /// initialised here, or it stays null.
        /// </summary>
        public ElementCategories()
        {
            DOORS = new List<Element>();
            WINDOWS = new List<Element>();
            FURNITURES = new List<Element>();
            BEAMS = new List<Element>();
            DUCTS = new List<Element>();
            PIPES = new List<Element>();
            COLUMNS = new List<Element>();
            PANELS = new List<Element>();
            MULLIONS = new List<Element>();
            GRIDLINES = new List<Element>();
            CONSYSTEMTYPES = new List<Element>();
            STAIRS = new List<Element>();
            RAILINGS = new List<Element>();
            ELECTRICAL_FIXTURES = new List<Element>();
            ELECTRICAL_EQUIPMENT = new List<Element>();
            LIGHTING_DEVICES = new List<Element>();
            LIGHTING_FIXTURES = new List<Element>();
            ISOLATED_FOUNDATION = new List<Element>();
            STRUCTURAL_CONNECTIONS = new List<Element>();
            GENERIC_MODELS = new List<Element>();
            
        }
    }
}
