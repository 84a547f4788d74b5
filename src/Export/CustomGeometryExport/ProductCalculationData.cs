/*
 * Builds one calculation entry per drawn element type from the categorized elements of an export,
 * covering every category except the construction systems. For each type group it sums computed
 * area, volume and length in metric units. It reads the BIM_UUID parameter and, for family types,
 * the schema article value, then fills the hard-coded attributes through the shared parameter
 * manager. Weight is derived from the volume and a density attribute, and the progress bar steps
 * once per element, including elements whose type is then skipped.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.Export.CustomGeometryExport.Interfaces;
using GalreRo.Models.Calculation;
using GalreRo.SharedParameterManager;
using GalreRo.SharedParameterManager.Interfaces;
using GalreRo.Windows_Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GalreRo.Export.CustomGeometryExport
{
    public class ProductCalculationData : IProductCalculationData
    {
        private readonly IElementCollector _elementCollector;
        private readonly IGetParameters _getParameters;
        private readonly IParameterStorage _parameterStorage;
        private readonly ITypeSharedParameterManager _typeSharedParameterManager;

        public ProductCalculationData(IElementCollector elementCollector, IGetParameters getParameters, IParameterStorage parameterStorage, ITypeSharedParameterManager typeSharedParameterManager)
        {
            _elementCollector = elementCollector;
            _getParameters = getParameters;
            _parameterStorage = parameterStorage;
            _typeSharedParameterManager = typeSharedParameterManager;
        }

        public List<ProductCalculationInfo> Calculate(UIApplication app, ElementCategories elementCategories, ref BackgroundProgress prBar)
        {
            Document doc = app.ActiveUIDocument.Document;
            // The manager gets the application here, before SetHardcodedAttributes is called on it
            // below.
            _typeSharedParameterManager.SetRevitDependecies(app);
            List<ProductCalculationInfo> productsInfo = new List<ProductCalculationInfo>();

            // every category but the construction systems, which the systems' info describes
            foreach (var category in typeof(ElementCategories).GetProperties().Where(p => p.Name != nameof(ElementCategories.CONSYSTEMTYPES)))
            {
                // Elements are grouped by type id. For example, five doors of two door types give
                // two entries, with pieces "3" and "2".
                foreach (var elementsOfType in ((List<Element>)category.GetValue(elementCategories)).GroupBy(e => e.GetTypeId()))
                {
                    // The bar steps before the skip check, so its total count matches the number
                    // of elements even when a type is skipped.
                    foreach (var element in elementsOfType)
                    {
                        prBar.ProgrssBarChange();
                    }

                    ElementType elType = doc.GetElement(elementsOfType.Key) as ElementType;
                    if (elType == null || elType.Category == null)
                    {
                        continue;
                    }

                    ProductCalculationInfo productInfo = new ProductCalculationInfo();
                    productInfo.type = category.Name;
                    productInfo.name = elType.Name;
                    productInfo.id = (int)elType.Id.Value;
                    productInfo.pieces = elementsOfType.Count().ToString();
                    // Elements without the parameter add 0. Values are converted from Revit's
                    // internal units, so a door group with no computed area reports an area of 0.
                    productInfo.area = Sum(elementsOfType, BuiltInParameter.HOST_AREA_COMPUTED, UnitTypeId.SquareMeters);
                    productInfo.volume = Sum(elementsOfType, BuiltInParameter.HOST_VOLUME_COMPUTED, UnitTypeId.CubicMeters);
                    productInfo.length = Sum(elementsOfType, BuiltInParameter.CURVE_ELEM_LENGTH, UnitTypeId.Meters);
                    productInfo.bim_uuid = _getParameters.GetParameter(elType, Constants.Constants.BIM_UUID)?.AsString();

                    Family family = (elType as FamilySymbol)?.Family;
                    if (family != null)
                    {
                        productInfo.is_article = _elementCollector.GetSchemaArticleValue(doc, family, Constants.Constants.BIM_UUID);
                    }

                    productInfo.attributes = _typeSharedParameterManager.SetHardcodedAttributes(app, elType, elType.Category.BuiltInCategory, _parameterStorage);
                    // The density name is known only when the storage is a
                    // ProductParameterStorage; otherwise the attribute name is compared with null.
                    var density = productInfo.attributes.FirstOrDefault(a => a.name == (_parameterStorage as ProductParameterStorage)?.DENSITY);
                    // The value is parsed with the invariant culture, so "2400" or "2400.5" parse,
                    // while "2400,5" fails and leaves the weight unset. For example, a volume of
                    // 0.5 with a density of 2400 gives a weight of 1200.
                    if (density != null && double.TryParse(density.value, NumberStyles.Float, CultureInfo.InvariantCulture, out double kgPerCubicMeter))
                    {
                        productInfo.weight = productInfo.volume * kgPerCubicMeter;
                    }

                    productsInfo.Add(productInfo);
                }
            }
            return productsInfo;
        }

        private static double Sum(IEnumerable<Element> elements, BuiltInParameter parameter, ForgeTypeId unit)
        {
            // Missing parameters count as 0 through the ?? operator before conversion, so one
            // element without the parameter does not break the sum.
            return elements.Sum(e => UnitUtils.ConvertFromInternalUnits(e.get_Parameter(parameter)?.AsDouble() ?? 0, unit));
        }
    }
}
