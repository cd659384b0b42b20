using System;
using MeldaRen.Core.Constants.Members;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A message raised against a member. Dates absent in the database read as DateTime.MinValue.
    /// </summary>
    public class MemberMessage
    {
        public int Id { get; set; }
        public MessageType Type { get; set; }
        public string Subject { get; set; }
        public string Details { get; set; }
        public DateTime RaisedDate { get; set; }
        public DateTime ActivateDate { get; set; }
        public string UserName { get; set; }
    }
}
