using System.Linq;


namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Byte enum with implicit values; Unspecified is 0 and is the default. The comments on each
    /// member list the columns expected in the result set for that type.
    /// </summary>
    public enum ResultType : byte 
    {     
        Unspecified,    /* Tables/Fields are not set - Specify these in client if returned result set is not preset option(tables/fields sent to server) */

        Keywords,       /* Out Field 'productid','description'  - Part 1 You may need to specify these If you dont send these two fields from server
                           Out Field 'productid', 'productgroupid', 'startdate', 'enddate'
                         * Note out fields (productgroups) are categories */

        Subscription,     /* Out Field 'productid','description'- Part 2 You may need to specify these If you dont send these two fields from server

                           Out Field 'categoryid','description'
                        */

        Activities,       /* Out Fields 'activityid','description','startdate','starttime','location','resourcedesc' */

        /// <summary>
        /// The spelling Activitie_Groups is part of the member name and must be kept wherever it is
        /// referenced by name.
        /// </summary>
        Activitie_Groups, /* Out Fields 'activitygroupid','startdate','starttime','location','minbookees','confirmedbookees','resourcedesc','activitydesc*/

        Site              /* Out Field 'siteid', 'description', 'sitegroupid' */
    };
}
