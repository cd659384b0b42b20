/*
 * Carries a till save or copy request: the till, its item layout, the user, the site, and the name
 * of the parent till to copy from.
 */
using System;
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.Requests
{
    public class TillRequest
    {
        public Till Till { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Declared as Int16; it widens implicitly to the int pcId that TillManager takes.
        /// </summary>
        public Int16 PCID { get; set; }
        public string Site { get; set; }

        public string ParentTillName { get; set; }

        public List<TillDetail> TillItemDetails { get; set; }
    }
}
