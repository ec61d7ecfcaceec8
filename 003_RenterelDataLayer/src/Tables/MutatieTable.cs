namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the MutatieTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class MutatieTable : MutatieTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table mutatie resides.</param>
        protected MutatieTable(Administratie database) : 
                base(database) {
        }
    }
}
