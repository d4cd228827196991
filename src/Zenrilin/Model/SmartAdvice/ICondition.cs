namespace Zenrilin.Model.SmartAdvice
{
	/// <summary>
	/// One condition of a smart advice; the advice shows when all of its conditions hold.
	/// </summary>
	public interface ICondition
	{
		bool CheckCondition();
	}
}
