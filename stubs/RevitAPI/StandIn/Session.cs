// The host side of the Revit stand-in (not part of Revit's API): a Revit session with a
// project document, and what a user does in Revit by hand (drawing, views, saving).
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace RevitStandIn
{
    public class Session
    {
        public Session(LanguageType language = LanguageType.English_USA)
        {
            Application = new Application(language);
            UIApplication = new UIApplication(Application);
            UIControlledApplication = new UIControlledApplication(Application);
            ExternalEvent.Host = UIApplication;
        }

        public Application Application { get; }
        public UIApplication UIApplication { get; }
        public UIControlledApplication UIControlledApplication { get; }
        public Document Document => UIApplication.ActiveUIDocument?.Document;

        /// <summary>A new project from the default metric template, made the active document.</summary>
        public Document NewProject()
        {
            var document = Application.NewProjectDocument(UnitSystem.Metric);
            UIApplication.ActiveUIDocument = new UIDocument(document) { Application = UIApplication };
            return document;
        }

        /// <summary>Draws one instance of the named type, as a user would: a wall 5 m long and 3 m high, a 20 m² slab, a railing 5 m long.</summary>
        public Element Place(string typeName)
        {
            var type = Document.elements.Values.OfType<ElementType>().FirstOrDefault(t => t.Name == typeName && !(t is ViewFamilyType))
                ?? throw new ArgumentException("No type named \"" + typeName + "\".");
            using (var t = new Transaction(Document, "Place " + typeName))
            {
                t.Start();
                Instance instance;
                double area = 0, length = 0, width = (type as HostObjAttributes)?.GetCompoundStructure()?.GetWidth() ?? 0;
                switch (type)
                {
                    case WallType _: instance = new Wall(); length = 5 / 0.3048; area = length * 3 / 0.3048; break;
                    case FloorType _: instance = new Floor(); area = 20 / 0.09290304; break;
                    case RoofType _: instance = new FootPrintRoof(); area = 20 / 0.09290304; break;
                    case CeilingType _: instance = new Ceiling(); area = 20 / 0.09290304; break;
                    case WallFoundationType _: instance = new WallFoundation(); length = 5 / 0.3048; area = length * 0.9 / 0.3048; width = 0.3 / 0.3048; break;
                    case StairsType _: instance = new Stairs(); area = 6 / 0.09290304; width = 0.2 / 0.3048; break;
                    case RailingType _: instance = new Railing(); length = 5 / 0.3048; break;
                    case FamilySymbol _: instance = new FamilyInstance(); break;
                    default: throw new ArgumentException("A " + type.GetType().Name + " cannot be drawn.");
                }
                instance.bag["TypeId"] = type.Id;
                Parameter.SetComputed(instance, BuiltInParameter.HOST_AREA_COMPUTED, area);
                Parameter.SetComputed(instance, BuiltInParameter.HOST_VOLUME_COMPUTED, area * width);
                Parameter.SetComputed(instance, BuiltInParameter.CURVE_ELEM_LENGTH, length);
                Document.AddElement(instance);
                t.Commit();
                return instance;
            }
        }

        /// <summary>Opens a floor plan view and makes it the active view.</summary>
        public View MakePlanViewActive()
        {
            var plan = Document.elements.Values.OfType<ViewPlan>().FirstOrDefault()
                ?? Document.AddElementUnjournaled(new ViewPlan { });
            plan.bag["Name"] = "Level 1";
            Document.activeViewId = plan.Id;
            return plan;
        }

        /// <summary>Saves the active document: the stand-in writes a listing of its elements.</summary>
        public void Save(string path) => Document.SaveAs(path);
    }
}
