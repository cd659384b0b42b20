/*
 * Turns culture rows from the data layer into lists of CultureDetails objects. Both public methods
 * create a fresh Cultures data object, fetch a DataTable and copy the ID, Description and
 * SecondLanguageDescription columns of each row into a new CultureDetails, in row order. They
 * differ only in which data call supplies the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness
{
    public class CultureManager : BaseBusinessObject
    {
        public List<CultureDetails> GetCultures()
        {
            List<CultureDetails> cultures = new List<CultureDetails>();
            Cultures cultureData = new Cultures();
            DataTable dt = cultureData.GetCultures();
            // An empty table gives an empty list, not null.
            foreach (var row in dt.Rows)
            {
                CultureDetails detail = new CultureDetails();
                // Convert.ToString turns a DBNull column into an empty string, so a null column
                // gives an empty field rather than an exception; a missing column name throws.
                detail.ID = Convert.ToString((row as DataRow)["ID"]);
                detail.Description = Convert.ToString((row as DataRow)["Description"]);
                detail.SecondLanguageDescription = Convert.ToString((row as DataRow)["SecondLanguageDescription"]);
                cultures.Add(detail);
            }
            return cultures;
        }

        public List<CultureDetails> GetSystemCultures()
        {
            List<CultureDetails> cultures = new List<CultureDetails>();
            Cultures cultureData = new Cultures();
            DataTable dt = cultureData.GetSystemCultures();
            foreach (var row in dt.Rows)
            {
                CultureDetails detail = new CultureDetails();
                detail.ID = Convert.ToString((row as DataRow)["ID"]);
                detail.Description = Convert.ToString((row as DataRow)["Description"]);
                detail.SecondLanguageDescription = Convert.ToString((row as DataRow)["SecondLanguageDescription"]);
                cultures.Add(detail);
            }
            return cultures;
        }
    }
}
