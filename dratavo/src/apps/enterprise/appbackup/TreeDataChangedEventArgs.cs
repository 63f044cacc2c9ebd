/*
 * Holds a client name, an application id and an adding flag for an event about changed tree data.
 * The constructor sets all three, and each one can be changed afterwards through its property.
 */
using System;

namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// Summary description for TreeDataChangedEventArgs.
	/// </summary>
	public class TreeDataChangedEventArgs : System.EventArgs
	{
		private string _clientName;
		private string _appId;
		private bool _adding;

		public TreeDataChangedEventArgs(string clientName, string appId, bool adding)
		{
			_clientName = clientName;
			_appId = appId;
			_adding = adding;
		}

		public string ClientName
		{
			get{return _clientName;}
			set{_clientName = value;}
		}

		public string AppId
		{
			get{return _appId;}
			set{_appId = value;}
		}

		public bool Adding
		{
			get{return _adding;}
			set{_adding = value;}
		}
	}
}
