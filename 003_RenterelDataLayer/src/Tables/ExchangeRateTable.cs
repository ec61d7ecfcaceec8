namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the ExchangeRateTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class ExchangeRateTable : ExchangeRateTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table exchangerate resides.</param>
        protected ExchangeRateTable(Administratie database) : 
                base(database) {
        }
    }
}
