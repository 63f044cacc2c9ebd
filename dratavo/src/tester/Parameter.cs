using System;

namespace dratavo.tester {
	/// <summary>
	/// A named parameter of a test case and the value given to it.
	/// </summary>
	public class Parameter {
		private string mName;
		private string mValue;

		public Parameter(string name, string value) {
			mName = name;
			mValue = value;
		}

		public string Name {
			get {
				return mName;
			}
		}

		public string Value {
			get {
				return mValue;
			}
			set {
				mValue = value;
			}
		}
	}
}
