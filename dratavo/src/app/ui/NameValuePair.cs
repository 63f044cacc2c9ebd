/*
 * Holds a display text and a separate value for combo box entries. The combo boxes show Name
 * through DisplayMember, while ToString returns Value, which callers use to build filters.
 */
namespace dratavo.app.ui
{
	/// <summary>
	/// Summary description for NameValuePair.
	/// </summary>
	public class NameValuePair
	{
		private string _name = string.Empty;
		private string _value = string.Empty;

		public NameValuePair(string displayMember, string valueMember)
		{
			_name = displayMember;
			_value = valueMember;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

        public override bool Equals(object obj)
        {
			// Two pairs match only when both strings are equal, so Items.Contains can skip an
			// entry that is already listed.
			return ((_name == ((NameValuePair)obj)._name) && (_value == ((NameValuePair)obj)._value));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode ();
        }

		public override string ToString()
		{
			return this.Value;
		}
	}
}
