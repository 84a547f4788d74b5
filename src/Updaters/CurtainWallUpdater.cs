using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System.Collections.Generic;

namespace GalreRo.Updaters
{
    public class CurtainWallUpdater : BaseUpdater
    {
        public CurtainWallUpdater(UIApplication uiapp, string data, ImportStructure elementDataFromJson) : base(uiapp, data, elementDataFromJson)
        {
        }

        public override EventResult Update(bool sandboxProp = false)
        {
            var importData = _structureParser.GetProduct(this.ImportData);
            // The system_type string picks the element class that is searched for the curtain
            // wall's BIM id.
            System.Type wallType = _mapping.MappingElementTypeByString(_curtainWallForUpdate.system_type);
            Element elementForUpdate = _elementCollector.GetElementByGUUID(revitDocument, wallType, Constants.Constants.BIM_UUID, _curtainWallForUpdate.id);
            // No element carries that BIM id: the dialog is shown here and FE_Show_Erorr_Message
            // is cleared.
            if (elementForUpdate == null)
            {
                TaskDialog.Show("Error", "The element cannot be updated, because it does not exists");
                eventResult.Status = false;
                eventResult.FE_Show_Erorr_Message = false;
                return eventResult;
            }

            eventResult.Product_Type = importData.import_type.ToUpper();
            eventResult.Product_Name = _curtainWallForUpdate.name;
            eventResult.Product_ID = _curtainWallForUpdate.id;
            List<Attributes> attributes = new List<Attributes>();

            foreach (var tab in _curtainWallForUpdate.tabs)
            {
                attributes
                    .AddRange(tab.attributes);
            }

            // Only attribute values and the date are written. Nothing is bound here, so attributes
            // without an existing parameter are skipped.
            _typeSharedParameterManager.SetParameters(revitDocument, attributes, elementForUpdate);
            _typeSharedParameterManager.SetParameter(elementForUpdate, Constants.Constants.BIM_UPDATED_AT, _curtainWallForUpdate.updated_at);
            eventResult.Status = true;
            return eventResult;
        }
    }
}
