/*
 * Looks up elements, types, family symbols, fill patterns and extensible-storage entities in a
 * Revit document. Most lookups run a FilteredElementCollector restricted by class and then match
 * on Name, Id, a parameter string or a schema field. Several methods return Object or a nullable
 * value, so callers must cast the result and handle null when nothing matches. The four GetUsed
 * methods share one pipeline: start a transaction, get a 3D view, run a CustomExporter that feeds
 * a CustomExportContext, read what the context gathered, then roll back so any view created for
 * the export is discarded. The class keeps no state between calls.
 */
using GalreRo.Collector.Interfaces;
using GalreRo.Constants;
using GalreRo.Models.Calculation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Export.CustomGeometryExport;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace GalreRo.Collector
{
    public class ElementCollector : IElementCollector
    {

        public ElementCollector()
        {
        }

        /// <summary>
        /// Scans every HostObjAttributes in collector order and returns the first whose Name equals
        /// name exactly (case-sensitive ==). With duplicate names the earliest one in collector
        /// order wins, and null is returned when nothing matches.
        /// </summary>
        public Autodesk.Revit.DB.HostObjAttributes? GetExistingElementTypeByName(Document doc, string name)
        {
            Autodesk.Revit.DB.HostObjAttributes? hostObjAttributes = null;

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.HostObjAttributes));
            List<Element> elements = collector.ToList();

            foreach (Element element in elements)
            {
                if (element.Name == name)
                {
                    hostObjAttributes = element as Autodesk.Revit.DB.HostObjAttributes;
                    break;
                }
            }

            return hostObjAttributes;
        }

        public Autodesk.Revit.DB.HostObjAttributes? GetHostObjFromElement(ElementType elType)
        {
            Autodesk.Revit.DB.HostObjAttributes? hostObjAttributes = null;

            // The as-cast yields null both for a null elType and for a type that is not a
            // HostObjAttributes, so callers can use this as a filter.
            hostObjAttributes = elType as Autodesk.Revit.DB.HostObjAttributes;

            return hostObjAttributes;
        }

        /// <summary>
        /// Returns the distinct host object types used by elements of the active view, keeping only
        /// those whose GetCompoundStructure is non-null.
        /// </summary>
        public List<Autodesk.Revit.DB.ElementType> GetAllActiveViewConSystems(Document doc)
        {
            List<Autodesk.Revit.DB.ElementType> elementTypes = new List<Autodesk.Revit.DB.ElementType>();

            // Passing the active view id limits the collector to elements visible in that view,
            // and an unfiltered view collector can be iterated directly.
            List<Element> allElements = new FilteredElementCollector(doc, doc.ActiveView.Id).Cast<Element>().ToList();

            foreach (var el in allElements)
            {
                // If an element has no type, the lookup gives null and the cast in
                // GetHostObjFromElement turns it into a skip.
                ElementType elType = doc.GetElement(el.GetTypeId()) as ElementType;
                Autodesk.Revit.DB.HostObjAttributes? hostObjType = GetHostObjFromElement(elType);

                // The Contains check keeps a type from being added once per instance. For example,
                // ten walls of the same type add that type once, provided it has a compound
                // structure.
                if (hostObjType != null && !elementTypes.Contains(elType))
                {
                    CompoundStructure compoundStructure = hostObjType.GetCompoundStructure();
                    if (compoundStructure != null)
                    {
                        elementTypes.Add(elType);
                    }
                }
            }

            return elementTypes;
        }
        /// <summary>
        /// Returns the first element of the given class whose Name matches exactly, boxed as
        /// Object, or null when there is no match.
        /// </summary>
        public Object GetElementOfTypeByName(Document doc, Type type, string name)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(type);

            var element = collector.ToList().Where((f) => f.Name.Equals(name)).FirstOrDefault();
            return element;
        }
        /// <summary>
        /// Same search as above but returns every match as a List&lt;Element&gt; boxed as Object.
        /// When nothing matches this is an empty list, not null.
        /// </summary>
        public Object GetListOfElementsOfTypeByName(Document doc, Type type, string name)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(type);

            var element = collector.ToList().Where((f) => f.Name.Equals(name)).ToList();
            return element;
        }

        /// <summary>
        /// Filters by class first, then compares each element's ElementId with id and returns the
        /// first equal one or null.
        /// </summary>
        public Object GetElementOfTypeById(Document doc, Type? type, ElementId id)
        {

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(type);

            var element = collector.ToList().Where((f) => f.Id.Equals(id)).FirstOrDefault();
            return element;
        }

        /// <summary>
        /// Matches on the owning family's name, not the symbol's own name. For a family with
        /// several types, whichever symbol the collector yields first is returned.
        /// </summary>
        public FamilySymbol? GetFamilySymbolsByFamilyName(Document doc, string name)
        {
            FamilySymbol? familySymbol = null;
            List<FamilySymbol> types = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();

            foreach (FamilySymbol type in types)
            {
                if (type.FamilyName == name)
                {
                    familySymbol = type;
                    break;
                }
            }

            return familySymbol;
        }

        /// <summary>
        /// Matches on the symbol (type) name itself. If two families share a type name, the first
        /// one found is returned.
        /// </summary>
        public FamilySymbol? GetFamilySymbolsByName(Document doc, string name)
        {
            FamilySymbol? familySymbol = null;
            List<FamilySymbol> types = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();

            foreach (FamilySymbol type in types)
            {
                if (type.Name == name)
                {
                    familySymbol = type;
                    break;
                }
            }

            return familySymbol;
        }
        public List<Element> GetElementOfType(Document doc, Type type)
        {
            List<Element> elements = new FilteredElementCollector(doc).OfClass(type).ToList();

            return elements;
        }
        /// <summary>
        /// LookupParameter finds a parameter by name on each element. Elements without it are
        /// skipped, and the parameter's string value must equal guuid exactly. Null is returned
        /// when no element matches.
        /// </summary>
        public Object GetElementByGUUID(Document doc, Type type, string parameterName, string guuid)
        {
            List<Element> elements = new FilteredElementCollector(doc).OfClass(type).ToList();
            foreach (Element element in elements)
            {
                Parameter parameter = element.LookupParameter(parameterName);
                if (parameter != null && parameter.AsString() == guuid)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// The name must match exactly, and the pattern's Target enum text is uppercased before
        /// comparison. The caller therefore has to pass type in upper case, such as "MODEL" or
        /// "DRAFTING". Sorting by name does not change the result, because every candidate has the
        /// same name. Null is returned when nothing matches.
        /// </summary>
        public FillPatternElement GetFillPatternByName(Document doc, string name, string type)
        {
            // get list of fill patterns ordered by name
            List<FillPatternElement> simpleList = new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .OfType<FillPatternElement>()
                .OrderBy((fp) => fp.Name)
                .ToList();

            // find fill pattern with the given name and target
            FillPatternElement foundPattern = simpleList
                .Where(fp => fp.Name == name)
                .Where(pe => pe.GetFillPattern().Target.ToString().ToUpper() == type)
                .FirstOrDefault();

            return foundPattern;
        }


        public IList<Element> GetAllModelElements(Document doc) 
        {
            IList<Element> modelElements = new List<Element>();

            // Restricting to instances excludes types. Elements without a category are skipped,
            // and so are elements whose category reports no material quantities.
            FilteredElementCollector collector = new FilteredElementCollector(doc).WhereElementIsNotElementType();

            foreach (Element element in collector)
            {
                if (element.Category != null && element.Category.HasMaterialQuantities)
                {
                    modelElements.Add(element);
                }
            }
            return modelElements;
        }

        public List<Element> GetAllActiveViewElementsByName(Document doc, string name)
        {
            // Exact, case-sensitive name match limited to elements visible in the active view.
            List<Element> elements = new FilteredElementCollector(doc, doc.ActiveView.Id).Cast<Element>().Where(e => e.Name == name).ToList<Element>();

            return elements;
        }

        public List<Element> GetAllElementsByName(UIApplication uiapp, string name)
        {
            // OR-ing the "is type" and "is not type" filters matches every element, instances and
            // types alike. It supplies the filter a collector needs before it can be iterated.
            FilteredElementCollector? collectorInstances = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)));

            List<Element> allElements = collectorInstances.Cast<Element>().Where(e => e.Name == name).ToList<Element>();
            return allElements;
        }

        public List<String> GetUsedMaterialNames(Document doc) 
        {
            // create export options
            ExportOptions exportOptions = new ExportOptions();
            // The context is created first because the exporter pushes geometry into it during
            // Export, and its accumulated data is read afterwards.
            CustomExportContext cMaterialContext = new CustomExportContext(doc, exportOptions);

            // create used material list
            List<String> usedMaterialNames = new List<String>();

            // A transaction is required because CreateIsometric adds a view to the document. The
            // rollback at the end removes that view again.
            using (Transaction t = new Transaction(doc, "materials"))
            {
                t.Start();

                using (CustomExporter customExporter = new CustomExporter(doc, cMaterialContext))
                {
                    // get 3d view
                    ViewFamilyType viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault<ViewFamilyType>(x => x.ViewFamily == ViewFamily.ThreeDimensional);

                    View3D view3D = View3D.CreateIsometric(doc, viewFamilyType.Id);

                    // collect view ids to export
                    List<ElementId> elementIds = new List<ElementId>();
                    elementIds.Add(view3D.Id);

                    // Export errors are swallowed, so the method still returns whatever the
                    // context collected before the failure, possibly an empty list.
                    try
                    {
                        customExporter.Export(elementIds);
                    }
                    catch (Exception ex) {/* Wenn das 3d nicht exportiert werden kann NICHTS*/ }

                    // add used material to list
                    usedMaterialNames = cMaterialContext.GetMaterialNames();
                }
                // Rolling back discards the temporary 3D view. The document is left unchanged
                // while the list read from the context is still returned.
                t.RollBack();
            }

            return usedMaterialNames; 
        }

        /// <summary>
        /// Same export pipeline as GetUsedMaterialNames, but returns the construction system types
        /// the context recorded during export.
        /// </summary>
        public List<Autodesk.Revit.DB.ElementType> GetUsedConSystems(Document doc)
        {
            // create export options
            ExportOptions exportOptions = new ExportOptions();
            CustomExportContext cMaterialContext = new CustomExportContext(doc, exportOptions);

            // create used construction system list
            List<Autodesk.Revit.DB.ElementType>? usedConSys = new List<Autodesk.Revit.DB.ElementType>();

            using (Transaction t = new Transaction(doc, "materials"))
            {
                t.Start();

                using (CustomExporter customExporter = new CustomExporter(doc, cMaterialContext))
                {
                    // get 3d view
                    ViewFamilyType viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault<ViewFamilyType>(x => x.ViewFamily == ViewFamily.ThreeDimensional);

                    View3D view3D = View3D.CreateIsometric(doc, viewFamilyType.Id);

                    // collect view ids to export
                    List<ElementId> elementIds = new List<ElementId>();
                    elementIds.Add(view3D.Id);

                    try
                    {
                        customExporter.Export(elementIds);
                    }
                    catch (Exception ex) {/* Wenn das 3d nicht exportiert werden kann NICHTS*/ }

                    // add used construction systems to list
                    usedConSys = cMaterialContext.GetConSystems();
                }
                // Undoes the temporary view creation so only the collected types leave the method.
                t.RollBack();
            }

            return usedConSys;
        }

        /// <summary>
        /// Same pipeline, returning the loadable families grouped as ProductCategories by the
        /// context.
        /// </summary>
        public ProductCategories GetUsedProducts(Document doc)
        {
            // create export options
            ExportOptions exportOptions = new ExportOptions();
            CustomExportContext cMaterialContext = new CustomExportContext(doc, exportOptions);

            // create used category list
            ProductCategories usedCategories = new ProductCategories();

            using (Transaction t = new Transaction(doc, "products"))
            {
                t.Start();
                using (CustomExporter customExporter = new CustomExporter(doc, cMaterialContext))
                {
                    // get 3d view
                    ViewFamilyType viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault<ViewFamilyType>(x => x.ViewFamily == ViewFamily.ThreeDimensional);

                    // Unlike the two methods above, this reuses the active view when it is a 3D
                    // view, so the export reflects that view's visibility. A new isometric view is
                    // created only when the active view is not 3D.
                    View3D view3D = doc.ActiveView as View3D ?? View3D.CreateIsometric(doc, viewFamilyType.Id);

                    // collect view ids to export
                    List<ElementId> elementIds = new List<ElementId>();
                    elementIds.Add(view3D.Id);

                    try
                    {
                        customExporter.Export(elementIds);
                    }
                    catch (Exception ex) { /* Wenn das 3d nicht exportiert werden kann NICHTS*/}

                    // add used category to list
                    usedCategories = cMaterialContext.GetLoadableFamilyes();
                }
                // Rolls back any view created above. When the active 3D view was reused, nothing
                // was added.
                t.RollBack();
            }

            return usedCategories;
        }

        /// <summary>
        /// Same pipeline as GetUsedProducts, but returns the element categories recorded by the
        /// context.
        /// </summary>
        public ElementCategories GetUsedElements(Document doc)
        {
            // create export options
            ExportOptions exportOptions = new ExportOptions();
            CustomExportContext cMaterialContext = new CustomExportContext(doc, exportOptions);

            // create used category list
            ElementCategories usedCategories = new ElementCategories();

            using (Transaction t = new Transaction(doc, "products"))
            {
                t.Start();
                using (CustomExporter customExporter = new CustomExporter(doc, cMaterialContext))
                {
                    // get 3d view
                    ViewFamilyType viewFamilyType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault<ViewFamilyType>(x => x.ViewFamily == ViewFamily.ThreeDimensional);

                    // Prefers the active 3D view and otherwise creates a temporary isometric one
                    // that the rollback below removes.
                    View3D view3D = doc.ActiveView as View3D ?? View3D.CreateIsometric(doc, viewFamilyType.Id);

                    // collect view ids to export
                    List<ElementId> elementIds = new List<ElementId>();
                    elementIds.Add(view3D.Id);

                    try
                    {
                        customExporter.Export(elementIds);
                    }
                    catch (Exception ex) { /* Wenn das 3d nicht exportiert werden kann NICHTS*/}

                    // add used category to list
                    usedCategories = cMaterialContext.GetElementCategories();
                }
                t.RollBack();
            }

            return usedCategories;
        }

        /// <summary>
        /// Finds the element whose extensible-storage entity, in a schema named after guuid, holds
        /// guuid in the field parameterName. Returns null when the schema or a match is missing.
        /// </summary>
        public Object GetElementBySchemaGUUID(Document doc, Type type, string parameterName, string guuid)
        {
            // The schema name is "BIM" followed by the guuid with hyphens removed. For example,
            // "12-34" gives "BIM1234".
            string schemName = "BIM" + guuid.Replace("-", "");

            // Only schemas currently listed in memory are searched. If none has that name, the
            // element scan below is skipped entirely.
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas().ToList()
            .Where((s) => s.SchemaName == schemName)
            .ToList()
            .FirstOrDefault();

            List<Element> elements = new FilteredElementCollector(doc).OfClass(type).ToList();

            if (schema != null)
            {
                foreach (Element element in elements)
                {
                    var entity = element.GetEntity(schema);
                    // Elements that carry no entity for this schema give an invalid entity and are
                    // skipped.
                    if (entity.IsValid())
                    {
                        var id = entity.Get<string>(parameterName);

                        if (id == guuid)
                        {
                            return element;
                        }                       
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a boolean flag from the family's extensible storage and returns false when no
        /// schema supplies it.
        /// </summary>
        public bool GetSchemaArticleValue(Document doc, Family familyElement, string parameterName)
        {
            bool retVal = false;
            // Every schema attached to the family is checked. A later schema that passes
            // overwrites the value found by an earlier one, so the last match wins.
            List<Guid> schemas = familyElement.GetEntitySchemaGuids().ToList();
            foreach (Guid schema in schemas)
            {
                var schem = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(schema);
                var entity = familyElement.GetEntity(schem);

                if (entity.IsValid())
                {
                    try
                    {
                        // The string field parameterName acts as a presence check. Only when it is
                        // non-null is the boolean field named by Constants.BIM_Article read.
                        if (entity.Get<string>(parameterName) != null)
                        {
                            retVal = entity.Get<bool>(Constants.Constants.BIM_Article);
                        }                        
                    }
                    catch (Exception ex) { }
                }
            }
            return retVal;
        }       
    }
}
