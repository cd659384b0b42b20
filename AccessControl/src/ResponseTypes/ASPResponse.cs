/*
 * ASPResponse adds a question, its timeout and its buttons to the base controller response.
 * PelnorexResponse adds nothing, and ButtonResponse pairs a button id with its text.
 */
using System;
using System.Collections.Generic;

namespace AccessControl.ResponseTypes
{
    public class ASPResponse : ControllerResponse
    {
        public String Question { get; set; }
        public Int32 QuestionTimeout { get; set; }
        public List<ButtonResponse> Buttons { get; set; }
    }

	public class PelnorexResponse : ControllerResponse
	{
	}

    public class ButtonResponse
    {
        public Int32 ID { get; set; }
        public String Text { get; set; }
    }
}
