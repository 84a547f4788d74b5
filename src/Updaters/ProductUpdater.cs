/*
 * Updates an already imported loadable family product from new import data. The family is located
 * through its BIM schema identifier, using the first article's id when the product has articles
 * and the product id otherwise. The matching family file is then downloaded and opened, used to
 * refresh the family types, and closed without saving. Shared parameters, schema fields and
 * per-type parameters are written afterwards. The outcome goes into the event result, whose Status
 * turns false when the family is missing or could not be updated.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalreRo.Updaters
{
    internal class ProductUpdater : BaseUpdater
    {
        public ProductUpdater(UIApplication uiapp, string data, ImportStructure elementDataFromJson)
            : base(uiapp, data, elementDataFromJson)
        {
            // Binds the types manager to this application before Update uses it.
            _typesManager.SetRevitDocument(uiapp);
        }

        public override EventResult Update(bool sandboxProp)
        {
            var productGroup = _structureParser.GetProduct(this.ImportData);
            LoadableFamilyProduct productForUpdate = productGroup.product;

            eventResult.Product_Type = productGroup.import_type.ToUpper();
            eventResult.Product_Name = productForUpdate.name;
            eventResult.Product_ID = productForUpdate.id;
            // Collected before the branches; the article branch keeps this list for the per-type
            // parameters at the end.
            List<Attributes> attributes = _productManager.GetAllAttributes(productForUpdate);
            List<ProductTypes> productTypes = productForUpdate.family_types;
            Family family = null;
            var productID = productForUpdate.id;
            // Always true here; it is passed to UpdateFamilyTypes in both branches.
            Boolean sameUpdatedProduct = true;
            Family existingFamily = null;
            var productLastUpdatedAt = productForUpdate.updated_at;
            // Set to true only in the article branch and forwarded to SetSchemaFields.
            bool productTypewithArticle = false;
            if (productForUpdate.articles.Count() != 0)
            {
                existingFamily =
                    _elementCollector.GetElementBySchemaGUUID(revitDocument, typeof(Family), Constants.Constants.BIM_UUID, productForUpdate.articles.FirstOrDefault().id) as Family;
            }
            else
            {
                existingFamily =
                _elementCollector.GetElementBySchemaGUUID(revitDocument, typeof(Family), Constants.Constants.BIM_UUID, productForUpdate.id) as Family;
            }

            var existingFamilyType = existingFamily != null ? revitDocument.GetElement(existingFamily.GetFamilySymbolIds().FirstOrDefault()) as FamilySymbol : null;
            // Only a product with articles must already exist; a product without articles goes on
            // to the download even when no family was found.
            if (existingFamilyType == null && productForUpdate.articles.Count() != 0)
            {
                TaskDialog.Show("Error", "The element cannot be updated, because it does not exists");
                eventResult.FE_Show_Erorr_Message = false;

                eventResult.Status = false;
                return eventResult;
            }

            BuiltInCategory productEnumCategory = existingFamilyType != null
                ? (BuiltInCategory)existingFamilyType.Family.FamilyCategoryId.Value
                : BuiltInCategory.INVALID;

            // Without articles the product's own file is used, and parameters come from its tabs.
            if (productForUpdate.articles.Count == 0)
            {
                var familyPath = _httpRequest.FamilyDownloadProccess(revitDocument, productForUpdate.file_url, productForUpdate.file_name);
                Document doc = app.Application.OpenDocumentFile(familyPath);

                // The downloaded family document is closed without saving on success and on
                // failure alike, and the failure is rethrown to the caller.
                try
                {
                    family = _typesManager.UpdateFamilyTypes(doc, productForUpdate.file_name, sameUpdatedProduct, eventResult, sandboxProp);
                    doc.Close(false);
                }
                catch (Exception ex)
                {
                    eventResult.FE_Show_Erorr_Message = false;
                    doc.Close(false);
                    throw ex;
                }

                // A null family means the update produced nothing; no parameters are written.
                if (family == null)
                {
                    eventResult.Status = false;
                    eventResult.FE_Show_Erorr_Message = false;
                    return eventResult;
                }

                // Parameters are written to the first type of the reloaded family.
                existingFamilyType = revitDocument.GetElement(family.GetFamilySymbolIds().ToList().FirstOrDefault()) as FamilySymbol;
                // The update timestamp is written even when the product has no tabs.
                _typeSharedParameterManager.SetParameter(existingFamilyType, Constants.Constants.BIM_UPDATED_AT, productForUpdate.updated_at);
                productEnumCategory = (BuiltInCategory)existingFamilyType.Family.FamilyCategoryId.Value;
                if (productForUpdate.product_tabs.Count != 0)
                {
                    attributes = _productManager.GetAllAttributes(productForUpdate);
                    _typeSharedParameterManager.CreatSharedParameters(revitDocument, attributes, existingFamilyType, productEnumCategory, false);
                    _typeSharedParameterManager.SetParameter(existingFamilyType, Constants.Constants.BIM_UUID, productID);
                    _typeSharedParameterManager.SetParameter(existingFamilyType, Constants.Constants.BIM_UPDATED_AT, productForUpdate.updated_at);
                    _typeSharedParameterManager.SetParameters(revitDocument, attributes, existingFamilyType);
                }
            }
            else
            {
                // With articles, only the first article is used: its id, timestamp, family types
                // and file replace the product's values for everything below.
                Article articleForCurrentProduct = productForUpdate.articles.FirstOrDefault();
                // to set the article attributes to the product ID parameter id of the wits will be the
                // same as the article itself
                productID = articleForCurrentProduct.id;
                productTypewithArticle = true;
                productLastUpdatedAt = articleForCurrentProduct.updated_at;
                productTypes = articleForCurrentProduct.family_types;

                var pathForUpdatedFamily = _httpRequest.FamilyDownloadProccess(revitDocument,
                    articleForCurrentProduct.file_url, articleForCurrentProduct.file_name);
                Document doc = app.Application.OpenDocumentFile(pathForUpdatedFamily);

                try
                {
                    // Here the product name is passed, whereas the branch above passes the file
                    // name.
                    family = _typesManager.UpdateFamilyTypes(doc, productForUpdate.name, sameUpdatedProduct, eventResult, sandboxProp);
                    doc.Close(false);
                }
                catch (Exception ex)
                {
                    eventResult.FE_Show_Erorr_Message = false;
                    doc.Close(false);
                    throw ex;
                }

                if (family == null)
                {
                    eventResult.Status = false;
                    eventResult.FE_Show_Erorr_Message = false;

                    return eventResult;
                }

                var familyType = revitDocument.GetElement(family.GetFamilySymbolIds().ToList().FirstOrDefault()) as FamilySymbol;
                productEnumCategory = (BuiltInCategory)familyType.Family.FamilyCategoryId.Value;
                _typeSharedParameterManager.CreatSharedParameters(revitDocument, articleForCurrentProduct, familyType, productEnumCategory, false);
                _typeSharedParameterManager.SetParameters(revitDocument, articleForCurrentProduct, familyType);
            }

            // productID and productLastUpdatedAt hold the article's values when an article was
            // used, e.g. the schema then gets the article id instead of the product id.
            List<ElementId> listOfTypeIds = _typesManager.GetListOfTypeIds(family);
            _typeSharedParameterManager.SetSchemaFields(family, productID, productLastUpdatedAt, productTypewithArticle);
            // The final status comes only from writing parameters across all types of the family.
            eventResult.Status = _typeSharedParameterManager.SetLoadableFamilyTypesParameters(listOfTypeIds, productForUpdate, attributes, productTypes);
            return eventResult;
        }
    }
}
