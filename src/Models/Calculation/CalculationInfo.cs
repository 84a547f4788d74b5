/*
 * Gathers calculation records into five lists, one each for systems, products, curtain walls,
 * stairs and ralings. The constructor creates every list empty, so callers can add items straight
 * away without a null check, and an empty result still has all five lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GalreRo.Models.Calculation
{
    public class CalculationInfo
    {
        public List<SystemCalculationInfo> SystemInfo { get; set; }
        public List<ProductCalculationInfo> ProductInfo { get; set; }
        public List<CurtainWallCalculationInfo> CurtainWallInfo { get; set; }
        public List<StairCalculationInfo> StairCalculationInfo { get; set; }
        public List<RalingCalculationInfo> RalingCalculationInfos { get; set; }
        public CalculationInfo()
        {
            SystemInfo = new List<SystemCalculationInfo>();
            ProductInfo = new List<ProductCalculationInfo>();
            CurtainWallInfo = new List<CurtainWallCalculationInfo>();
            StairCalculationInfo = new List<StairCalculationInfo>();
            RalingCalculationInfos = new List<RalingCalculationInfo>();
        }
    }
}
