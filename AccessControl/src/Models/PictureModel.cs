/*
 * Links a member id to a picture held as a string.
 */
using System;

namespace AccessControl.Models
{
    public class PictureModel
    {
        public Int32 MemberId { get; set; }
        public String Picture { get; set; }
    }
}
