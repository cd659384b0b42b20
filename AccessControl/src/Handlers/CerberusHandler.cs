/*
 * Builds a display summary of today's earliest session of a product: booking counts, location,
 * time range, price, image link and whether it can be booked now. Booking windows come from the
 * POSDefault general settings, read through an ApplicationConfigHelper created on first use and
 * kept on the handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using AccessControl.Helpers;
using AccessControl.ResponseTypes;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;

namespace AccessControl.Handlers
{
    public class CerberusHandler
    {
        private ApplicationConfigHelper _config;

        public CerberusResponse GetCurrentClass(string productId)
        {
            var response = new CerberusResponse();
            var basket = new MemberBasket();

            // Midnight today, so the slot query covers the current day.
            var today = new DateTime(DateTime.Now.Year , DateTime.Now.Month , DateTime.Now.Day);
            var timeSlots = basket.GetClassBookAndPay(0, null, null, productId, null, today, null, 
                                                        1, true, null, null, false);
            if (timeSlots != null)
            {
                // When there are several slots today, only the one with the earliest start is
                // reported.
                var ts = timeSlots.OrderBy(s => s.StartTime).FirstOrDefault();
                if (ts != null)
                { 
                    response.BookeesCount = ts.BookeesCount;
                    response.MaxBookees = ts.MaxBookees;
                    response.ResourceDesc = ts.LocationsDescription[0];
                    // One minute is added to the end time for display, e.g. an end of 10:59 shows
                    // as 11:00.
                    response.TimeSlot = ts.StartTime.ToShortTimeString() + " - " + ts.EndTime.AddMinutes(1).ToShortTimeString();
                    response.Description = ts.Description;
                    response.ClassInProgress = (ts.StartTime <= DateTime.Now && ts.EndTime >= DateTime.Now);
                    response.Price = ts.Price;

                    //get image
                    var act = new Activity();
                    act.LoadActivityInfo(ts.ID);
                    // The image file name is the activity group id in lower case. A missing file
                    // falls back to default.jpg, and when neither exists ImageURL is left unset.
                    var imageName = act.ActivityGroupId.ToLower();

                    var imageURL = "/" + imageName + ".jpg";

                    var imagePath = HttpContext.Current.Server.MapPath("~/images");
                    if (!File.Exists(imagePath + imageURL))
                    {
                        imageURL = "/default.jpg";
                    }

                    if (File.Exists(imagePath + imageURL))
                    {
                        // Scheme and host are kept by stripping the path and query from the
                        // request URI. The request path, lowercased, then has "/cerberus" swapped
                        // for "/images".
                        var domain = HttpContext.Current.Request.Url.AbsoluteUri.Replace(HttpContext.Current.Request.Url.PathAndQuery, string.Empty);
                        domain += HttpContext.Current.Request.Url.AbsolutePath.ToLower().Replace("/cerberus", "/images");
                        response.ImageURL = domain + imageURL;    //https://website/images/yoga.jpg
                    }

                    _config = _config ?? new ApplicationConfigHelper();

                    if (response.ClassInProgress)
                    {
                        var toleranceTimeStr = _config.GetPropertyValue("GeneralSettings", "ActivityStartToleranceTime", null, "POSDefault");
                        var toleranceTime = 15;
                        // TryParse sets the value to zero on failure, so the default is put back.
                        // Example: a class starting at 10:00 with a tolerance of 15 stays bookable
                        // until 10:15.
                        if (!int.TryParse(toleranceTimeStr, out toleranceTime))
                        {
                            toleranceTime = 15;
                        }
                        if (ts.StartTime.AddMinutes(toleranceTime) >= DateTime.Now)
                        {
                            response.CanBook = true;
                        }
                    }
                    else
                    {
                        //check if it can be booked in advance
                        var advanceBookTimeStr = _config.GetPropertyValue("GeneralSettings", "AdvanceBookingPeriod", null, "POSDefault");
                        var advanceBookTime = 30;
                        if (!int.TryParse(advanceBookTimeStr, out advanceBookTime))
                        {
                            advanceBookTime = 30;
                        }

                        // Bookable only before the start and within the advance period. With the
                        // default of 30, a 10:00 class opens for booking at 9:30.
                        if (ts.StartTime >= DateTime.Now && ts.StartTime.AddMinutes(-advanceBookTime) <= DateTime.Now)
                        {
                            response.CanBook = true;
                        }
                    }
                }
            }

            return response;
        }
    }
}
