using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace dratavo.tester {
	/// <summary>
	/// A saved test: the TesterProcessBase class to run, a description and the parameter values.
	/// The test cases of a data folder are kept together in its TestCases.xml.
	/// </summary>
	public class TestCase {
		private string mClassName;
		private string mDescription;
		private Parameter[] mParameters;

		public TestCase(string className, string description, Parameter[] parameters) {
			mClassName = className;
			mDescription = description;
			mParameters = parameters;
		}

		public string ClassName {
			get {
				return mClassName;
			}
		}

		public string Description {
			get {
				return mDescription;
			}
			set {
				mDescription = value;
			}
		}

		public Parameter[] Parameters {
			get {
				return mParameters;
			}
		}

		/// <summary>
		/// Makes the test that ClassName names and hands it the description and parameters.
		/// </summary>
		public TesterProcessBase ToTestProcess() {
			TesterProcessBase process = (TesterProcessBase)Activator.CreateInstance(Type.GetType(mClassName, true));
			Hashtable parameters = new Hashtable();
			foreach (Parameter param in mParameters) {
				parameters[param.Name] = param.Value;
			}
			process.InitializeTestParameter(mDescription, parameters);
			return process;
		}

		/// <summary>
		/// Reads the test cases of the file; a file that does not exist yet holds none.
		/// </summary>
		public static TestCase[] Deserialize(string xmlPath) {
			ArrayList cases = new ArrayList();
			if (File.Exists(xmlPath)) {
				XmlDocument doc = new XmlDocument();
				doc.Load(xmlPath);
				foreach (XmlElement tc in doc.DocumentElement.SelectNodes("TestCase")) {
					XmlNodeList paramNodes = tc.SelectNodes("Parameter");
					Parameter[] parameters = new Parameter[paramNodes.Count];
					for (int i = 0; i < paramNodes.Count; i++) {
						XmlElement p = (XmlElement)paramNodes[i];
						parameters[i] = new Parameter(p.GetAttribute("Name"), p.GetAttribute("Value"));
					}
					cases.Add(new TestCase(tc.GetAttribute("ClassName"), tc.GetAttribute("Description"), parameters));
				}
			}
			return (TestCase[])cases.ToArray(typeof(TestCase));
		}

		/// <summary>
		/// Writes the whole list over the file. Empty slots are left out, as when a delete took
		/// away more than one case with the same class name and description.
		/// </summary>
		public static void Serialize(string xmlPath, TestCase[] cases) {
			XmlTextWriter writer = new XmlTextWriter(xmlPath, System.Text.Encoding.UTF8);
			try {
				writer.Formatting = Formatting.Indented;
				writer.WriteStartElement("TestCases");
				foreach (TestCase tc in cases) {
					if (tc == null) {
						continue;
					}
					writer.WriteStartElement("TestCase");
					writer.WriteAttributeString("ClassName", tc.ClassName);
					writer.WriteAttributeString("Description", tc.Description);
					foreach (Parameter param in tc.Parameters) {
						writer.WriteStartElement("Parameter");
						writer.WriteAttributeString("Name", param.Name);
						writer.WriteAttributeString("Value", param.Value);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			finally {
				writer.Close();
			}
		}
	}
}
