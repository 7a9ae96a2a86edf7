/*
 * Overrides the Tapjoy runtime callback that supplies a Fyber user id, and always returns an empty
 * string.
 */
using UnityEngine;

namespace TapjoyUnity
{
    // This sample file is needed for FyberUserId support.
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        // Return your custom UserId here.
        public override string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}
