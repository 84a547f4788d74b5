using Autodesk.Revit.UI;
using GalreRo.Models.Calculation;
using GalreRo.Windows_Forms;
using System.Collections.Generic;

namespace GalreRo.Export.CustomGeometryExport.Interfaces
{
    /// <summary>
    /// Lists the drawn products for the calculation.
    /// </summary>
    public interface IProductCalculationData
    {
        /// <summary>
        /// Gives one entry per product type drawn among the given elements, stepping the progress bar once per element.
        /// </summary>
        List<ProductCalculationInfo> Calculate(UIApplication app, ElementCategories elementCategories, ref BackgroundProgress prBar);
    }
}
