/*
 * Updates the parameters of an existing stair type matched by its BIM identifier, or reports
 * failure when that type cannot be found.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using System;
using System.Collections.Generic;

namespace GalreRo.Updaters
{
    public class StairTypeUpdater : BaseUpdater
    {
        public StairTypeUpdater(UIApplication uiapp, string data, ImportStructure elementDataFromJson) : base(uiapp, data, elementDataFromJson)
        {
        }

        public override EventResult Update(bool sandboxProp = false)
        {
            // Parsed only for its import type; the stair values come from an inherited field.
            var importData = _structureParser.GetProduct(this.ImportData);
            Element elementForUpdate = _elementCollector.GetElementByGUUID(revitDocument, typeof(StairsType), Constants.Constants.BIM_UUID, _stairForUpdate.id);
            if (elementForUpdate == null)
            {
                // Returns before the event result gets a product type, name or id.
                TaskDialog.Show("Error", "The element cannot be updated, because it does not exists");
                eventResult.Status = false;
                eventResult.FE_Show_Erorr_Message = false;
                return eventResult;
            }

            eventResult.Product_Type = importData.import_type.ToUpper();
            eventResult.Product_Name = _stairForUpdate.name;
            eventResult.Product_ID = _stairForUpdate.id;
            List<Attributes> attributes = new List<Attributes>();

            // Flattens the attributes of all tabs, keeping tab order, so they are written in one
            // call.
            foreach (var tab in _stairForUpdate.tabs)
            {
                attributes
                    .AddRange(tab.attributes);
            }

            // Writes onto the type element found above, not onto stair instances.
            _typeSharedParameterManager.SetParameters(revitDocument, attributes, elementForUpdate);
            // Records the import's updated_at on the stair type.
            _typeSharedParameterManager.SetParameter(elementForUpdate, Constants.Constants.BIM_UPDATED_AT, _stairForUpdate.updated_at);

            eventResult.Status = true;
            return eventResult;
        }
    }
}
