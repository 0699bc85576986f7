using System;
using XPSystem = com.dalrilia.openfoundation.util.XPSystem;

namespace com.dalrilia.openkernel.xp
{
  /// <summary>
  /// An object intended to be used as a simple Stopwatch utility to calculate elapsed time.
  /// </summary>
  public class PTTimeTracker
  {
    /// <summary>
    /// This holds wall-clock milliseconds from XPSystem, so the elapsed time can be wrong if the
    /// system clock is changed while timing.
    /// </summary>
    private long m_lStartTime;
		
    public PTTimeTracker()
    {
      Reset();
    }

    /// <summary>
    /// Reset the stopwatch.
    /// </summary>
    public virtual void Reset()
    {
      m_lStartTime = XPSystem.GetCurrentTimeMilliSec();
    }

    /// <summary>
    /// Retrieve elapsed time in miliseconds.
    /// </summary>
    public virtual long GetTimeInMiliseconds()
    {
      return (XPSystem.GetCurrentTimeMilliSec() - m_lStartTime);
    }
	
    /// <summary>
    /// Write elapsed time in miliseconds to Console.
    /// </summary>
    public virtual void PrintStats()
    {
      XPSystem.Out.WriteLine("Elapsed time: " + GetTimeInMiliseconds() + " milisecond(s).");
    }

    /// <summary>
    /// Write elapsed time in miliseconds to Console and prefix the output with the specified string.
    /// </summary>
    /// <param name="strPrefix"></param>
    public virtual void PrintStats(string strPrefix)
    {
      XPSystem.Out.Write(strPrefix);
      PrintStats();
    }

  }
}
