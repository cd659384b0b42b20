/*
 * Describes a question shown with buttons, the buttons themselves, and an action that ties a
 * button to a product and an entry point by id.
 */
using System;
using System.Collections.Generic;

namespace AccessControl.Models
{
	public class QuestionModel
	{
		public int ID { get; set; }
		public string QuestionText { get; set; }
		public int QuestionTimeout { get; set; }
		public List<ButtonModel> Buttons { get; set; }
		/// <summary>
		/// Separate from QuestionTimeout; nothing in this class relates the two values.
		/// </summary>
		public Int32 Timeout { get; set; }
	}

	public class ButtonModel
	{
		public int ID { get; set; }
		public string ButtonText { get; set; }
	}

	public class ButtonActionModel
	{
		public int ID { get; set; }
		public int ButtonID { get; set; }
		public string ProductID { get; set; }
		public string EntryPointID { get; set; }
	}
}
