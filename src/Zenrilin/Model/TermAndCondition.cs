/*
 * Holds the text of two terms documents returned as strings.
 */
namespace Zenrilin.Model
{
	public class TermAndCondition
	{
		public string useTermContent;
		public string personTermContent;
	}
}
