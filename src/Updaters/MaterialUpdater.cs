using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System.Linq;

namespace GalreRo.Updaters
{
    public class MaterialUpdater : BaseUpdater
    {
        public MaterialUpdater(UIApplication uiapp, string data, ImportStructure elementDataFromJson) : base(uiapp, data, elementDataFromJson)
        {
        }

        public override EventResult Update(bool sandboxProp = false)
        {
            var importData = _structureParser.GetProduct(this.ImportData);
            eventResult.Product_Type = importData.import_type.ToUpper();
            // The result names the first material; the name and id are null when the list is
            // empty.
            eventResult.Product_Name = _materialsForUpdate.FirstOrDefault()?.name;
            eventResult.Product_ID = _materialsForUpdate.FirstOrDefault()?.id;

            // One transaction covers all materials, so one missing material undoes the updates
            // made before it.
            using (Transaction t = new Transaction(revitDocument, "Material Update"))
            {
                t.Start();
                foreach (var material in _materialsForUpdate)
                {
                    foreach (var materialArticle in material.articles)
                    {
                        var existingMaterial = _elementCollector.GetElementByGUUID(revitDocument, typeof(Material),
                            Constants.Constants.M_BIM_UUID, materialArticle.id) as Material;
                        if (existingMaterial == null)
                        {
                            // Rolled back before the dialog, so no partial update stays in the
                            // document.
                            t.RollBack();
                            TaskDialog.Show("Error", "The element cannot be updated, because it does not exists");
                            eventResult.Status = false;
                            eventResult.FE_Show_Erorr_Message = false;
                            return eventResult;
                        }
                        _materialsManager.UpdateMaterial(existingMaterial, materialArticle);
                    }
                }
                t.Commit();
            }

            eventResult.Status = true;
            return eventResult;
        }
    }
}
