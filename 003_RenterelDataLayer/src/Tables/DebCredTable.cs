namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class inherits the DebCredTableBase, if you have customizations that need to be build in to the generated code, then you can do so here.</summary>
    public abstract class DebCredTable : DebCredTableBase {
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table debcred resides.</param>
        protected DebCredTable(Administratie database) : 
                base(database) {
        }
    }
}
