namespace dratavo.apps.enterprise.appbackup
{
	/// <summary>
	/// A named application item with an identifier.
	/// </summary>
	public interface IAppNode
	{

		// Property for Name attribute
		string Name
		{ get; set; }
		// Property for Id attribute
		string Id
		{ get; set; }
	}
}
