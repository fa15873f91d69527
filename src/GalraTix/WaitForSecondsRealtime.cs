using UnityEngine;

namespace GalraTix
{
    /// <summary>
    /// Waits the given seconds of real time, so it also ends while Time.timeScale is 0.
    /// </summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil;

        public WaitForSecondsRealtime(float seconds)
        {
            waitUntil = Time.realtimeSinceStartup + seconds;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < waitUntil; }
        }
    }
}
