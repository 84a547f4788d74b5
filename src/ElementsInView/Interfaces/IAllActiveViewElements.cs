using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Models.Calculation;
using System.Collections.Generic;

namespace GalreRo.ElementsInView.Interfaces
{
    /// <summary>
    /// Describes the construction systems drawn in the active view.
    /// </summary>
    public interface IAllActiveViewElements
    {
        /// <summary>
        /// Fills the system info of a type from its drawn elements and its layers; leaves the layers null for a type without layers.
        /// </summary>
        void SetCompoundStructureData(UIApplication app, ElementType elType, List<Element> elements, SystemCalculationInfo systemInfo);
    }
}
