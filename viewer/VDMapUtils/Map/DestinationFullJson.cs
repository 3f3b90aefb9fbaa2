/*
 * Adds an additional-info flag, destination points and external data records to the light
 * destination fields.
 */
using System.Collections.Generic;

namespace VDMapUtils.Map
{
    public class DestinationFullJson : DestinationLightJson
    {
        public bool HasAdditionalInfo { get; set; }
        public List<DestinationPointJson> DestinationsPoints { get; set; }
        public List<RelationExternalData> ExternalDatas { get; set; }
    }
}
