namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the FactuurRegelTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class FactuurRegelTable : FactuurRegelTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table factuurregel resides.</param>
        protected FactuurRegelTable(Administratie database) : 
                base(database) {
        }
    }
}
