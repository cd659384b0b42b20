/*
 * Holds one stored text chunk of a database object, with its name and position.
 */
using System;

namespace Meldaren.Install
{
    public class DbObjectComponent
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public string Text { get; set; }
    }
}
