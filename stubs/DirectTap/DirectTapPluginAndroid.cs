// Stand-in for the DirectTap Android plugin: keeps the quit-not-possible listeners and records the finish screens shown.
using System.Collections.Generic;

public static class DirectTapPluginAndroid
{
    public delegate bool QuitOnShowNotPossibleHandler(int cause);
    public static event QuitOnShowNotPossibleHandler isQuitOnShowNotPossible;

    public class FinishScreen
    {
        bool useListener, noWait;
        public FinishScreen SetUseListener(bool useListener) { this.useListener = useListener; return this; }
        public FinishScreen SetNoWait(bool noWait) { this.noWait = noWait; return this; }
        public void Show() { DirectTapStandIn.Calls.Add("FinishScreen.Show useListener=" + useListener + " noWait=" + noWait); }
    }

    internal static int ListenerCount { get { return isQuitOnShowNotPossible == null ? 0 : isQuitOnShowNotPossible.GetInvocationList().Length; } }
}

// Records of the stand-in (not part of the SDK).
public static class DirectTapStandIn
{
    public static readonly List<string> Calls = new List<string>();
    public static int QuitListeners { get { return DirectTapPluginAndroid.ListenerCount; } }
    public static void Reset() { Calls.Clear(); }
}
