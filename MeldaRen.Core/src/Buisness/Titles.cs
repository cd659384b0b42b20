/*
 * Lists titles in two ways. GetTitles reads every Title row through a LINQ to SQL DataWrapper,
 * while GetMemberTitles returns the data layer's MemberTitles results.
 */
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.LinqToSql;

namespace MeldaRen.Core.Buisness
{
    public class Titles : ITitles
    {
        public static List<Title> GetTitles()
        {
            DataWrapper data = new DataWrapper();

            // No filter or ordering is applied.
            var results = from T in data.Titles
                          select T;

            return results.ToList();
        }
        public List<Transport.ResultObjects.MemberTitles> GetMemberTitles()
        {
            Data.Titles titlesData = new Data.Titles();
            return titlesData.GetMemberTitles();
        }
    }
}
