/*
 * Pairs a yard type with a productivity value, as plain data with no logic.
 */
namespace Zenrilin.Model
{
	public class YardProductivity
	{
		public YardType yardType;
		public float productivity;
	}
}
