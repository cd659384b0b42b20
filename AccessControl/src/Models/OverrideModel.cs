/*
 * Records a manual override for a member by a user, with its time.
 */
using System;

namespace AccessControl.Models
{
	public class OverrideModel
	{
		public Int32 MemberId { get; set; }
		public String UserId { get; set; }
		public DateTime OverrideDate { get; set; }



		/// <summary>
		/// Returns three labelled lines separated by "\r\n", one each for MemberId, UserId and
		/// OverrideDate.
		/// </summary>
		public override string ToString()
		{
			string output = string.Format("MemberId: {0}\r\nUserId: {1}\r\nOverrideDate: {2}", this.MemberId, this.UserId, this.OverrideDate);
			return output;
		}
	}
}
