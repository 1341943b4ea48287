// Stand-in for UnbiasedTime: the game's clock, DateTime.Now moved on by the simulated (unscaled) time the host has run and by a static offset that tests can set.
using System;

public class UnbiasedTime
{
    public static TimeSpan Offset = TimeSpan.Zero;
    static readonly UnbiasedTime instance = new UnbiasedTime();
    public static UnbiasedTime Instance { get { return instance; } }
    public DateTime Now() { return DateTime.Now + Offset + TimeSpan.FromSeconds(UnityEngine.Time.unscaledTime); }
}
