/*
 * Pairs a message text with an integer timeout value.
 */
using System;

namespace AccessControl.Models
{
    public class MessageModel
    {
        public String Message { get; set; }
        public Int32 Timeout { get; set; }
    }
}
