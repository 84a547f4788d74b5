/*
 * Carries the outcome of one external-event run: the success flag, which operation and product it
 * concerned, and optional payloads. The event handlers fill it in and publish it through a static
 * result holder for the caller to read.
 */
using GalreRo.Models;
using System.Collections.Generic;

namespace GalreRo.ExternalEvents.Result
{
    public class EventResult
    {
        public EventResult()
        {
        }

        public bool Status { get; set; }

        public string Operation_Type { get; set; }

        public string Product_Type { get; set; }

        public string Product_Name { get; set; }

        public string Product_ID { get; set; }
        public string Update_Status_Elements { get; set; }

        public string Calculation_Info { get; set; }

        public bool FE_Show_Erorr_Message { get; set; }

        public List<BulkImportResponse> bulkImportResponse { get; set; }

        public PlatformResponse platform_response { get; set; }
    }
}
