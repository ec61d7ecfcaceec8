namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the BTWGroepTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class BTWGroepTable : BTWGroepTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table btwgroep resides.</param>
        protected BTWGroepTable(Administratie database) : 
                base(database) {
        }
    }
}
