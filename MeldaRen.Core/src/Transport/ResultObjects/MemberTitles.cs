/*
 * Data-contract title record with an id, a gender number and a Descriptions pair.
 */
using System;
using System.Runtime.Serialization;

using MeldaRen.Core.Constants;


namespace MeldaRen.Core.Transport.ResultObjects
{
	[Serializable]
	[DataContract]
	public class MemberTitles
	{
		/// <summary>
		/// Description starts as a default Descriptions whose two texts are null.
		/// </summary>
		public MemberTitles()
		{
			Description = new Descriptions();
		}

        [DataMember]
        public String ID { get; set; }
		[DataMember]
		public Descriptions Description { get; set; }
		[DataMember]
		public int Gender { get; set; }

    }
}
