/*
 * Contract for an HTML data source: run it, and map tokens to replacement text.
 */
namespace dratavo.arch.html
{
	public interface IHTMLDataSource
	{
		void run();
		string replaceToken(string aToken);
	}
}
