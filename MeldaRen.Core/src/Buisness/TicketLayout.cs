/*
 * Holds a ticket layout's id, layout text and bitmap path as settable properties, with no logic.
 */
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;
using System.Web;
using System.Drawing.Imaging;

namespace MeldaRen.Core.Buisness
{
    public class TicketLayout
    {
        public string Id { get; set; }
        public string Layout { get; set; }
        public string BitMapPath { get; set; }
    }
}
