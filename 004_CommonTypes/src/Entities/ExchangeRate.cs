/*
 * Conversion rate from From to To with factor Xchg, which can be flipped in place or applied to a
 * Money amount.
 */
namespace CommonTypes.Entities
{
#region Using Directives
using System;
using MelriNor;
using MelriNor.Data;
#endregion Using Directives

	[Serializable]
	public class ExchangeRate
		: ExchangeRateBase
	{

		public ExchangeRate(string from, string to, decimal xch)
		{
			this.From = from;
			this.To = to;
			this.Xchg = xch;
		}

		/// <summary>
		/// Swaps From and To and replaces Xchg with its reciprocal, so 1.25 becomes 0.8. A zero
		/// Xchg throws DivideByZeroException.
		/// </summary>
		public void Invert()
		{
			this.Xchg = decimal.One / this.Xchg;
			string s = this.To;
			this.To = this.From;
			this.From = s;
		}

		public Money Calculate(Money value)
		{
			value.Value = (decimal)(value.Value * this.Xchg);
			return value;
		}


		#region Constructors
		public ExchangeRate()
		{
		}
		public ExchangeRate(int id)
			: base(id)
		{
		}
		#endregion Constructors

	}
}
