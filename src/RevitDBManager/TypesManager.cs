/*
 * Creates and loads Revit element and family types in the active project. SetRevitDocument must
 * run first, because it sets the document, UI application and collector that the lookups and loads
 * read. CreateNewElementTypeObjectFromExistingOne duplicates a template type under a new name or
 * returns the one that already exists. LoadFamilyTypes and UpdateFamilyTypes open a transaction on
 * a family document, compare its type names with the symbols of that family already in the
 * project, let the user pick types in SelectType, delete the rest, and load the family into the
 * project.
 */
using GalreRo.Collector;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using GalreRo.Windows_Forms;
using GalreRo.ExternalEvents.Result;
using GalreRo.RevitDBManager.Interfaces;

namespace GalreRo.RevitDBManager
{
	public class TypesManager : ITypesManager
	{
		private Document revitDocument;
		private ElementCollector _element_collector;

		private UIApplication _application;
		/// <summary>
		/// If any lookup or load runs before this, the fields are still null and the first use
		/// throws NullReferenceException.
		/// </summary>
		public void SetRevitDocument(UIApplication app)
		{
			revitDocument = app.ActiveUIDocument.Document;
			_element_collector = new ElementCollector();
			_application = app;
		}

		/// <summary>
		/// The existence test looks at name and category only. If the name is absent, the first
		/// matching template is duplicated, which needs an open transaction on the project document
		/// from the caller. If it is present, the type is fetched by name, class and category and
		/// can come back null.
		/// </summary>
		public Element CreateNewElementTypeObjectFromExistingOne(string typeName, Type classTypeOfTheElement, BuiltInCategory categoryOfTheType)
		{
			if (!TypeWithSpecifiedNameAndClassTypeExists(typeName, classTypeOfTheElement, categoryOfTheType))
			{
				var originalElementType = GetExistingElementTypeObject(classTypeOfTheElement, categoryOfTheType) as ElementType;
				var newType = originalElementType.Duplicate(typeName);

				return newType;
			}
			else
				return GetExistingElementTypeByName(typeName, classTypeOfTheElement, categoryOfTheType);
		}

		/// <summary>
		/// Compares Name case-sensitively with every element in the category, instances and types
		/// alike; the class argument plays no part in the match.
		/// </summary>
		private bool TypeWithSpecifiedNameAndClassTypeExists(string nameOfTheType, Type classTypeOfTheElement, BuiltInCategory categoryOfTheType)
		{
			var elementsCollector = new FilteredElementCollector(revitDocument).OfCategory(categoryOfTheType);
			var elements = elementsCollector.ToList();

			foreach (var item in elements)
			{
				if (item.Name == nameOfTheType)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first element whose runtime class is exactly elementType (a subclass does
		/// not match) and whose category id equals the category. For any class but
		/// WallFoundationType the element must also have a non-null compound structure. Returns
		/// null when nothing matches.
		/// </summary>
		private Element GetExistingElementTypeObject(Type elementType, BuiltInCategory categoryOfTheType)
		{
			var elementsCollector = new FilteredElementCollector(revitDocument).OfCategory(categoryOfTheType);
			var elements = elementsCollector.ToList();
			Element resultElement = null;
			var elementCategory = new ElementId(categoryOfTheType);

			if (elementType != typeof(WallFoundationType))
			{
				foreach (var item in elements)
				{
					if (item.GetType() == elementType && (item as HostObjAttributes).GetCompoundStructure() != null && item.Category.Id == elementCategory)
					{
						var element = item as HostObjAttributes;
						resultElement = element;
						return element;
					}
				}
			}
			else
			{
				foreach (var item in elements)
				{
					if (item.GetType() == elementType)
					{
						if (item.Category.Id == elementCategory)
						{
							resultElement = item;
							return resultElement;
						}
					}
				}
			}
			return resultElement;
		}

		/// <summary>
		/// Returns the first exact-name match among elements of both the given class and the
		/// category, or null; OfClass and OfCategory narrow the collector in place, so their
		/// results need no reassignment.
		/// </summary>
		private Element GetExistingElementTypeByName(string name, Type classTypeOfTheElement, BuiltInCategory categoryOfTheType)
		{
			var elementsCollector = new FilteredElementCollector(revitDocument);
			elementsCollector.OfClass(classTypeOfTheElement).OfCategory(categoryOfTheType);

			var elements = elementsCollector.ToList();
			foreach (var item in elements)
			{
				if (item.Name == name)
					return item;
			}
			return null;
		}
		public List<string> GetListOfTypeNames(FamilyTypeSet fts)
		{
			List<string> tl = new List<string>();
			foreach (FamilyType ft in fts)
			{
				tl.Add(ft.Name);
			}
			return tl;
		}
		public List<ElementId> GetListOfTypeIds(Family family)
		{
			var familySymbols = family.GetFamilySymbolIds();
			List<ElementId> listElementId = new List<ElementId>();
			foreach (var id in familySymbols)
			{
				listElementId.Add(id);
			}
			return listElementId;
		}
		/// <summary>
		/// Returns the loaded Family, or null when the user cancels (Status set true) or when every
		/// type already exists; both null cases set FE_Show_Erorr_Message false.
		/// </summary>
		public Family LoadFamilyTypes(Document familyDoc, string loadanleFamilyName, bool disableMoveButtons, EventResult eventResult, bool sandboxProp)
		{
			FamilyLoadOption fLoadOptionClass = new FamilyLoadOption();
			bool overwriteParameterValues = true;
			fLoadOptionClass.OnFamilyFound(true, out overwriteParameterValues);
			Family tempFamily = null;
			// The transaction is on familyDoc, not the project, and holds the type deletions;
			// rolling it back or leaving it uncommitted discards them.
			using (Transaction tTransactionClass = new Transaction(familyDoc, "FakeLoading"))
			{
				tTransactionClass.Start();

				var tempSymbol = null as FamilySymbol;

				var fts = familyDoc.FamilyManager.Types;
				var notImportedFamSymbols = GetListOfTypeNames(fts);

				if (notImportedFamSymbols.Count() == 0)
				{
					notImportedFamSymbols.Add(loadanleFamilyName);
				}
				var importedFamSymbols = ImportedFamilySymbols(loadanleFamilyName, tempSymbol, notImportedFamSymbols);
				// New type names, sorted. Example: family types A, B, C with B already in the
				// project gives excepted = [A, C].
				List<string> excepted = notImportedFamSymbols.Except(importedFamSymbols).OrderBy(e => e).ToList();
				GetFamilyImportedSymbols(familyDoc, ref importedFamSymbols, ref excepted);
				if (excepted.FirstOrDefault() != null && excepted.FirstOrDefault() != " ")
				{
					using SelectType selectType = new SelectType(excepted, familyDoc, loadanleFamilyName, disableMoveButtons, importedFamSymbols);
					// On false (cancel, or nothing imported) the deletions are rolled back and
					// null is returned; otherwise the commit keeps them, so only the chosen types
					// are loaded.
					bool result = SelectedTypesForLoad(familyDoc, sandboxProp, fts, excepted, selectType);
					if (result == false)
					{
						tTransactionClass.RollBack();
						eventResult.Status = true;
						eventResult.FE_Show_Erorr_Message = false;
						return null;
					}
					tTransactionClass.Commit();
					tempFamily = familyDoc.LoadFamily(revitDocument, fLoadOptionClass);
				}
				else if (excepted.FirstOrDefault() == null || excepted.FirstOrDefault() == " ")
				{
					if (importedFamSymbols.Count == 0)
					{
						tempFamily = familyDoc.LoadFamily(revitDocument, fLoadOptionClass);
					}
					else
					{
						TaskDialog.Show("Info", "Product already exists");
						eventResult.FE_Show_Erorr_Message = false;
						tempFamily = null;
					}
				}
				else
				{
					TaskDialog.Show("Info", "Product already exists");
					eventResult.FE_Show_Erorr_Message = false;
					tempFamily = null;
				}
			}
			return tempFamily;
		}
		/// <summary>
		/// Acts only when no new types were found. It reads BIM_UUID on the first project element
		/// named like familyDoc.Title. If that parameter is missing, the new list becomes the
		/// imported names whose symbols lack a value. If it is null or empty, every imported name
		/// moves to the new list and the imported list is emptied, so those types are offered
		/// again.
		/// </summary>
		private void GetFamilyImportedSymbols(Document familyDoc, ref List<string> importedFamSymbols, ref List<string> notImportedFamSymbols)
		{
			var elem = _element_collector.GetAllElementsByName(_application, familyDoc.Title).FirstOrDefault();
			if (elem != null)
			{
				var elemBimParam = elem.LookupParameter(Constants.Constants.BIM_UUID);
				if (elemBimParam == null && notImportedFamSymbols.Count == 0)
				{
					notImportedFamSymbols = CheckSymbolsForBIMUUID(familyDoc, importedFamSymbols);
				}
				if (elemBimParam != null && notImportedFamSymbols.Count == 0)
				{
					if (elemBimParam.AsString()==null || elemBimParam.AsString()=="")
					{
						notImportedFamSymbols = importedFamSymbols;
						importedFamSymbols = new List<string>();
					}
				}
			}
		}

		/// <summary>
		/// Keeps a name when a matching FamilySymbol of familyDoc.Title's family has no BIM_UUID
		/// parameter or a null value (an empty string is not kept). A name is added once for each
		/// such symbol, and any exception during its lookup also keeps it.
		/// </summary>
		private List<string> CheckSymbolsForBIMUUID(Document familyDoc, List<string> importedFamSymbols)
		{
			List<string> result = new List<string>();
			foreach (var family in importedFamSymbols)
			{
				try
				{
					var symbols = _element_collector.GetAllElementsByName(_application, family);
					foreach (var sym in symbols)
					{
						var sym_as_symb = sym as FamilySymbol;
						if (sym_as_symb != null)
						{
							if (sym_as_symb.FamilyName == familyDoc.Title)
							{
								var symParam = sym_as_symb.LookupParameter(Constants.Constants.BIM_UUID);
								if (symParam == null)
								{
									result.Add(family);
								}
								else if (symParam != null && symParam.AsString() == null)
								{
									result.Add(family);
								}
							}
						}
					}
				}
				catch
				{
					result.Add(family);
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same name comparison as LoadFamilyTypes, but shows the dialog only when some
		/// types already exist in the project; on every path except cancel it commits and loads the
		/// family.
		/// </summary>
		public Family UpdateFamilyTypes(Document familyDoc, string loadanleFamilyName, bool disableMoveButtons, EventResult eventResult, bool sandboxProp)
		{
			FamilyLoadOption fLoadOptionClass = new FamilyLoadOption();
			fLoadOptionClass.OnFamilyFound(true, out bool overwriteParameterValues);
			Family tempFamily = null;
			using (Transaction tTransactionClass = new Transaction(familyDoc, "FakeLoading"))
			{
				tTransactionClass.Start();

				var tempSymbol = null as FamilySymbol;

				var fts = familyDoc.FamilyManager.Types;
				var notImportedFamSymbols = GetListOfTypeNames(fts);

				if (notImportedFamSymbols.Count() == 0)
				{
					notImportedFamSymbols.Add(loadanleFamilyName);
				}
				var symbFamImported = ImportedFamilySymbols(loadanleFamilyName, tempSymbol, notImportedFamSymbols);
				// Example: family types ' ', A, B with A already in the project gives [B]; the
				// single-space name is dropped.
				var typesForCreate = notImportedFamSymbols.Except(symbFamImported).OrderBy(e => e).Where(e => e != " ").ToList();

				using SelectType selectType = new SelectType(typesForCreate, familyDoc, loadanleFamilyName, disableMoveButtons, symbFamImported);

				if (symbFamImported.Count != 0)
				{
					bool result = SelectedTypesForLoad(familyDoc, sandboxProp, fts, typesForCreate, selectType);
					if (result == false)
					{
						tTransactionClass.RollBack();
						eventResult.Status = true;
						eventResult.FE_Show_Erorr_Message = false;
						return null;
					}

				}
				tTransactionClass.Commit();
				tempFamily = familyDoc.LoadFamily(revitDocument, fLoadOptionClass);

				// This check runs after the load above. With exactly one new type, no project
				// symbols cause the family to load again, while existing symbols set the result to
				// null.
				if (typesForCreate.Count == 1)
				{
					if (symbFamImported.Count == 0)
					{
						tempFamily = familyDoc.LoadFamily(revitDocument, fLoadOptionClass);
					}
					else
					{
						eventResult.FE_Show_Erorr_Message = false;
						tempFamily = null;

					}
				}
			}
			return tempFamily;
		}
		/// <summary>
		/// Returns true with no dialog when sandboxProp is true. Otherwise it shows SelectType
		/// modally, and Cancel returns false. Any other result deletes each type not in
		/// elementTypeToImport (except a single-space name) by making it current and calling
		/// DeleteCurrentType, then returns false if importedElements is false.
		/// </summary>
		private bool SelectedTypesForLoad(Document familyDoc, bool sandboxProp, FamilyTypeSet fts, List<string> notImportedFamSymbols, SelectType selectType)
		{
			bool result = true;
			if (sandboxProp == false)
			{
				var dr = selectType.ShowDialog();

				if (dr == System.Windows.Forms.DialogResult.Cancel)
				{
					result = false;
				}
				else
				{
					if (selectType.importedElements == false)
					{
						result = false;
					}
					foreach (FamilyType item in fts)
					{
						if (!selectType.elementTypeToImport.Contains(item.Name) && item.Name != " ")
						{
							familyDoc.FamilyManager.CurrentType = item;
							familyDoc.FamilyManager.DeleteCurrentType();
						}
					}
					selectType.Close();
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the symbol names of the first project element called loadanleFamilyName,
		/// skipping ids that no longer resolve; the list is empty when that element is missing or
		/// is not a Family.
		/// </summary>
		private List<string> ImportedFamilySymbols(string loadanleFamilyName, FamilySymbol tempSymbol, List<string> symbNames)
		{
			List<string> importedFamSymbols = new List<string>();

			Family element = _element_collector.GetAllElementsByName(_application, loadanleFamilyName).FirstOrDefault() as Family;
			if (element == null)
			{
				return importedFamSymbols;
			}
			foreach (var processedSymbol in element.GetFamilySymbolIds())
			{
				var imported = revitDocument.GetElement(processedSymbol);
				if (imported != null)
				{
					importedFamSymbols.Add(imported.Name);
				}
			}
			return importedFamSymbols;
		}
	}
}
