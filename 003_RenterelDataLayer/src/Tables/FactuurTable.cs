namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the FactuurTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class FactuurTable : FactuurTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table factuur resides.</param>
        protected FactuurTable(Administratie database) : 
                base(database) {
        }
    }
}
