// Stand-in for Anti-Cheat Toolkit's ObscuredCheatingDetector: keeps the callback that a detected cheat would call.
using System;

namespace CodeStage.AntiCheat.Detectors
{
    public class ObscuredCheatingDetector
    {
        public static Action Callback { get; private set; }
        public static bool IsRunning { get; private set; }
        public static void StartDetection(Action callback) { Callback = callback; IsRunning = true; }
    }
}
