/*
 * Returns a till's item details with a success flag and error text.
 */
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class TillResponse
    {
        public List<TillDetail> TillItemDetail { get; set; }
        public bool IsSuccess { get; set; }
        public string ErrorMsg { get; set; }
    }
}
