/*
 * Concrete processor for the [factuurregel] table; all clause, order and group mapping is
 * inherited.
 */
namespace Renterel.DataLayer.Tables.SQL
{
	internal class FactuurRegelQueryProcessorSQL : FactuurRegelQueryProcessorSQLBase
	{
		public FactuurRegelQueryProcessorSQL() { }
	}


}
