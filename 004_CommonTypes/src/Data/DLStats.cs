/*
 * Holds a Duration and an Affected count. The parameterless constructor and Reset both set them
 * back to zero.
 */
using MelriNor.Data;
using System;

namespace CommonTypes.Data
{
  public class DLStats
  {
    public TimeSpan Duration;

    public int Affected;

    public DLStats()
    {
      Duration = new TimeSpan(0);
      Affected = 0;
    }

    public DLStats(TimeSpan d, int a)
    {
      Duration = d;
      Affected = a;
    }

	  public void Reset()
	  {
		  Duration = new TimeSpan(0);
		  Affected = 0;
	  }
  }
}
