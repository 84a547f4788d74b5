/*
 * Reports which items listed in UpdateStatusData have an older copy in the open document. The JSON
 * is parsed into a list of products, and each one is looked up as a Revit element by its import
 * type and identifier. The element's stored updated-at value is then compared with the one from
 * the data. Identifiers of older items are returned as a JSON array in Update_Status_Elements. The
 * document is only read, so no transaction is opened, and the outcome is published in the static
 * UpdateStatusEventResult.status.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GalreRo.Constants;
using GalreRo.Error;
using GalreRo.ExternalEvents.Result;
using GalreRo.Models;
using GalreRo.RevitDBManager.Interfaces;
using GalreRo.Collector.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalreRo.ExternalEvents
{
    public class UpdateStatusEventHandler : IExternalEventHandler
    {
        public String UpdateStatusData { get; set; }
        private IElementCollector _elementCollector;
        private IStructureParserManager _structureParser;
        private IMapping _mapping;

        public UpdateStatusEventHandler(IElementCollector elementCollector, IStructureParserManager structureParser, IMapping mapping)
        {
            _elementCollector = elementCollector;
            _structureParser = structureParser;
            _mapping = mapping;
        }

        public void Execute(UIApplication app)
        {
            EventResult eventStatus = new EventResult();
            // Status starts true and turns false only when an exception is caught; finding nothing
            // older still counts as success.
            eventStatus.Status = true;
            eventStatus.Operation_Type = this.GetName();

            Document doc = app.ActiveUIDocument.Document;

            List<String> updateStatusElements = new List<string>();
            try
            {
                // The parser turns the raw JSON into an UpdateStatus whose materials_and_products
                // list drives the loop.
                UpdateStatus updateStatus = _structureParser.GetUpdateStatusStructure(UpdateStatusData);
                foreach (UpdateStatusProduct product in updateStatus.materials_and_products)
                {
                    // Product_Type and Product_ID are overwritten for each item, so an error log
                    // names the item that was being processed when the exception occurred.
                    eventStatus.Product_Type = product.import_type;
                    eventStatus.Product_ID = product.id;

                    // Materials are matched through M_BIM_UUID and M_BIM_UPDATED_AT; every other
                    // branch uses BIM_UUID and BIM_UPDATED_AT. An import_type that matches no
                    // branch is skipped without a report.
                    if (product.import_type.ToUpper() == Constants.Constants.MATERIAL_TYPE)
                    {
                        Element element_material = _elementCollector.GetElementByGUUID(doc, typeof(Material), Constants.Constants.M_BIM_UUID, product.id) as Element;
                        if (element_material != null)
                        {
                            Parameter updateAtParameter = element_material.LookupParameter(Constants.Constants.M_BIM_UPDATED_AT);
                            // Both values are parsed as decimals and compared numerically: a
                            // stored "12.5" against an incoming "13" adds the id, while equal
                            // values do not. A string that does not parse throws and fails the
                            // whole run. Items not found in the document, or lacking the
                            // parameter, are skipped without being reported.
                            if (updateAtParameter != null && decimal.Parse(updateAtParameter.AsString()) < decimal.Parse(product.update_at))
                            {
                                updateStatusElements.Add(product.id);
                            }
                        }
                    }
                    else if (product.import_type.ToUpper() == Constants.Constants.SYSTEM_TYPE)
                    {
                        // For system items, the Revit class to search is derived from the
                        // product's system_type string through the mapping; stairs and railings
                        // use fixed classes instead.
                        Type system_type = _mapping.MappingElementTypeByString(product.system_type);
                        Element element_system = _elementCollector.GetElementByGUUID(doc, system_type, Constants.Constants.BIM_UUID, product.id) as Element;
                        if (element_system != null)
                        {
                            Parameter updateAtParameter = element_system.LookupParameter(Constants.Constants.BIM_UPDATED_AT);
                            if (updateAtParameter != null && decimal.Parse(updateAtParameter.AsString()) < decimal.Parse(product.update_at))
                            {
                                updateStatusElements.Add(product.id);
                            }
                        }
                    }
                    else if (product.import_type.ToUpper() == Constants.Constants.PRODUCT_TYPE)
                    {
                        Element element_product = _elementCollector.GetElementByGUUID(doc, typeof(FamilySymbol), Constants.Constants.BIM_UUID, product.id) as Element;
                        // When no family type carries the identifier, the family itself is
                        // searched through its schema data. The first type of that family is then
                        // checked in its place.
                        if (element_product == null)
                        {
                            Family family = _elementCollector.GetElementBySchemaGUUID(doc, typeof(Family), Constants.Constants.BIM_UUID, product.id);
                            if (family != null)
                            {
                                element_product = doc.GetElement(family.GetFamilySymbolIds().FirstOrDefault());
                            }
                        }
                        if (element_product != null)
                        {
                            Parameter updateAtParameter = element_product.LookupParameter(Constants.Constants.BIM_UPDATED_AT);
                            if (updateAtParameter != null && decimal.Parse(updateAtParameter.AsString()) < decimal.Parse(product.update_at))
                            {
                                updateStatusElements.Add(product.id);
                            }
                        }
                    }
                    else if (product.import_type.ToUpper() == Constants.Constants.STAIR_TYPE)
                    {
                        Element element_stair = _elementCollector.GetElementByGUUID(doc, typeof(Autodesk.Revit.DB.Architecture.StairsType), Constants.Constants.BIM_UUID, product.id) as Element;
                        if (element_stair != null)
                        {
                            Parameter updateAtParameter = element_stair.LookupParameter(Constants.Constants.BIM_UPDATED_AT);
                            if (updateAtParameter != null && decimal.Parse(updateAtParameter.AsString()) < decimal.Parse(product.update_at))
                            {
                                updateStatusElements.Add(product.id);
                            }
                        }
                    }
                    else if (product.import_type.ToUpper() == Constants.Constants.CURTAIN_WALL_TYPE)
                    {
                        // Curtain walls, like systems, resolve their class from system_type.
                        Type wall_type = _mapping.MappingElementTypeByString(product.system_type);
                        Element curtain_wall_element = _elementCollector.GetElementByGUUID(doc, wall_type, Constants.Constants.BIM_UUID, product.id) as Element;
                        if (curtain_wall_element != null)
                        {
                            Parameter updateAtParameter = curtain_wall_element.LookupParameter(Constants.Constants.BIM_UPDATED_AT);
                            if (updateAtParameter != null && decimal.Parse(updateAtParameter.AsString()) < decimal.Parse(product.update_at))
                            {
                                updateStatusElements.Add(product.id);
                            }
                        }
                    }
                    else if (product.import_type.ToUpper() == Constants.Constants.RALING_TYPE)
                    {
                        System.Type railing_type = typeof(Autodesk.Revit.DB.Architecture.RailingType);
                        Element railing_element = _elementCollector.GetElementByGUUID(doc, railing_type, Constants.Constants.BIM_UUID, product.id) as Element;
                        if (railing_element != null)
                        {
                            Parameter updateAtParameter = railing_element.LookupParameter(Constants.Constants.BIM_UPDATED_AT);
                            if (updateAtParameter != null && decimal.Parse(updateAtParameter.AsString()) < decimal.Parse(product.update_at))
                            {
                                updateStatusElements.Add(product.id);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception aborts the loop and discards the ids gathered so far, so
                // Update_Status_Elements stays unset in the published result.
                eventStatus.Status = false;
                ErrorLogs.WriteErrorLogFile(eventStatus.Operation_Type, eventStatus.Product_Type, eventStatus.Product_Name, eventStatus.Product_ID, e.Message, e.StackTrace);
                UpdateStatusEventResult.status = eventStatus;
                return;
            }

            string data = string.Empty;
            // With nothing older, the field is an empty string rather than "[]". Otherwise two
            // older items, for example, give a JSON array of their two id strings.
            if (updateStatusElements.Count != 0)
            {
                data = JsonConvert.SerializeObject(updateStatusElements);
            }

            eventStatus.Update_Status_Elements = data;
            UpdateStatusEventResult.status = eventStatus;
        }

        public string GetName()
        {
            return $"Update Status";
        }
    }

    public class UpdateStatusEventResult
    {
        /// <summary>
        /// Static slot shared by all instances and overwritten by each run.
        /// </summary>
        public static EventResult status;
    }
}
