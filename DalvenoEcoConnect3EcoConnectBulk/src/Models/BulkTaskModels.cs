/*
 * A bulk download request (products with the unit each is wanted in, a UTC period and the email
 * to notify) and the state of one bulk task (status, progress 0..1, result link and expiry).
 * Product and Products are filled on the client from the catalogue and never sent.
 */
using System;
using System.Collections.Generic;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Newtonsoft.Json;

namespace Dalveno.EcoConnect3.EcoConnectBulkTaskSvc.Models
{
    public class ProductIdWithUnit
    {
        public long ProductId { get; set; }

        public string RequestedUnitName { get; set; }
    }

    public class BulkTaskRequestModel
    {
        public ProductIdWithUnit[] ProductIdList { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public string EmailAddress { get; set; }
    }

    public class BulkTaskInfoModel
    {
        public long TaskId { get; set; }

        public string Status { get; set; }

        public double Progress { get; set; }

        public string ResultUrl { get; set; }

        public DateTime? ExpiryTime { get; set; }

        public long? ProductId { get; set; }

        public ProductIdWithUnit[] ProductIdList { get; set; }

        [JsonIgnore]
        public ProductSummary Product { get; set; }

        [JsonIgnore]
        public List<ProductSummary> Products { get; set; }
    }
}
