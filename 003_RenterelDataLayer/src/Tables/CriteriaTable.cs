namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the CriteriaTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class CriteriaTable : CriteriaTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table criteria resides.</param>
        protected CriteriaTable(Administratie database) : 
                base(database) {
        }
    }
}
