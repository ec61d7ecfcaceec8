/*
 * Concrete, empty subclass of RenterelInstanceQueryProcessorSQLBase; every translation rule is
 * inherited unchanged.
 */
using Renterel.DataLayer;
using Renterel.DataLayer.Tables.SQL;

namespace Renterel.DataLayer.Tables.SQL
{
	internal class RenterelInstanceQueryProcessorSQL : RenterelInstanceQueryProcessorSQLBase
	{
	}
}
