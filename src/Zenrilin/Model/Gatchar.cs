/*
 * Holds gatcha shop products and the result of a single draw. The Is* flags report which of the
 * result's object fields are non-null, and more than one can be true at once.
 */
using System;
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class GatcharProduct
	{
		public Product normalGatchars;
		public List<Product> betterGatchars;
		public List<Product> bestGatchars;
		public List<Product> gemGatchars;
	}
	
	public class GatcharResult
	{
		public Bait resultBait;
		public Monster resultMonster;
		public Gem resultGem;
        public string resultMoneyType;
        public int resultMoneyAmount;
		public int resultBaitAmount;

		public bool IsMonster
		{
			get
			{
				return resultMonster != null;
			}
		}
		
		public bool IsBait
		{
			get
			{
				return resultBait != null;
			}
		}
		
		public bool IsGem
		{
		    get
		    {
		        return resultGem != null;
		    }
		}

        /// <summary>
        /// Returns null for a null or empty resultMoneyType. Otherwise Enum.Parse matches the
        /// exact, case-sensitive name and throws ArgumentException on an unknown one.
        /// </summary>
        public MoneyType? moneyType
        {
            get
            {
                if (!string.IsNullOrEmpty(resultMoneyType))
                    return (MoneyType)Enum.Parse(typeof(MoneyType), resultMoneyType);
                else
                    return null;
            }
        }
	}
}
