namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the RapportTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class RapportTable : RapportTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table rapport resides.</param>
        protected RapportTable(Administratie database) : 
                base(database) {
        }
    }
}
