/*
 * Business-layer entry point for looking up a member's point-of-sale discounts. GetPosDiscountData
 * creates the PosDiscounts data object on first use and caches it, unless one was injected through
 * the constructor. With no server name it uses the data class's parameterless constructor,
 * otherwise the stored settings, and GetMemberDiscounts forwards the member id to that object.
 */
using System.Collections.Generic;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public class PosDiscount : BaseBusinessObject, IPosDiscount
    {
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private IPosDiscountsData _posDiscountData;

        public string DbName
        {
            get { return _dbName; }
        }
        public string ServerName
        {
            get { return _serverName; }
        }

        /// <summary>
        /// _serverName stays null here, so the parameterless data constructor is used later.
        /// </summary>
        public PosDiscount()
        {
        }

        public PosDiscount(IPosDiscountsData posDiscountData)
        {
            _posDiscountData = posDiscountData;
        }

        public PosDiscount(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        internal IPosDiscountsData GetPosDiscountData()
        {
            if (_posDiscountData == null)
            {
                // Only a null _serverName selects the parameterless constructor; an empty string
                // still goes to the settings-based one.
                if (_serverName == null)
                    _posDiscountData = new PosDiscounts();
                else
                    _posDiscountData = new PosDiscounts(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return _posDiscountData;
        }

        public List<DiscountDetail> GetMemberDiscounts(int memberId)
        {
            IPosDiscountsData posDiscountData = GetPosDiscountData();
            return posDiscountData.GetMemberDiscounts(memberId);
        }
    }
}
