// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): what a new project from Revit's default
// metric template holds that the add-in uses, and the stand-in's saved listing of a document.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>
        /// This stub builds its new project from the fixed materials, types and single 3D view
        /// below, with only German or English names, whereas Revit fills a new project from its
        /// template file, which holds far more.
        /// </summary>
        internal static Document NewProject(Application application, UnitSystem unitSystem)
        {
            var doc = new Document(application, "Project1", false) { units = new Units(unitSystem) };
            bool german = application.Language == LanguageType.German;
            double mm = 1 / 304.8;

            ElementId NewMaterial(string name) => doc.AddElementUnjournaled(new Material { bag = { ["Name"] = name } }).Id;
            var wallMaterial = NewMaterial("Default Wall");
            var concrete = NewMaterial("Concrete, Cast-in-Place gray");
            var roofMaterial = NewMaterial("Default Roof");
            var ceilingMaterial = NewMaterial("Default Ceiling");

            T Type<T>(string family, string name, BuiltInCategory? category = null, CompoundStructure structure = null) where T : ElementType, new()
            {
                var type = new T();
                type.bag["Name"] = name;
                type.bag["FamilyName"] = family;
                if (category.HasValue) type.bag["Category"] = category.Value;
                if (structure != null) type.bag["CompoundStructure"] = structure;
                return doc.AddElementUnjournaled(type);
            }

            CompoundStructure Layers(params (double width, MaterialFunctionAssignment function, ElementId material)[] layers)
            {
                var structure = CompoundStructure.CreateSimpleCompoundStructure(layers.Select(l => new CompoundStructureLayer(l.width * mm, l.function, l.material)).ToList());
                structure.StructuralMaterialIndex = layers.ToList().FindIndex(l => l.function == MaterialFunctionAssignment.Structure);
                return structure;
            }

            Type<WallType>("Basic Wall", "Generic - 200mm", null, Layers((200, MaterialFunctionAssignment.Structure, wallMaterial)));
            Type<WallType>("Basic Wall", "Exterior - 300mm", null, Layers(
                (20, MaterialFunctionAssignment.Finish1, wallMaterial), (250, MaterialFunctionAssignment.Structure, concrete), (30, MaterialFunctionAssignment.Finish2, wallMaterial)));
            Type<WallType>("Curtain Wall", "Curtain Wall").bag["Kind"] = WallKind.Curtain;
            Type<FloorType>("Floor", "Generic 150mm", BuiltInCategory.OST_Floors, Layers((150, MaterialFunctionAssignment.Structure, concrete)));
            Type<FloorType>("Foundation Slab", "300mm Foundation Slab", BuiltInCategory.OST_StructuralFoundation, Layers((300, MaterialFunctionAssignment.Structure, concrete)));
            Type<RoofType>("Basic Roof", "Generic - 400mm", null, Layers((400, MaterialFunctionAssignment.Structure, roofMaterial)));
            Type<CeilingType>("Compound Ceiling", "600 x 600mm Grid", null, Layers((20, MaterialFunctionAssignment.Finish2, ceilingMaterial)));
            Type<WallFoundationType>("Wall Foundation", "Bearing Footing - 900 x 300");
            Type<StairsType>(german ? "Zusammengebaute Treppe" : "Assembled Stair", german ? "Standard" : "7\" max riser 11\" tread");
            Type<StairsType>(german ? "Ortbetontreppe" : "Cast-In-Place Stair", german ? "Treppe" : "Stair");
            Type<StairsType>(german ? "Fertigbetontreppe" : "Precast Stair", german ? "Fertigteil" : "Precast");
            Type<RailingType>(german ? "Geländer" : "Railing", german ? "1100mm" : "1100mm");
            var threeD = Type<ViewFamilyType>("3D View", german ? "3D-Ansicht" : "3D View");
            threeD.bag["ViewFamily"] = ViewFamily.ThreeDimensional;
            Type<ViewFamilyType>("Floor Plan", german ? "Grundriss" : "Floor Plan").bag["ViewFamily"] = ViewFamily.FloorPlan;

            var view = doc.AddElementUnjournaled(new View3D { bag = { ["Name"] = "{3D}", ["TypeId"] = threeD.Id } });
            doc.activeViewId = view.Id;
            return doc;
        }

        /// <summary>Writes a plain listing of the elements with their types, parameters and storage entities.</summary>
        public void SaveAs(string filepath)
        {
            // Revit's SaveAs writes a Revit project file, but this stub writes a plain text
            // listing of the elements instead, replacing any file already at that path, and then
            // records the path in PathName.
            var text = new StringBuilder();
            text.AppendLine("# " + Title + " (Revit stand-in listing)");
            foreach (var element in elements.Values)
            {
                var type = GetElement(element.GetTypeId());
                text.AppendLine($"{element.Id.Value}\t{element.GetType().Name}\t{element.Name}\t{element.Category?.Name}" + (type != null ? "\ttype=" + type.Id.Value : ""));
                foreach (var parameter in element.GetOrderedParameters().Where(p => p.HasValue))
                    text.AppendLine($"\t{parameter.Definition.Name} = {parameter.AsValueString()}");
                if (element is HostObjAttributes host && host.GetCompoundStructure() is CompoundStructure structure)
                    foreach (var layer in structure.GetLayers())
                        text.AppendLine($"\tlayer {layer.Function} {UnitUtils.ConvertFromInternalUnits(layer.Width, UnitTypeId.Millimeters):0.##} mm {GetElement(layer.MaterialId)?.Name}");
                foreach (var line in DescribeEntities(element))
                    text.AppendLine("\t" + line);
            }
            File.WriteAllText(filepath, text.ToString());
            PathName = filepath;
        }

        static partial void DescribeEntitiesImpl(Element element, List<string> lines);

        static IEnumerable<string> DescribeEntities(Element element)
        {
            var lines = new List<string>();
            DescribeEntitiesImpl(element, lines);
            return lines;
        }
    }
}
