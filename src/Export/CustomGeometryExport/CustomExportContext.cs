/*
 * Serves as a Revit export context: while a custom export walks a 3D view, Revit calls these
 * methods for each element and material it meets, and the class files them into lists that the
 * caller reads afterward through the getters. Elements whose type has a compound structure go to
 * the construction system lists. Other elements are sorted by built-in category, and product-like
 * categories are recorded in both category sets. Material names are kept once each, links are
 * skipped, and the export is never cancelled.
 */
using Autodesk.Revit.DB;
using GalreRo.Models.Calculation;
using System.Collections.Generic;
using System.Linq;

namespace GalreRo.Export.CustomGeometryExport
{
    /// <summary>
    /// Collects what an exported 3D view shows: the materials, the construction system types,
    /// and the drawn elements sorted by category.
    /// </summary>
    public class CustomExportContext : IExportContext
    {
        private readonly Document _document;
        private readonly ExportOptions _exportOptions;
        /// <summary>
        /// Duplicates are checked with List.Contains, so each name appears once, in the order first
        /// met.
        /// </summary>
        private readonly List<string> _materialNames = new List<string>();
        private readonly List<ElementType> _conSystems = new List<ElementType>();
        /// <summary>
        /// Only doors, windows, furniture, beams, ducts, pipes and columns go here.
        /// _elementCategories gets these plus curtain parts, stairs, railings, electrical,
        /// lighting, foundation, connection and generic model elements.
        /// </summary>
        private readonly ProductCategories _productCategories = new ProductCategories();
        private readonly ElementCategories _elementCategories = new ElementCategories();

        public CustomExportContext(Document document, ExportOptions exportOptions)
        {
            _document = document;
            _exportOptions = exportOptions;
        }

        public List<string> GetMaterialNames() => _materialNames;

        public List<ElementType> GetConSystems() => _conSystems;

        /// <summary>
        /// Despite its name, this returns the product category set filled in OnElementBegin.
        /// </summary>
        public ProductCategories GetLoadableFamilyes() => _productCategories;

        public ElementCategories GetElementCategories() => _elementCategories;

        /// <summary>
        /// Returning true lets the export begin; false would stop it before any view is walked.
        /// </summary>
        public bool Start() => true;

        public void Finish() { }

        public bool IsCanceled() => false;

        public RenderNodeAction OnViewBegin(ViewNode node) => RenderNodeAction.Proceed;

        public void OnViewEnd(ElementId elementId) { }

        public RenderNodeAction OnElementBegin(ElementId elementId)
        {
            Element element = _document.GetElement(elementId);
            // Skip keeps Revit from sending this element's geometry and materials. Elements
            // without a category therefore add no material names either.
            if (element == null || element.Category == null)
            {
                return RenderNodeAction.Skip;
            }

            ElementType elementType = _document.GetElement(element.GetTypeId()) as ElementType;
            // A layered host type, such as a wall or floor type with a compound structure, counts
            // as a construction system. Host types whose GetCompoundStructure returns null fall
            // through to the category switch.
            if (elementType is HostObjAttributes hostObjType && hostObjType.GetCompoundStructure() != null)
            {
                // Every element is added here, but its type only once below. For example, three
                // walls of one type give three elements and one system type.
                _elementCategories.CONSYSTEMTYPES.Add(element);
                if (!_conSystems.Contains(elementType))
                {
                    _conSystems.Add(elementType);
                }
                // Proceed, not Skip, so that this element's materials still reach OnMaterial.
                return RenderNodeAction.Proceed;
            }

            // Categories not listed are dropped from both sets. They still return Proceed, so
            // their materials are recorded.
            switch (element.Category.BuiltInCategory)
            {
                case BuiltInCategory.OST_Doors:
                    _elementCategories.DOORS.Add(element);
                    _productCategories.DOORS.Add(element);
                    break;
                case BuiltInCategory.OST_Windows:
                    _elementCategories.WINDOWS.Add(element);
                    _productCategories.WINDOWS.Add(element);
                    break;
                case BuiltInCategory.OST_Furniture:
                    _elementCategories.FURNITURES.Add(element);
                    _productCategories.FURNITURES.Add(element);
                    break;
                case BuiltInCategory.OST_StructuralFraming:
                    _elementCategories.BEAMS.Add(element);
                    _productCategories.BEAMS.Add(element);
                    break;
                case BuiltInCategory.OST_DuctCurves:
                    _elementCategories.DUCTS.Add(element);
                    _productCategories.DUCTS.Add(element);
                    break;
                case BuiltInCategory.OST_PipeCurves:
                    _elementCategories.PIPES.Add(element);
                    _productCategories.PIPES.Add(element);
                    break;
                case BuiltInCategory.OST_Columns:
                // Architectural and structural columns share the same COLUMNS lists.
                case BuiltInCategory.OST_StructuralColumns:
                    _elementCategories.COLUMNS.Add(element);
                    _productCategories.COLUMNS.Add(element);
                    break;
                case BuiltInCategory.OST_CurtainWallPanels:
                    _elementCategories.PANELS.Add(element);
                    break;
                case BuiltInCategory.OST_CurtainWallMullions:
                    _elementCategories.MULLIONS.Add(element);
                    break;
                case BuiltInCategory.OST_CurtainGrids:
                    _elementCategories.GRIDLINES.Add(element);
                    break;
                case BuiltInCategory.OST_Stairs:
                    _elementCategories.STAIRS.Add(element);
                    break;
                case BuiltInCategory.OST_StairsRailing:
                    _elementCategories.RAILINGS.Add(element);
                    break;
                case BuiltInCategory.OST_ElectricalFixtures:
                    _elementCategories.ELECTRICAL_FIXTURES.Add(element);
                    break;
                case BuiltInCategory.OST_ElectricalEquipment:
                    _elementCategories.ELECTRICAL_EQUIPMENT.Add(element);
                    break;
                case BuiltInCategory.OST_LightingDevices:
                    _elementCategories.LIGHTING_DEVICES.Add(element);
                    break;
                case BuiltInCategory.OST_LightingFixtures:
                    _elementCategories.LIGHTING_FIXTURES.Add(element);
                    break;
                case BuiltInCategory.OST_StructuralFoundation:
                    _elementCategories.ISOLATED_FOUNDATION.Add(element);
                    break;
                case BuiltInCategory.OST_StructConnections:
                    _elementCategories.STRUCTURAL_CONNECTIONS.Add(element);
                    break;
                case BuiltInCategory.OST_GenericModel:
                    _elementCategories.GENERIC_MODELS.Add(element);
                    break;
            }
            return RenderNodeAction.Proceed;
        }

        public void OnElementEnd(ElementId elementId) { }

        public RenderNodeAction OnInstanceBegin(InstanceNode node) => RenderNodeAction.Proceed;

        public void OnInstanceEnd(InstanceNode node) { }

        /// <summary>
        /// Linked models are skipped, so neither their elements nor their materials are collected.
        /// </summary>
        public RenderNodeAction OnLinkBegin(LinkNode node) => RenderNodeAction.Skip;

        public void OnLinkEnd(LinkNode node) { }

        public RenderNodeAction OnFaceBegin(FaceNode node) => RenderNodeAction.Proceed;

        public void OnFaceEnd(FaceNode node) { }

        public void OnRPC(RPCNode node) { }

        public void OnLight(LightNode node) { }

        public void OnMaterial(MaterialNode node)
        {
            // The pattern match drops ids that do not resolve to a Material. The Contains check
            // keeps each name once, even though Revit reports materials repeatedly while it
            // outputs geometry.
            if (_document.GetElement(node.MaterialId) is Material material && !_materialNames.Contains(material.Name))
            {
                _materialNames.Add(material.Name);
            }
        }

        public void OnPolymesh(PolymeshTopology node) { }
    }
}
