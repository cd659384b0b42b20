/*
 * Groups search results under one result type for data-contract serialisation and exposes a
 * display section name derived from that type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Transport
{
    [DataContract()]
    public class SearchDetails
    {
        [DataMember()]
        public ResultType ResultType { get; set; }
        [DataMember()]
        public string SectionName
        {
            // The name is computed on each read from ResultType through the DisplayEnum string
            // extension, so it always follows the current ResultType.
            get
            {
                return this.ResultType.ToString().DisplayEnum();
            }
            set
            {
                this._sectionName = value;
            }
        }
        [DataMember()]
        public List<SearchItem> Results { get; set; }

        private string _sectionName;

        public SearchDetails()
        {
            // Results starts as an empty list so items can be added straight away.
            this.Results = new List<SearchItem>();
        }
    }
}
