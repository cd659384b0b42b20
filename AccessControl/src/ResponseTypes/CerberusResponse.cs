/*
 * Holds a resource's class status for display: whether a class is running, description, image,
 * time slot, bookee count against the maximum, bookability and price.
 */
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class CerberusResponse
    {
        public bool ClassInProgress { get; set; }
        public string Description { get; set; }
        public string ImageURL { get; set; }
        public string TimeSlot { get; set; }
        public string ResourceDesc { get; set; }
        public int BookeesCount { get; set; }
        public int MaxBookees { get; set; }
        public bool CanBook { get; set; }
        public decimal Price { get; set; }
    }
}
