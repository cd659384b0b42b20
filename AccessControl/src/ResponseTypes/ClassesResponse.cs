/*
 * Wraps a list of Classes as a response body.
 */
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class ClassesResponse
    {
        public List<Classes> Classes { get; set; }
    }
}
