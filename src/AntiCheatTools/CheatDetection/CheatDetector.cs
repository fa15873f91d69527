using UnityEngine;

namespace AntiCheatTools.CheatDetection
{
    /// <summary>
    /// Reports cheating to whoever listens. The protected types only check for a kind of cheat
    /// while a handler for it is subscribed.
    /// </summary>
    public static class CheatDetector
    {
        public delegate void CheatDetectedHandler(object cheatedObject);

        public static bool sDebugging = true;

        public static event CheatDetectedHandler OnDetectMemoryModification;
        public static event CheatDetectedHandler OnDetectPreferencesForging;
        public static event CheatDetectedHandler OnDetectSpeedModifications;
        public static event CheatDetectedHandler OnDetectAssemblyInjections;

        public static bool IsDetectingMemoryModification
        {
            get { return OnDetectMemoryModification != null; }
        }

        public static bool IsDetectingPreferencesForging
        {
            get { return OnDetectPreferencesForging != null; }
        }

        /// <summary>
        /// A protected value's decoy no longer matches it; cheatedObject is the protected type.
        /// </summary>
        public static void DetectMemoryModification(object cheatedObject)
        {
            if (sDebugging)
                Debug.LogWarning("CheatDetector: memory modification detected in " + cheatedObject);
            CheatDetectedHandler handler = OnDetectMemoryModification;
            if (handler != null)
                handler(cheatedObject);
        }

        /// <summary>
        /// A protected preference failed its hash check; cheatedObject is the stored entry.
        /// </summary>
        public static void DetectPreferencesForging(object cheatedObject)
        {
            if (sDebugging)
                Debug.LogWarning("CheatDetector: preferences forging detected in " + cheatedObject);
            CheatDetectedHandler handler = OnDetectPreferencesForging;
            if (handler != null)
                handler(cheatedObject);
        }
    }
}
