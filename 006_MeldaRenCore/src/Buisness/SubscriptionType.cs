using System.Data.SqlTypes;
using System.Data.Sql;
using MeldaRen.Core.Interfaces;


namespace MeldaRen.Core.Buisness
{
    public class SubscriptionType : ISubscriptionType
    {
        #region ISubscriptionType Members

        public string SubscriptionTypeId
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string PayementMethod
        {
            get;
            set;
        }

        public int Instalments
        {
            get;
            set;
        }

        public int Duratioin
        {
            get;
            set;
        }

        public decimal Price
        {
            get;
            set;
        }

        #endregion
    }
}
