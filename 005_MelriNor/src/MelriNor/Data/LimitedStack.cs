using System.Collections.Generic;

namespace MelriNor.Data {
    /// <summary>
    /// Stack that discards its oldest items so the count stays below Limit.
    /// </summary>
    public class LimitedStack<T>:Stack<T> {
	    private int limit=-1;
	    public int Limit { get { return limit;} set { limit=value;}}

	    //Construct using derived capacity & set own limit
	    public LimitedStack(int limit): base(limit) {
		    this.Limit=limit;
	    }

        // The Stack Implementation takes care of expanding automatically
        // Use this method to keep a limit on stack Size. The rest of
        // functionality is same as Stack
        // Drops the bottom items if exceeding the Limit
	    public new void Push(T item) {
		    // The limit is applied before pushing, so the count after a push never goes above
		    // Limit-1. Example: with Limit 5 and 4 items, the oldest item is dropped, the newest 3
		    // are kept, and the new item makes 4.
		    if(this.Count >= Limit-1) {
			    T[] TArray=this.ToArray();
			    Clear();
			    // ToArray returns the top item first, so walking backwards from Limit-2 restores
			    // the original order minus the bottom items. This recursive Push never triggers
			    // trimming again, because Count stays below Limit-1 during the refill.
			    for(int i=Limit-2; i>=0; i--) {
				    Push(TArray[i]);
			    }
		    }
		    base.Push(item);
	    }
    }
}
