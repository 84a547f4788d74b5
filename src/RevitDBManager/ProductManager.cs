/*
 * Gathers every attribute of a loadable family product into one new list by walking its product
 * tabs in order. The constructor and SetDependencies do nothing, so calls share no state.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;


namespace GalreRo.RevitDBManager
{
    public class ProductManager : IProductManager
    {
        // ----------------------------------
        // --------- PUBLIC METHODS ---------
        // ----------------------------------
        public ProductManager()
        {
            
        }
        #region IProductManager
        
        /// <summary>
        /// The Revit application passed in is ignored, so this call does not affect
        /// GetAllAttributes.
        /// </summary>
        public void SetDependencies(UIApplication app)
        {
        }
        #endregion
        //------------------
        // GENERIC LOADABLE
        //------------------
        public List<Models.Attributes> GetAllAttributes(LoadableFamilyProduct loadableFamily)
        {
            // Tab order and attribute order are kept, duplicates stay, and a product with no tabs
            // gives an empty list.
            var all_attributes = new List<Models.Attributes>();
            foreach (var mtab in loadableFamily.product_tabs)
            {
                foreach (var attribute in mtab.attributes)
                {
                    all_attributes.Add(attribute);
                }
            }
            return all_attributes;
        }
    }
}
