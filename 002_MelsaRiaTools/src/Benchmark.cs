/*
 * Measures elapsed wall-clock time between a start and a stop, both read from DateTime.Now. Start
 * records the start time and clears the stopped flag. Stop records the stop time only once. Both
 * duration getters call Stop first, so the first read fixes the interval, and later reads return
 * the same value until Start runs again.
 */
using System;
using MelsaRia.Tools.Extensions;

namespace MelsaRia.Tools
{
  /// <summary>
  /// Performs time measurement.
  /// </summary>
  public class Benchmark
  {
    /// <summary>
    /// The bool constructor sets this to true. On an instance that was never started, Stop then
    /// records nothing, both times stay at their defaults, and the duration is zero.
    /// </summary>
    private bool _isStopped;
    /// <summary>
    /// A start time.
    /// </summary>
    public DateTime StartTime { get; set; }
    /// <summary>
    /// A stop time.
    /// </summary>
    private DateTime StopTime { get; set; }
    public bool ShowUnits { get; set; }

    public double DurationMilliseconds
    {
      get
      {
        Stop();
        return (StopTime - StartTime).TotalMilliseconds;
      }
    }
    public string DurationNoSpace
    {
      get { return Duration.Replace(" ", ""); }
    }

    public string Duration
    {
      get
      {
        string duration;
        try
        {
          Stop();

          TimeSpan ts = StopTime - StartTime;
          // Above two seconds the span is formatted by the extension. Otherwise whole rounded
          // milliseconds are shown; for example, 1234.6 ms gives "1235 ms" with units or "1235"
          // without.
          if (ts.TotalMilliseconds > 2000)
          {
            if (ShowUnits)
            {
              duration = $"{ts.DDHHMMSS()} mm:ss";
            }
            else
            {
              duration = $"{ts.DDHHMMSS()}";
            }
          }
          else
          {
            if (ShowUnits)
            {
              duration = string.Format("{0:0} ms", ts.TotalMilliseconds);
            }
            else
            {
              duration = string.Format("{0:0}", ts.TotalMilliseconds);
            }
          }
        }
        catch (Exception)
        {
          throw;
        }

        return (duration);
      }
    }

    public Benchmark()
    {
      Start();
    }
    /// <summary>
    /// Unlike the parameterless constructor, this one can leave the timer unstarted until Start is
    /// called.
    /// </summary>
    public Benchmark(bool start)
    {
      ShowUnits = true;
      _isStopped = true;
      
      if (start)
      {
        Start();
      }
    }

    /// <summary>
    /// Starts the benchmark by recording the start time.
    /// </summary>
    public void Start()
    {
      StartTime = DateTime.Now;
      ShowUnits = true;
      _isStopped = false;
    }

    /// <summary>
    /// Stops timing by recording the stop time once.
    /// </summary>
    public void Stop()
    {
      // The guard makes repeated Stop calls, or duration reads, keep the first stop time.
      if (!_isStopped)
      {
        StopTime = DateTime.Now;
        _isStopped = true;
      }
    }
  }

}
