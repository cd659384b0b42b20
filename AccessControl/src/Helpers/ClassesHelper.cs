/*
 * Loads resource products, current classes and each class's booked members from stored procedures,
 * and can attach each member's photo as a base64 JPEG thumbnail. GetClasses reads two minute
 * settings from configuration and runs one class query. It then runs one member query per class
 * that survives its optional filter. When pictures are wanted, each member's photo goes through
 * GetPicture and ResizeImage. Each query calls ResetParameters before setting its own inputs, and
 * errors are logged with their inputs and then rethrown. RecordAttendance hands a single booking
 * to Bookings.
 */
using AccessControl.Helpers;
using AccessControl.Models;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace AccessControl.Helpers
{
    public class ClassesHelper : BaseDataObject
    {
        /// <summary>
        /// Created on the first GetClasses call and kept for this instance, so later calls reuse
        /// the same config helper.
        /// </summary>
        ApplicationConfigHelper _config { get; set; }

        /// <summary>
        /// Maps each returned row to an Id/Description pair; a proc with no rows yields an empty
        /// list, not null.
        /// </summary>
        public List<ResourceProducts> GetResourceProducts(string siteId)
        {
            var log = new LogHelper();
            var products = new List<ResourceProducts>();
            try
            {
                ResetParameters();
                // siteId is sent as the @SiteGroup input, declared as NVarChar of size 15.
                SetInputParameter("@SiteGroup", System.Data.SqlDbType.NVarChar, 15, siteId);

                var reader = ExecuteStoredProc("ACUSP_GetResourceProducts");

                while (reader.Read())
                {
                    var newProduct = new ResourceProducts
                    {
                        Id = Convert.ToString(reader["Id"]),
                        Description = Convert.ToString(reader["Description"])
                    };
                    products.Add(newProduct);
                }
                reader.Close();
            }
            catch (Exception e)
            {
                // Only e.Message is logged; the bare throw rethrows the original exception with
                // its stack trace intact.
                string msg = string.Format("Exception during GetResourceProducts, siteId {0}\n\n{1}\n", siteId, e.Message);
                log.Error.Log(msg);
                throw;
            }
            return products;
        }

        /// <summary>
        /// Returns the classes from ACUSP_GetCurrentClasses, each filled with its members. A blank
        /// selectedClass keeps every row and ignores selectedBookingId; otherwise a row must match
        /// both values.
        /// </summary>
        public List<Classes> GetClasses(string resourceProductId, bool includePicture, string selectedClass, int selectedBookingId)
        {
            var log = new LogHelper();
            var startMinutes = 0;
            var endMinutes = 0;

            _config = _config ?? new ApplicationConfigHelper();
            var startWithin = _config.GetPropertyValue("ClassAttendanceWidget", "StartingWithin");
            var endWithin = _config.GetPropertyValue("ClassAttendanceWidget", "EndingWithin");

            // When the value is set but not numeric, int.TryParse leaves startMinutes at 0 and no
            // warning is logged: "15" gives 15, "abc" gives 0.
            if (!string.IsNullOrEmpty(startWithin))
            {
                int.TryParse(startWithin, out startMinutes);
            }
            else
            {
                startMinutes = 0;
                string err = string.Format("StartWithin setting is blank - check your config. Possibly your APPID is not correct.");
                log.Warning.Log(err);
            }
            // Same rule as StartingWithin: blank logs a warning, non-numeric silently becomes 0.
            if (!string.IsNullOrEmpty(endWithin))
            {
                int.TryParse(endWithin, out endMinutes);
            }
            else
            {
                endMinutes = 0;
                string err = string.Format("EndWithin setting is blank - check your config. Possibly your APPID is not correct.");
                log.Warning.Log(err);
            }

            var classes = new List<Classes>();
            try
            {
                ResetParameters();
                SetInputParameter("@ProductRecipeId", System.Data.SqlDbType.NVarChar, 15, resourceProductId);
                // The parsed minute values are passed to the procedure unchanged; their meaning is
                // decided there.
                SetInputParameter("@StartMinutes", System.Data.SqlDbType.Int, startMinutes);
                SetInputParameter("@EndMinutes", System.Data.SqlDbType.Int, endMinutes);

                var reader = ExecuteStoredProc("ACUSP_GetCurrentClasses");

                while (reader.Read())
                {
                    // The ActivityID comparison ignores case and the booking id must match
                    // exactly. For example, selectedClass "yoga" with selectedBookingId 42 keeps
                    // the row ("YOGA", 42) and drops ("YOGA", 43).
                    if (string.IsNullOrEmpty(selectedClass) ||
                        (selectedClass.ToUpper() == Convert.ToString(reader["ActivityID"]).ToUpper() &&
                         selectedBookingId == Convert.ToInt32(reader["ID"])))
                    {
                        // Convert.ToString turns a DBNull column into "", but Convert.ToInt32 and
                        // Convert.ToDateTime throw on DBNull, so a null numeric or date column
                        // fails the whole call.
                        var newClass = new Classes()
                        {
                            ActivityId = Convert.ToString(reader["ActivityID"]),
                            ActivityDescription = Convert.ToString(reader["ActivityDescription"]),
                            ResourceDescription = Convert.ToString(reader["ResourceDescription"]),
                            AttendingBookees = Convert.ToInt32(reader["Attended"]),
                            BookingId = Convert.ToInt32(reader["ID"]),
                            EndDate = Convert.ToDateTime(reader["EndDateTime"]),
                            MaxBookees = Convert.ToInt32(reader["MaxBookees"]),
                            StartDate = Convert.ToDateTime(reader["StartDateTime"]),
                            ClassOrCourse = Convert.ToInt32(reader["BookAllSlotsInd"])
                        };
                        classes.Add(newClass);
                    }
                }
                // The class reader is closed before the per-class member queries start, so no two
                // readers are open at once.
                reader.Close();

                // Get the list of members for each class
                foreach (var c in classes)
                {
                    // One extra round trip per class: three classes cost four procedure calls in
                    // all.
                    ResetParameters();
                    SetInputParameter("@BookingID", System.Data.SqlDbType.Int, c.BookingId);
                    var bookees = ExecuteStoredProc("ACUSP_GetAttendedMembers");

                    while (bookees.Read())
                    {
                        // Attended is true only when AttendedInd is exactly 1. When includePicture
                        // is set, each member costs one more picture lookup; otherwise Picture is
                        // "".
                        c.Members.Add(new BookedMembers()
                        {
                            MemberId = Convert.ToInt32(bookees["MemberID"]),
                            FirstNames = Convert.ToString(bookees["FirstNames"]),
                            LastName = Convert.ToString(bookees["LastName"]),
                            Attended = Convert.ToInt32(bookees["AttendedInd"]) == 1 ? true : false,
                            Gender = Convert.ToInt32(bookees["Gender"]),
                            Picture = includePicture ? GetPicture(Convert.ToInt32(bookees["MemberID"])) : "",
                            BookingRef = Convert.ToInt32(bookees["BookingRef"]),
                            SaleStatusInd = Convert.ToInt32(bookees["SaleStatusInd"])
                        });
                    }
                    bookees.Close();
                }
            }
            catch (Exception e)
            {
                // The logged minutes are the parsed values, so a blank or non-numeric setting
                // shows up here as 0.
                var msg = string.Format(
                    "Exception during GetClasses, resourceProductId {0}, startMinutes {1}, endMinutes {2}\n\n{3}\n", 
                    resourceProductId, startMinutes, endMinutes, e.Message
                );
                log.Error.Log(msg);
                throw;
            }

            return classes;
        }

        /// <summary>
        /// Wraps the single booking id in a one-item list, because UpdateBookingAttendance takes a
        /// list of bookings.
        /// </summary>
        internal void RecordAttendance(int bookingId, int memberId, bool attended)
        {
            var bookings = new Bookings();
            var bookingIds = new List<int>();
            bookingIds.Add(bookingId);
            bookings.UpdateBookingAttendance(memberId, bookingIds, attended);
        }

        /// <summary>
        /// Returns "" when id is 0 or negative, or when no image bytes come back. Otherwise the
        /// bytes are decoded, fitted within 128x128, re-encoded as JPEG and base64-encoded. Bytes
        /// that are not an image make Image.FromStream throw, and that failure ends the enclosing
        /// GetClasses call.
        /// </summary>
        string GetPicture(int id)
        {
            var picture = "";
            if (id > 0)
            {
                var memberHelper = new MemberHelper();
                byte[] imageBuffer = memberHelper.GetMemberPicture(id);
                if ((imageBuffer != null) && (imageBuffer.Length > 0))
                {
                    using (MemoryStream orig = new MemoryStream(imageBuffer))
                    {
                        Image img = Image.FromStream(orig);
                        var resizedImage = ResizeImage(img, 128, 128);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            resizedImage.Save(ms, ImageFormat.Jpeg);
                            // MemoryStream.ToArray still returns the written bytes after Close.
                            ms.Close();
                            imageBuffer = ms.ToArray();
                        }
                    }
                    picture = System.Convert.ToBase64String(imageBuffer, 0, imageBuffer.Length);
                }
            }

            return picture;
        }

        /// <summary>
        /// Fits the image within maxWidth x maxHeight while keeping its aspect ratio, truncating
        /// the scaled side. With 128x128, a 400x200 image becomes 128x64 and a 200x400 image
        /// 64x128. Square images become 128x128, and small images are enlarged too. A ratio above
        /// 128:1 truncates one side to 0, and new Bitmap then throws ArgumentException.
        /// </summary>
        static Bitmap ResizeImage(Image image, int maxWidth, int maxHeight)
        {
            var newWidth = 0;
            var newHeight = 0;

            if (image.Width > image.Height)
            {
                newWidth = maxWidth;
                newHeight = (int)(((double)image.Height / (double)image.Width) * maxWidth);
            }
            else
            {
                newHeight = maxHeight;
                newWidth = (int)(((double)image.Width / (double)image.Height) * maxHeight);
            }

            var destRect = new Rectangle(0, 0, newWidth, newHeight);
            var destImage = new Bitmap(newWidth, newHeight);
            // Copies the source DPI so the thumbnail keeps the same resolution metadata.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy overwrites destination pixels instead of blending with the empty
                // bitmap.
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighSpeed;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // Mirrored wrapping makes edge sampling read from the image itself rather than
                    // from outside it, which avoids a faint border along the edges.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }
            return destImage;
        }
    }

}
