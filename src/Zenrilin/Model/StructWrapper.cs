/*
 * Wraps a value type in a nullable reference, with implicit conversions to and from T and T?.
 * Converting a null wrapper gives null as T? but throws InvalidOperationException as T, and a T?
 * without a value becomes a null wrapper.
 */
namespace Zenrilin.Model 
{ 
	public class StructWrapper<T> 
		where T : struct
	{ 
		internal T value;

		public StructWrapper(StructWrapper<T> value)
		{ 
			this.value = value.value; 
		}

		public StructWrapper(T value)
		{ 
			this.value = value; 
		}

		public T Value
		{ 
			get { return value; } 
		}

		public static implicit operator T? (StructWrapper<T> value)
		{
			if (value != null)
			{ 
				return value.value; 
			}

			return null;
		}

		public static implicit operator T (StructWrapper<T> value)
		{
			if (value != null)
			{ 
				return value.value; 
			}

			throw new System.InvalidOperationException("Null."); 
		}

		public static implicit operator StructWrapper<T> (T value)
		{
			return new StructWrapper<T>(value); 
		}

		public static implicit operator StructWrapper<T> (T? value)
		{
			if (value.HasValue)
			{
				return new StructWrapper<T>(value.Value); 
			}

			return null;
		} 
	} 
}
