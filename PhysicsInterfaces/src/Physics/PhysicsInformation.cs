/*
 * A serializable record of one information message: a number, type, main and optional text, and a
 * severity, exposed through get-only properties. The full constructor sets all five fields, and
 * the blank one leaves them at their defaults for serialization.
 */
using System;

namespace Agilent.Physics
{
	[Serializable]
	public class PhysicsInformation
	{
		int m_number;
		string m_type;
		string m_text;
		string m_OptionalText;
		InformationType m_severity;

		public int Number{get{return m_number;}}
		public string Type{get{return m_type;}}
		public string Text{get{return m_text;}}
		public string OptionalText{ get { return m_OptionalText;}}
		public InformationType Severity{get{return m_severity;}}

		public PhysicsInformation(int number, string type, string text, string optionalText, InformationType severity)
		{
			m_number = number;
			m_type = type;
			m_text = text;
			m_severity = severity;
			m_OptionalText = optionalText;
		}

		/// <summary>
		/// Joins the fields with colons, ends with one and leaves Severity out. Number 12, type
		/// "Warning", text "Overrange" and a null optional text give "12:Warning:Overrange::".
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();

			strbuilder.Append(Number.ToString());
			strbuilder.Append(":");
			strbuilder.Append(Type);
			strbuilder.Append(":");
			strbuilder.Append(Text);
			strbuilder.Append(":");
			strbuilder.Append(OptionalText);
			strbuilder.Append(":");

			return strbuilder.ToString();
		}

        //! Blank constructor - Required for serialisation
        public PhysicsInformation()
        {
        }
	}
}
