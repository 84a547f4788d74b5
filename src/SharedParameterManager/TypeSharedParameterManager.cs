using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using GalreRo.Export.CustomGeometryExport.Interfaces;
using GalreRo.Models;
using GalreRo.SharedParameterManager.Interfaces;

namespace GalreRo.SharedParameterManager
{
    /// <summary>
    /// Creates the product parameters as shared parameters bound to categories, sets their values and
    /// writes the BIM id schema on elements. Works inside a caller's open transaction and opens its own when none is open.
    /// </summary>
    public class TypeSharedParameterManager : ITypeSharedParameterManager
    {
        /// <summary>
        /// Type names are tried in this order when a parameter's data type is mapped back to an
        /// attribute type; a type that matches none becomes TEXT.
        /// </summary>
        private static readonly string[] _parameterTypeNames = { "LENGTH", "AREA", "VOLUME", "ANGLE", "SLOPE", "CURRENCY", "MASS_DENSITY", "URL", "YES_NO" };

        private readonly IParameterTypeParser _parameterTypeParser = new ParameterTypeParser();
        private UIApplication _app;
        private Document _revitDocument;
        private ISharedParameterManager _sharedParameterManager;

        /// <summary>
        /// Must run before any method that uses _revitDocument or _sharedParameterManager. Both
        /// follow the document that is active at call time.
        /// </summary>
        public void SetRevitDependecies(UIApplication app)
        {
            _app = app;
            _revitDocument = app.ActiveUIDocument.Document;
            _sharedParameterManager = new SharedParameterManager(_revitDocument);
        }

        public void CreateNewProjectParameter(string parameterName, BuiltInCategory category, ForgeTypeId paramType, bool instance = false)
        {
            BindParameter(_revitDocument, parameterName, category, paramType, instance);
        }

        public void CreatSharedParameters(Document doc, Article article, Element element, BuiltInCategory builtInCategory, bool instance = false)
        {
            CreatSharedParameters(doc, GetAttributes(article.tabs), element, builtInCategory, instance);
        }

        public void CreatSharedParameters(Document doc, List<Attributes> attributes, Element element, BuiltInCategory builtInCategory, bool instance = false)
        {
            Modify(doc, "Create shared parameters", () =>
            {
                // The BIM id and date parameters are bound for every product, before its
                // attributes, so that SetParameter can find them afterwards.
                BindParameter(doc, Constants.Constants.BIM_UUID, builtInCategory, SpecTypeId.String.Text, instance);
                BindParameter(doc, Constants.Constants.BIM_UPDATED_AT, builtInCategory, SpecTypeId.String.Text, instance);
                foreach (Attributes attribute in attributes)
                {
                    // Attributes that name a built-in parameter already exist on the element and
                    // are not bound. SetParameters looks them up by that enum name.
                    if (!_sharedParameterManager.ParameterIsBuiltInParameter(attribute.type))
                    {
                        BindParameter(doc, attribute.name, builtInCategory, _parameterTypeParser.GetForgeTypeId(attribute), instance);
                    }
                }
            });
        }

        public void CreateAndSetSharedParameters(Document doc, SystemProduct systemDataForImport, Element element, BuiltInCategory builtInCategory, bool instance = false)
        {
            List<Attributes> attributes = GetAttributes(systemDataForImport.tabs);
            // One outer transaction, so creating and setting commit or roll back together. The
            // inner Modify calls find the document modifiable and join it.
            Modify(doc, "Create and set shared parameters", () =>
            {
                CreatSharedParameters(doc, attributes, element, builtInCategory, instance);
                // Binding must come before setting, because LookupParameter finds the parameter on
                // the element only once it is bound to the element's category.
                SetParameters(doc, attributes, element);
                SetParameter(element, Constants.Constants.BIM_UUID, systemDataForImport.id);
                SetParameter(element, Constants.Constants.BIM_UPDATED_AT, systemDataForImport.updated_at);
            });
        }

        /// <summary>
        /// Sets the article's attributes and its BIM id and date on the element.
        /// </summary>
        public void SetParameters(Document doc, Article article, Element element)
        {
            Modify(doc, "Set parameters", () =>
            {
                SetParameters(doc, GetAttributes(article.tabs), element);
                SetParameter(element, Constants.Constants.BIM_UUID, article.id);
                SetParameter(element, Constants.Constants.BIM_UPDATED_AT, article.updated_at);
            });
        }

        public void SetParameters(Document doc, List<Attributes> attributes, Element element)
        {
            Modify(doc, "Set parameters", () =>
            {
                foreach (Attributes attribute in attributes)
                {
                    // Enum.Parse throws unless attribute.type is exactly a BuiltInParameter name.
                    Parameter parameter = _sharedParameterManager.ParameterIsBuiltInParameter(attribute.type)
                        ? element.get_Parameter((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), attribute.type))
                        : element.LookupParameter(attribute.name);
                    // A parameter that is not found comes back null, and SetValue skips it.
                    SetValue(parameter, attribute.value);
                }
            });
        }

        public void SetParameter(Element element, string name, string value)
        {
            Modify(element.Document, "Set parameter", () => SetValue(element.LookupParameter(name), value));
        }

        public void SetWallFunction(ElementId createdElementId, string functionType)
        {
            SetFunction(createdElementId, functionType);
        }

        public void SetFloorFunction(ElementId createdElementId, string functionType)
        {
            SetFunction(createdElementId, functionType);
        }

        /// <summary>
        /// Sets on each family type the BIM id of the product type with its name, the product's date, and the attributes.
        /// </summary>
        public bool SetLoadableFamilyTypesParameters(List<ElementId> familyTypesIds, LoadableFamilyProduct loadableFamily, List<Attributes> atributes, List<ProductTypes> productTypes)
        {
            Modify(_revitDocument, "Set family types parameters", () =>
            {
                foreach (ElementId familyTypeId in familyTypesIds)
                {
                    Element familyType = _revitDocument.GetElement(familyTypeId);
                    // Family types are matched to product types by exact name. An unmatched type
                    // gets no BIM id or date here but still receives the attributes.
                    ProductTypes productType = productTypes?.FirstOrDefault(p => p.title == familyType.Name);
                    if (productType != null)
                    {
                        SetParameter(familyType, Constants.Constants.BIM_UUID, productType.bim_uuid);
                        SetParameter(familyType, Constants.Constants.BIM_UPDATED_AT, loadableFamily.updated_at);
                    }
                    SetParameters(_revitDocument, atributes, familyType);
                }
            });
            // Returns true whenever the loop finished without an exception.
            return true;
        }

        /// <summary>
        /// Creates one text parameter per public string field of the storage (prefix prepended) and reads them back from the element.
        /// </summary>
        public List<Attributes> SetHardcodedAttributes(UIApplication app, Element element, BuiltInCategory builtInCategory, IParameterStorage parameterStorage, string prefix = null)
        {
            // Rebinds to the active document when it has changed since the last call, so
            // definitions and bindings go to the right project.
            if (_revitDocument != app.ActiveUIDocument.Document)
            {
                SetRevitDependecies(app);
            }

            List<Attributes> attributes = new List<Attributes>();
            Modify(element.Document, "Set hardcoded attributes", () =>
            {
                // Each public string field holds a parameter name, not a value. Fields of any
                // other type are ignored.
                foreach (FieldInfo field in parameterStorage.GetType().GetFields().Where(f => f.FieldType == typeof(string)))
                {
                    string name = (string)field.GetValue(parameterStorage);
                    // Elements get an instance binding and element types get a type binding. An
                    // existing binding keeps its own kind (see BindParameter).
                    BindParameter(element.Document, prefix + name, builtInCategory, SpecTypeId.String.Text, !(element is ElementType));
                    Parameter parameter = element.LookupParameter(prefix + name);
                    // A parameter still not found on the element after binding is left out of the
                    // result.
                    if (parameter == null) continue;

                    ForgeTypeId dataType = parameter.Definition.GetDataType();
                    // The attribute keeps the name without the prefix. A unit is given only for
                    // parameters stored as double.
                    attributes.Add(new Attributes
                    {
                        name = name,
                        value = parameter.AsValueString(),
                        type = _parameterTypeNames.FirstOrDefault(t => _parameterTypeParser.GetForgeTypeId(new Attributes { type = t }) == dataType) ?? "TEXT",
                        unit = parameter.StorageType == StorageType.Double ? parameter.GetUnitTypeId().TypeId : null,
                    });
                }
            });
            return attributes;
        }

        public bool SetSchemaFields(Element element, string bimID, string bimDate, bool isArticle)
        {
            // Schema names allow only letters, digits and underscores and must start with a
            // letter. So the dashes are dropped and "BIM" is put in front: id "1a-2b" gives
            // "BIM1a2b". There is one schema per BIM id.
            string schemaName = "BIM" + bimID.Replace("-", "");
            Schema schema = Schema.ListSchemas().FirstOrDefault(s => s.SchemaName == schemaName);
            if (schema == null)
            {
                // The GUID is random, so this schema is found again only by its name.
                SchemaBuilder schemaBuilder = new SchemaBuilder(Guid.NewGuid());
                schemaBuilder.SetSchemaName(schemaName);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.AddSimpleField(Constants.Constants.BIM_UUID, typeof(string));
                schemaBuilder.AddSimpleField(Constants.Constants.BIM_UPDATED_AT, typeof(string));
                schemaBuilder.AddSimpleField(Constants.Constants.BIM_Article, typeof(bool));
                schema = schemaBuilder.Finish();
            }

            Entity entity = new Entity(schema);
            entity.Set(Constants.Constants.BIM_UUID, bimID);
            entity.Set(Constants.Constants.BIM_UPDATED_AT, bimDate);
            entity.Set(Constants.Constants.BIM_Article, isArticle);
            Modify(element.Document, "Set schema fields", () => element.SetEntity(entity));
            // Reads the entity back to confirm that the write took effect.
            return element.GetEntity(schema).IsValid();
        }

        /// <summary>
        /// Binds the shared parameter to the category: a new binding, or the existing one reinserted with the category added.
        /// </summary>
        private void BindParameter(Document doc, string name, BuiltInCategory builtInCategory, ForgeTypeId parameterType, bool instance)
        {
            Definition definition = _sharedParameterManager.FinOrCreateDefinition(name, parameterType);
            Category category = Category.GetCategory(doc, builtInCategory);
            ElementBinding existingBinding = doc.ParameterBindings.get_Item(definition) as ElementBinding;
            // Already bound to this category: nothing changes, and the binding keeps its instance
            // or type kind.
            if (existingBinding != null && existingBinding.Categories.Contains(category)) return;

            // ReInsert replaces the whole binding, so the categories already bound must be copied
            // in or they would be dropped.
            CategorySet categories = new CategorySet();
            if (existingBinding != null)
            {
                foreach (Category boundCategory in existingBinding.Categories)
                {
                    categories.Insert(boundCategory);
                }
                // An existing binding keeps its kind; the instance argument applies only to new
                // bindings.
                instance = existingBinding is InstanceBinding;
            }
            categories.Insert(category);

            Binding binding = instance ? (Binding)new InstanceBinding(categories) : new TypeBinding(categories);
            Modify(doc, "Bind " + name, () =>
            {
                if (existingBinding == null)
                {
                    doc.ParameterBindings.Insert(definition, binding, GroupTypeId.Data);
                }
                else
                {
                    doc.ParameterBindings.ReInsert(definition, binding, GroupTypeId.Data);
                }
            });
        }

        /// <summary>
        /// Sets the value by the parameter's type: yes/no as 0 or 1, text as it is, numbers in the document's display units.
        /// </summary>
        private static void SetValue(Parameter parameter, string value)
        {
            // A null parameter, a read-only parameter or a null value sets nothing and raises no
            // error.
            if (parameter == null || parameter.IsReadOnly || value == null) return;

            ForgeTypeId dataType = parameter.Definition.GetDataType();
            if (dataType == SpecTypeId.Boolean.YesNo)
            {
                // Only "1", "true" and "yes" (in any case) count as yes. Any other text, including
                // "0" or an empty string, sets no.
                bool yes = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("yes", StringComparison.OrdinalIgnoreCase);
                parameter.Set(yes ? 1 : 0);
            }
            else if (parameter.StorageType == StorageType.String)
            {
                parameter.Set(value);
            }
            else
            {
                // SetValueString parses the text in the document's display units, so "300" in a
                // millimetre project means 300 mm.
                parameter.SetValueString(value);
            }
        }

        /// <summary>
        /// Sets the type's Function parameter from the function text ("Exterior", "Interior", ...).
        /// </summary>
        private void SetFunction(ElementId elementId, string functionType)
        {
            // A missing element, or an element without a Function parameter, leaves everything
            // unchanged.
            Parameter parameter = _revitDocument.GetElement(elementId)?.get_Parameter(BuiltInParameter.FUNCTION_PARAM);
            // The text is parsed case-insensitively against WallFunction names, and TryParse also
            // accepts numeric text. Unknown text does nothing.
            if (parameter == null || !Enum.TryParse(functionType, true, out WallFunction function)) return;
            Modify(_revitDocument, "Set function", () => parameter.Set((int)function));
        }

        private static List<Attributes> GetAttributes(List<MaterialTabs> tabs)
        {
            return tabs.SelectMany(tab => tab.attributes).ToList();
        }

        /// <summary>
        /// Runs the change in the caller's open transaction, or in a transaction of its own when none is open.
        /// </summary>
        private static void Modify(Document doc, string name, Action change)
        {
            // A new transaction cannot start while one is open, so the change joins the caller's
            // transaction and commits or rolls back with it.
            if (doc.IsModifiable)
            {
                change();
                return;
            }

            // If change throws, the transaction is disposed without Commit, which rolls the change
            // back.
            using (Transaction transaction = new Transaction(doc, name))
            {
                transaction.Start();
                change();
                transaction.Commit();
            }
        }
    }
}
