using System;

namespace IntervalTree
{
  /// <summary>
  /// Represents a closed interval [Start, End] between two values
  /// T is any object that implements IComparable
  /// (e.g int, double, float, long)
  /// </summary>
  public struct Interval<T> : IComparable<Interval<T>>
    where T : struct, IComparable<T>
  {
    /// <summary>
    /// Start equal to End is allowed and gives a single-point interval. Start after End throws.
    /// </summary>
    public Interval(T start, T end)
    {
      Start = start;
      End = end;

      if (Start.CompareTo(End) > 0)
      {
        throw new ArgumentException("Start cannot be larger than End of interval");
      }
    }

    public T Start { get; set; }
    public T End { get; set; }

    /// <summary>
    /// Check if the specified interval falls 
    /// entirely within this interval
    /// </summary>
    /// <param name="interval">An interval</param>
    /// <returns>True if the specified interval falls within this interval</returns>
    public bool Contains(Interval<T> interval)
    {
      return Start.CompareTo(interval.Start) <= 0 && interval.End.CompareTo(End) <= 0;
    }

    /// <summary>
    /// Checks if the specified value is contained
    /// within this interval
    /// </summary>
    /// <param name="val">The value to check for</param>
    /// <returns>True if the value falls within this interval,
    /// or false otherwise</returns>
    public bool Contains(T val)
    {
      return Start.CompareTo(val) <= 0 && val.CompareTo(End) <= 0;
    }

    public bool Overlaps(Interval<T> interval)
    {
      // Both ends are inclusive, so touching intervals overlap: <1, 3> and <3, 5> do.
      return Start.CompareTo(interval.End) <= 0 && End.CompareTo(interval.Start) >= 0;
    }

    #region IComparable<Interval<T>> Members

    /// <summary>
    /// Sorts by ascending Start. For equal Start the longer interval comes first, so &lt;1, 5&gt;
    /// sorts before &lt;1, 3&gt;.
    /// </summary>
    public int CompareTo(Interval<T> i)
    {
      if (Start.CompareTo(i.Start) < 0)
      {
        return -1;
      }
      else if (Start.CompareTo(i.Start) > 0)
      {
        return 1;
      }
      else
      {
        if (End.CompareTo(i.End) < 0)
        {
          return 1;
        }
        else if (End.CompareTo(i.End) > 0)
        {
          return -1;
        }
        return 0;
      }
    }

    #endregion

    public override string ToString()
    {
      return string.Format("<{0}, {1}>", Start.ToString(), End.ToString());
    }
  }
}
