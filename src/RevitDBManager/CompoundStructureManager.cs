using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalreRo.RevitDBManager
{
    /// <summary>
    /// Builds the layers of a system type (wall, floor, roof, ceiling) from a product's layer data.
    /// </summary>
    public class CompoundStructureManager : ICompoundStructureManager
    {
        private readonly IMaterialsManager _materialsManager;
        private Document _revitDocument;

        public CompoundStructureManager(IMaterialsManager materialsManager)
        {
            _materialsManager = materialsManager;
        }

        public void SetRevitDocument(UIApplication app)
        {
            _revitDocument = app.ActiveUIDocument.Document;
        }

        public CompoundStructure GetCompoundStructure(HostObjAttributes element)
        {
            return element.GetCompoundStructure();
        }

        /// <summary>
        /// One layer per product layer: thickness in mm, function from the layer type, and the material
        /// imported for the article the layer names (none when it is not in the project).
        /// </summary>
        public IList<CompoundStructureLayer> CreateListOfCompoundStructureLayers(SystemProduct systemDataForImport)
        {
            var articles = systemDataForImport.materials.SelectMany(m => m.articles).ToList();
            return systemDataForImport.layers.Select(layer => new CompoundStructureLayer(
                UnitUtils.ConvertToInternalUnits(layer.thickness, UnitTypeId.Millimeters),
                GetLayerFunction(layer.layer_type),
                GetMaterialId(articles.FirstOrDefault(a => a.id == layer.material_id)))).ToList();
        }

        /// <summary>
        /// The layers with the core between the first and the last core boundary layer, the structural
        /// and the variable layer, and the wrapping of the shell layers.
        /// </summary>
        public CompoundStructure CreateCompoundStructure(SystemProduct systemDataForImport)
        {
            var layers = systemDataForImport.layers;
            var compoundStructure = CompoundStructure.CreateSimpleCompoundStructure(CreateListOfCompoundStructureLayers(systemDataForImport));
            int firstCoreLayer = layers.FindIndex(l => l.is_core_boundary);
            if (firstCoreLayer >= 0)
            {
                compoundStructure.SetNumberOfShellLayers(ShellLayerType.Exterior, firstCoreLayer);
                compoundStructure.SetNumberOfShellLayers(ShellLayerType.Interior, layers.Count - 1 - layers.FindLastIndex(l => l.is_core_boundary));
            }
            int structuralLayer = layers.FindIndex(l => l.is_structural_material);
            if (structuralLayer >= 0)
            {
                compoundStructure.StructuralMaterialIndex = structuralLayer;
            }
            int variableLayer = layers.FindIndex(l => l.is_variable);
            if (variableLayer >= 0)
            {
                compoundStructure.VariableLayerIndex = variableLayer;
            }
            for (int i = 0; i < layers.Count; i++)
            {
                if (layers[i].is_wrapped && !compoundStructure.IsCoreLayer(i))
                {
                    compoundStructure.SetParticipatesInWrapping(i, true);
                }
            }
            return compoundStructure;
        }

        /// <summary>
        /// Sets the layers on the type, inside the caller's transaction or in its own when none is open.
        /// </summary>
        public void CreateSystemLayers(HostObjAttributes newlyCreatedType, CompoundStructure compoundStructure)
        {
            if (_revitDocument.IsModifiable)
            {
                newlyCreatedType.SetCompoundStructure(compoundStructure);
                return;
            }
            using (Transaction transaction = new Transaction(_revitDocument, "Create System Layers"))
            {
                transaction.Start();
                newlyCreatedType.SetCompoundStructure(compoundStructure);
                transaction.Commit();
            }
        }

        /// <summary>
        /// The function whose name matches the layer type, ignoring case and separators ("finish_1" is Finish1).
        /// </summary>
        private static MaterialFunctionAssignment GetLayerFunction(string layerType)
        {
            string name = new string((layerType ?? "").Where(char.IsLetterOrDigit).ToArray());
            string match = Enum.GetNames(typeof(MaterialFunctionAssignment)).FirstOrDefault(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return match == null ? MaterialFunctionAssignment.None : (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), match);
        }

        private ElementId GetMaterialId(Article article)
        {
            Material material = article == null ? null : _materialsManager.Find(article.name);
            return material?.Id ?? ElementId.InvalidElementId;
        }
    }
}
