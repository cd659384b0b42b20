using System;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;
using System.Data;
using MeldaRen.Core.Buisness.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// A class to hold information about the eft system configured for this member category
    /// </summary>
    class EftSystemObject : BaseBusinessObject
    {
        /// <summary>
        /// For a configured eft system return an EftSystemObject containing information 
        /// about that system e.g ShowBicIbanFormember
        /// </summary>
        /// <param name="eftSystemId"></param>
        public EftSystemObject(Int32 eftSystemId)
        {
            EftSystems eftSystemData = new EftSystems();
            DataRow eftSystemRow = eftSystemData.GetEftSystem(eftSystemId);
            // The id is cast to the EftSystem enum without checking it, so an id with no matching
            // enum member is kept as its raw value.
            EftSystem = (EftSystem)eftSystemId;
            // Only a column value of exactly 1 turns this on; a DBNull value throws in
            // Convert.ToInt32.
            ShowBicIbanForMember = Convert.ToInt32(eftSystemRow["ShowBICIBANForMember"]) == 1;
            IsBicMandatory = false;
        }

        public EftSystem EftSystem { get; private set; }

        public Boolean ShowBicIbanForMember { get; private set; }

        public Boolean IsBicMandatory { get; private set; }

    }
}
