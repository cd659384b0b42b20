/*
 * Maps an application name to the service method names that application may use, held as
 * lower-case strings in a HashSet. Six applications get an allow-list in _validMethodSet, and
 * seven others get a list in _restrictedMethodSet. The public constructor first chains to the
 * private one, which picks the restricted list, then picks the allow-list in its own body. A name
 * outside both switches leaves both sets null, so callers of the two getters must handle null.
 * IsValidByPassApplicationName is a separate name check that reads neither set.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MeldaRen.Core.HelperClasses
{
    public class LicenseHelper
    {
        #region Constants
        /// <summary>
        /// These are the exact case labels used by every switch below. Matching is ordinal and
        /// case-sensitive, so callers must pass lower-case names; for example, "Learn2" matches no
        /// case and leaves both sets null.
        /// </summary>
        const string LEARN2 = "learn2";
        const string IPHONE = "iphone";
        const string CONTACTMANAGER = "contactmanager";
        const string CLIENTMUGSHOT = "clientmugshot";
        const string TGCC = "technogymcloud";
        const string IMPACT = "impact";
        const string OPENACTIVE = "openactive";        
        const string OPENACTIVEBOOKING = "openactivebooking";
        const string IMOTIVA = "imotiva";
        const string DFC = "dfc";
        const string HARLANDS = "harlands";
        const string PSPAR = "pspar";
        const string SPOGO = "spogo";
        #endregion Constants

        #region Fields
        /// <summary>
        /// Set only in the public constructor's body, for learn2, iphone, contactmanager,
        /// technogymcloud, clientmugshot and impact; null for every other name.
        /// </summary>
        private readonly HashSet<string> _validMethodSet;
        /// <summary>
        /// Set only in the private constructor, for imotiva, dfc, harlands, pspar, spogo,
        /// openactive and openactivebooking; null otherwise. The two switches share no case label,
        /// so for any name at most one of the two sets is non-null.
        /// </summary>
        private readonly HashSet<string> _restrictedMethodSet;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// The chained call runs before this body, so the restricted set is decided first and this
        /// body then decides the valid set; both switches see the same name. For "dfc", the chained
        /// constructor fills _restrictedMethodSet and this body's default leaves _validMethodSet
        /// null.
        /// </summary>
        public LicenseHelper(string applicationName)
            : this(applicationName, true)
        {
            switch (applicationName)
            {
                case LEARN2:
                    // Entries are lower-case method names and the HashSet uses its default
                    // ordinal, case-sensitive comparer. A lookup with "RetrieveMember" therefore
                    // misses, and callers must lower-case the method name before calling Contains.
                    _validMethodSet = new HashSet<string>()
                    {
                        "decrementusagesonsub",
                        "getsubscriptiontypes",
                        "getsubscriptiontypegroups",
                        "getmemberchanges",
                        "getmemberchangespaged",
                        "commitmemberchanges",
                        "getmembersubscriptions",
                        "retrievemember",
                        "clearsettingscache",
                        "creditmember",
                        "getmembersinvoicedetails",
                        "getnextonlineauthid",
                        "payinvoice",
                        "retrieveproductprices",
                        "sellproducttomember",
                        "registermemberforthirdpartysystem",
                        "unregistermemberforthirdpartysystem",
                        "checkmemberemail",
                        "membersearchbycardid",
                        "verifymember",
                        "getsitedetails",
                        "getproductsdetails",
                        "preparesalesinvoicepayment",                       
                        "insertaccesscontrolexternaldata",
                        "getscreenprofiles",
                        "getscreenprofilelist",
                        "gettitlelist",
                        "getallavailablesubsbystartdate",
                        "createvalidmember",
                        "addaccountdetails",
                        "assignsubtypetomemberwithdetails",
                        "getpricelevellist"                      
                    };

                    break;
                case IPHONE:
                    _validMethodSet = new HashSet<string>()
                    {
                        "editmember",
                        "retrievemember",                        
                        "getmemberbookingswithproducts",
                        "getsitedetails",
                        "getsettings",
                        "cancelbooking",
                        "makezeropricedbookingforproduct",
                        "listzeropricedbookableactivitiesclassescoursesbydate",
                        "getzeropricedavailableslotsforproduct", 
                        "validatemember", 
                        "clearsettingscache" 
                    };
                    break;
                case CONTACTMANAGER:
                    _validMethodSet = new HashSet<string>()
                    {
                        "createvalidmember",
                        "editmember",
                        "getmemberchanges",
                        "getmemberchangespaged",
                        "commitmemberchanges",
                        "cleanupmemberchanges",
                        "getmembersearch",
                        "verifymember",
                        "getpicture",
                        "getmemberpicture",
                        "getscreenprofilelist",
                        "getmemberrelationlist",
                        "getmemberrelationlistbytype",
                        "retrievemember",
                        "getsystemconfigurationlist",
                        "getpricelevellist",
                        "gettitlelist",
                        "getsitedetails",
                        "getsiteids",
                        "getstatuslist",
                        "getuserdetail",
                        "validateuser",
                        "getuserfields",
                        "getuserchanges",
                        "commituserchanges",
                        "cleanupuserchanges",
                        "getallsettings",
                        "setsettings",
                        "setallsettings",
                        "clearsettingscache",
                        "getsitegroupsbysiteid",
                        "getculture",
                        "getuserdetailbyid",
                        "calculatespecialdate",
                        "addcorrespondence",
                        "getcorrespondence",
                        "writeeventlog"
                        
                    };
                    break;
                case TGCC:
                    _validMethodSet = new HashSet<string>()
                    {
                        "retrievemember",
                        "checkmemberid",
                        "getmemberchangespaged",
                        "commitmemberchanges",
                        "getmembersubscriptions",
                        "getpicture",
                        "getattendancechangespaged",
                        "commitattendancechanges",
                        "updatethirdpartymemberdetails"
                    };
                    break;
                case CLIENTMUGSHOT:
                    // clientmugshot is allowed just two methods; the trailing comma after the last
                    // entry is legal in a collection initializer and adds nothing.
                    _validMethodSet = new HashSet<string>()
                    {
                        "addpicture",
                        "checkmemberid",
                    };
                    break;
                case IMPACT:
                    _validMethodSet = new HashSet<string>()
                    {
                        "createmember",
                        "getmemberchangespaged",
                        "commitmemberchanges",
                        "getattendancechangespaged",
                        "commitattendancechanges",
                        "unregistermemberforthirdpartysystem",
                        "registermemberforthirdpartysystem",
                        "updatethirdpartymemberdetails",
                        "getmembersearch",
                        "getsitedetails",
                        "getpricelevellist",
                        "gettitlelist",
                        "getstatuslist"
                    };
                    break;
                // Any unlisted name, including null, reaches this default, since a switch on a
                // null string matches no case label.
                default:
                    _validMethodSet = null;
                    break;
            }

        }
        /// <summary>
        /// This constructor is reached only through the public constructor's chained call, so every
        /// instance decides its restricted set here before its valid set is chosen.
        /// </summary>
        private LicenseHelper(string applicationName, bool restrict)
        {
            switch (applicationName)
            {
                case IMOTIVA:
                    _restrictedMethodSet = new HashSet<string>()
                    {
                        "loginmember",
                        "verifymember",
                        "getattendancebyproductgroup",
                        "getattendancehistory",
                        "validatemember"
                    };
                    break;
                case DFC:
                    // The collection initializer calls HashSet.Add for each entry, and Add ignores
                    // repeats, so the twice-listed getuserfields is stored once.
                    _restrictedMethodSet = new HashSet<string>()
                    {
                        "retrievemember",
                        "gettemplatemember",
                        "addaccountdetails",
                        "checkmember",
                        "assignsubtypetomemberdate",
                        "assignsubtypetomember",
                        "getuserfields",
                        "createmember",
                        "membersearchbyuserfield",
                        "editmember",
                        "getsiteids",
                        "getstatuses",
                        "getstatuslist",
                        "getpricelevels",
                        "getsubscriptiontypes",
                        "getuserfields",
                        "getsitedetails",
                        "addbillingaccount",
                        "verifymember",
                        "addcorrespondence",
                        "registermemberforthirdpartysystem",
                        "getmemberchanges",
                        "getmemberchangespaged",
                        "setsubscriptionenddate",
                        "assignsubtypetomemberwithdetails",
                        "writeeventlog",
                        "sellproducttomember",
                        "payinvoices",
                        "getmembersinvoicedetails"
                    };
                    break;
                case HARLANDS:
                    // harlands, pspar and spogo each get their own one-element set containing only
                    // retrievemember, so changing one instance's set leaves the others untouched.
                    _restrictedMethodSet = new HashSet<string>()
                    {
                        "retrievemember"
                    };
                    break;
                case PSPAR:
                    _restrictedMethodSet = new HashSet<string>()
                    {
                        "retrievemember"
                    };
                    break;
                case SPOGO:
                    _restrictedMethodSet = new HashSet<string>()
                    {
                        "retrievemember"
                    };
                    break;
                // openactive and openactivebooking receive restricted sets here, yet they are also
                // the only restricted applications for which IsValidByPassApplicationName returns
                // true.
                case OPENACTIVE:
                    _restrictedMethodSet = new HashSet<string>()
                    {
                       "getavailablebookableslots",
                       "getavailableslots"
                    };
                    break;
                case OPENACTIVEBOOKING:
                    _restrictedMethodSet = new HashSet<string>()
                    {
                       "getactivitydetails",
                       "retrievebookingpriceforproduct",
                       "retrievebookingprice",
                       "makebookingforproduct",
                       "payinvoices",
                       "getnextonlineauthid",
                       "membersearchbyvalidatedcardid"
                    };
                    break;
                default:
                    _restrictedMethodSet = null;
                    break;
            }
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Get valid members for license
        /// </summary>
        /// <returns>
        /// Method name HashSet(Lower case representation)
        /// </returns>
        public HashSet<string> GetValidMethods()
        {
            // Returns the field's own HashSet, so any change a caller makes to it is seen by later
            // calls on the same instance. The result is null for any name outside the public
            // constructor's switch.
            return _validMethodSet;
        }

        /// <summary>
        /// Get restricted members for license
        /// </summary>
        /// <returns>
        /// Method name HashSet(Lower case representation)
        /// </returns>
        public HashSet<string> GetRestrictedMethods()
        {
            // Also returns the field itself; the result is null for any name outside the private
            // constructor's switch, which includes all six valid-list applications.
            return _restrictedMethodSet;
        }

        /// <summary>
        /// Method to validate 
        /// application 
        /// **if added**
        /// </summary> 
        /// <param name="appName">lower case application name</param>
        /// <returns></returns>
        public bool IsValidByPassApplicationName(string appName)
        {
            // The answer depends only on appName, not on the name given to the constructor. It is
            // true for the six valid-list applications plus openactive and openactivebooking. It
            // is false for imotiva, dfc, harlands, pspar, spogo, null and every other name.
            switch (appName)
            {
                case LEARN2:
                    return true;

                case IPHONE:
                    return true;

                case CONTACTMANAGER:
                    return true;

                case CLIENTMUGSHOT:
                    return true;

                case TGCC:
                    return true;

                case IMPACT:
                    return true;

                case OPENACTIVE:
                    return true;

                case OPENACTIVEBOOKING:
                    return true;

                default:
                    return false;
            }
        }
        #endregion Methods
    }
}
