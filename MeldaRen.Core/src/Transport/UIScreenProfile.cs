/*
 * Holds a named screen profile with its template name and a list of detail elements.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class UIScreenProfile
    {
        public int Id { get; set; }

        public string Name { get; set; }
        public string TemplateName { get; set; }

        public List<ScreenProfileDetail> Details { get; set; }
    }
}
