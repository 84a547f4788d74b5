/*
 * Imports a loadable family product into the open Revit project and writes its attribute data onto
 * the family's types. Import reads the product record and downloads and loads a family file,
 * either for the product itself when it has no articles or for its first article. It then creates
 * and fills shared parameters on the family's first symbol, or on a symbol duplicated under the
 * article's name. It ends by writing schema fields and per-type parameters for the family's type
 * ids and returns the shared result object.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System;
using System.Linq;

namespace GalreRo.Importers
{
    public class ProductTypeImport : BaseImporter
    {
        public ProductTypeImport(UIApplication uiapp, string data) : base(uiapp, data)
        {
            // The types manager gets the Revit document at construction, so it is ready before
            // Import calls LoadFamilyTypes and GetListOfTypeIds.
            _typesManager.SetRevitDocument(uiapp);
        }

        /// <summary>
        /// Every path returns the same eventRsults object: Status false means failure, and
        /// FE_Show_Erorr_Message tells the front end whether to show an error. Exceptions from
        /// loading a family file reach the caller after the opened family document is closed.
        /// </summary>
        public override EventResult Import(ImportStructure elementDataFromJson, bool sandboxProp = false)
        {
            LoadableFamilyProduct loadableFamilyProductData = elementDataFromJson.product;
            Family family = null;

            #region Soft Codet Component Type
            BuiltInCategory builtInCategory = default(BuiltInCategory);
            FamilySymbol firstFamilyType = null;
            bool isFamilyTypeDuplicated = false;

            eventRsults.Product_Type = elementDataFromJson.import_type.ToUpper();
            eventRsults.Product_Name = loadableFamilyProductData.name;
            eventRsults.Product_ID = loadableFamilyProductData.id;
            #endregion

            var allAttributesList = _productManager.GetAllAttributes(loadableFamilyProductData);
            // These three values start at product level and are replaced by the first article's
            // values when an article exists. SetSchemaFields and SetLoadableFamilyTypesParameters
            // use them at the end.
            var familyTypes = loadableFamilyProductData.family_types;
            var bimId = loadableFamilyProductData.id;
            var bimUpdateAt = loadableFamilyProductData.updated_at;
            // Stays true when the product has articles, and becomes false when the product itself
            // carries the family file.
            var IsAppliedToParentBimProduct = true;

            // A product without articles is imported from its own file. With articles, this block
            // is skipped and only the first article is used below.
            if (loadableFamilyProductData.articles.Count == 0)
            {
                IsAppliedToParentBimProduct = false;

                if (loadableFamilyProductData.file_url != null 
                    && loadableFamilyProductData.file_name != null 
                    && loadableFamilyProductData.file_url != string.Empty
                    && loadableFamilyProductData.file_name != string.Empty)
                {

                    // The downloaded family file is opened as a separate document and closed with
                    // true after loading, also when loading throws.
                    var familyLibraryDestPath = _httpRequest.FamilyDownloadProccess(revitDocument, loadableFamilyProductData.file_url, loadableFamilyProductData.file_name);
                    var doc = app.Application.OpenDocumentFile(familyLibraryDestPath);

                    try
                    {
                        family = _typesManager.LoadFamilyTypes(
                        doc,
                        loadableFamilyProductData.file_name,
                        isFamilyTypeDuplicated,
                        eventRsults, sandboxProp);
                        doc.Close(true);
                    }
                    catch(Exception ex)
                    {
                        // Clears the error flag before rethrowing, so the failure is marked as one
                        // the front end should not show.
                        eventRsults.FE_Show_Erorr_Message = false;
                        doc.Close(true);
                        throw ex;
                    }
                }

                // Returns early when no family was loaded and the loader left Status false. If
                // Status is true but there is still no family, the else branch below marks the
                // failure and asks for an error message.
                if (family == null && !eventRsults.Status)
                {
                    eventRsults.Status = false;
                    return eventRsults;
                }
  
                if (family != null)
                {
                    builtInCategory = (BuiltInCategory)family.FamilyCategoryId.Value;
                    // Only the family's first symbol id is used. Parameters are created for the
                    // family's category, and the BIM id and update time are written before the
                    // remaining attribute values.
                    firstFamilyType = revitDocument.GetElement(family.GetFamilySymbolIds().ToList().FirstOrDefault()) as FamilySymbol;
                    _typeSharedParameterManager.CreatSharedParameters(revitDocument, allAttributesList, firstFamilyType, builtInCategory);
                    _typeSharedParameterManager.SetParameter(firstFamilyType, Constants.Constants.BIM_UUID, loadableFamilyProductData.id);
                    _typeSharedParameterManager.SetParameter(firstFamilyType, Constants.Constants.BIM_UPDATED_AT, loadableFamilyProductData.updated_at);
                    _typeSharedParameterManager.SetParameters(revitDocument, allAttributesList, firstFamilyType);
                }
                else
                {
                    eventRsults.Status = false;
                    eventRsults.FE_Show_Erorr_Message = true;
                    return eventRsults;
                }
            }

            // Only the first article is imported. Its id, update time and family types replace the
            // product-level values.
            var productType = loadableFamilyProductData.articles.FirstOrDefault();

            if (productType != null)
            {
                bimId = productType.id;
                bimUpdateAt = productType.updated_at;
                familyTypes = productType.family_types;
                ElementType duplicatedFamilySymbol = null;

                if (productType.file_name != string.Empty && productType.file_name != null && productType.file_url != string.Empty && productType.file_url != null)
                {
                    var familyLibraryDestPath = _httpRequest.FamilyDownloadProccess(revitDocument, productType.file_url, productType.file_name);
                    var doc = app.Application.OpenDocumentFile(familyLibraryDestPath);

                    try
                    {
                        family = _typesManager.LoadFamilyTypes(
                        doc,
                        productType.file_name,
                        isFamilyTypeDuplicated,
                        eventRsults, sandboxProp);
                        doc.Close(true);
                    }
                    catch(Exception ex)
                    {
                        eventRsults.FE_Show_Erorr_Message = false;
                        doc.Close(true);
                        throw ex;
                    }
                }

                if (family != null)
                {
                     firstFamilyType = revitDocument.GetElement(family.GetFamilySymbolIds().ToList().FirstOrDefault()) as FamilySymbol;
                }
                
                if (productType.file_name != string.Empty 
                    && productType.file_name != null 
                    && productType.file_url != string.Empty 
                    && productType.file_url != null)
                {
                    // Same early return as for the product: a missing family with Status false
                    // stops the import here.
                    if (family == null && !eventRsults.Status)
                    {
                        eventRsults.Status = false;
                        return eventRsults;
                    }

                    firstFamilyType = revitDocument.GetElement(family.GetFamilySymbolIds().ToList().FirstOrDefault()) as FamilySymbol;
                    builtInCategory = (BuiltInCategory)family.FamilyCategoryId.Value;
                    _typeSharedParameterManager.CreatSharedParameters(revitDocument, productType, firstFamilyType, builtInCategory);
                    _typeSharedParameterManager.SetParameters(revitDocument, productType, firstFamilyType);
                }
                else
                {
                    // Without an article file, a symbol of the current family is looked up by the
                    // family's name and copied under the article's name in its own transaction.
                    FamilySymbol famSym = _elementCollector.GetFamilySymbolsByFamilyName(revitDocument, family.Name);

                    using(Transaction transaction = new Transaction(revitDocument, "Dcuplicate loadable family"))
                    {
                        transaction.Start();
                        duplicatedFamilySymbol = famSym.Duplicate(productType.name);
                        transaction.Commit();
                    }

                }

                // With an article file, nothing was duplicated, so the create and set calls run
                // again on the first symbol. A duplicated symbol receives the article's parameters
                // instead, and without a family, Status is set false.
                if (family != null && duplicatedFamilySymbol == null)
                {
                    _typeSharedParameterManager.CreatSharedParameters(revitDocument, productType, firstFamilyType, builtInCategory);
                    _typeSharedParameterManager.SetParameters(revitDocument, productType, firstFamilyType);
                }
                else if (family != null && duplicatedFamilySymbol != null)
                {
                    _typeSharedParameterManager.CreatSharedParameters(revitDocument, productType, duplicatedFamilySymbol, builtInCategory);
                    _typeSharedParameterManager.SetParameters(revitDocument, productType, duplicatedFamilySymbol);
                }
                else
                {
                    eventRsults.Status = false;
                }
            }

            var elementsOfloadableFamilyType = _typesManager.GetListOfTypeIds(family);

            // Schema fields record the BIM id and update time the family came from, and whether
            // they belong to the parent product (articles present) or to the product itself.
            _typeSharedParameterManager.SetSchemaFields(family, bimId, bimUpdateAt, IsAppliedToParentBimProduct);

            // The final Status is whatever this call returns, overriding any Status set above.
            eventRsults.Status = _typeSharedParameterManager
                .SetLoadableFamilyTypesParameters(elementsOfloadableFamilyType, loadableFamilyProductData, allAttributesList, familyTypes);

            return eventRsults;
        }
    }
}
