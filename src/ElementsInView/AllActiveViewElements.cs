/*
 * Fills a SystemCalculationInfo for one host element type and its placed instances. It sets
 * identity fields, a mapped system type and the summed area, then adds one LayerInfo per
 * compound-structure layer with its thickness, function and material name, uuid and attributes,
 * read through the injected parameter services.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Collector.Interfaces;
using GalreRo.ElementsInView.Interfaces;
using GalreRo.Export.CustomGeometryExport.Interfaces;
using GalreRo.Models;
using GalreRo.Models.Calculation;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.SharedParameterManager;
using GalreRo.SharedParameterManager.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace GalreRo.ElementsInView.AllActiveViewElements
{
    public class AllActiveViewElements : IAllActiveViewElements
    {
        private readonly IElementCollector _elementCollector;
        private readonly IGetParameters _getParameters;
        private readonly IMapping _mapping;
        private readonly IParameterStorage _parameterStorage;
        private readonly ITypeSharedParameterManager _typeSharedParameterManager;
        private readonly IMaterialsManager _materialsManager;

        public AllActiveViewElements(IElementCollector elementCollector, IGetParameters getParameters, IMapping mapping, IParameterStorage parameterStorage, ITypeSharedParameterManager typeSharedParameterManager, IMaterialsManager materialsManager)
        {
            _elementCollector = elementCollector;
            _getParameters = getParameters;
            _mapping = mapping;
            _parameterStorage = parameterStorage;
            _typeSharedParameterManager = typeSharedParameterManager;
            _materialsManager = materialsManager;
        }

        /// <summary>
        /// Writes into systemInfo in place. The header fields are set first, so a type that is not
        /// a HostObjAttributes or has no compound structure returns with name, ids and area filled
        /// and layers left as the caller passed them.
        /// </summary>
        public void SetCompoundStructureData(UIApplication app, ElementType elType, List<Element> elements, SystemCalculationInfo systemInfo)
        {
            Document doc = elType.Document;
            systemInfo.name = elType.Name;
            systemInfo.id = elType.Id.Value.ToString();
            systemInfo.type_id = elType.Id.Value.ToString();
            systemInfo.bim_uuid = _getParameters.GetParameter(elType, Constants.Constants.BIM_UUID)?.AsString();
            systemInfo.system_type = _mapping.MappingSystemTypeID(elType);
            // Sums HOST_AREA_COMPUTED over the instances, with 0 for an element lacking it, and
            // converts square feet to square meters: two walls of 107.639 ft² each give 10 + 10 =
            // 20. An empty list gives 0.
            systemInfo.area = elements.Sum(e => UnitUtils.ConvertFromInternalUnits(e.get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED)?.AsDouble() ?? 0, UnitTypeId.SquareMeters));

            // The as-cast gives null for types that are not HostObjAttributes, and the
            // null-conditional then skips GetCompoundStructure.
            CompoundStructure compoundStructure = (elType as HostObjAttributes)?.GetCompoundStructure();
            if (compoundStructure == null)
            {
                return;
            }

            _typeSharedParameterManager.SetRevitDependecies(app);
            List<LayerInfo> layers = new List<LayerInfo>();
            IList<CompoundStructureLayer> structureLayers = compoundStructure.GetLayers();
            for (int i = 0; i < structureLayers.Count; i++)
            {
                // An invalid MaterialId or a non-material element gives null here; that layer gets
                // null name and uuid and an empty attribute list.
                Material material = doc.GetElement(structureLayers[i].MaterialId) as Material;
                // Width is in internal feet, so 0.5 ft becomes 152.4 mm; index is the position in
                // the GetLayers order.
                layers.Add(new LayerInfo
                {
                    thickness = UnitUtils.ConvertFromInternalUnits(structureLayers[i].Width, UnitTypeId.Millimeters),
                    internal_material_id = structureLayers[i].MaterialId.Value.ToString(),
                    index = i.ToString(),
                    type = structureLayers[i].Function.ToString(),
                    name = material?.Name,
                    bim_uuid = material == null ? null : _getParameters.GetParameter(material, Constants.Constants.M_BIM_UUID)?.AsString(),
                    attributes = material == null ? new List<Attributes>()
                        : _typeSharedParameterManager.SetHardcodedAttributes(app, material, BuiltInCategory.OST_Materials, _parameterStorage, Constants.Constants.MATERIAL_PROJECT_PARAMETER_PREFIX),
                });
            }
            systemInfo.layers = layers;
        }
    }
}
