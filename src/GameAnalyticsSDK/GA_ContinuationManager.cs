/*
 * Defines a private record that pairs an enumerator with a Func<bool> completion check. Routine
 * and Done cannot change once the object is built, because their setters are private and only the
 * constructor sets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GA_ContinuationManager
    {
        class EditorCoroutine
        {
            public EditorCoroutine(IEnumerator routine, Func<bool> done)
            {
                Routine = routine;
                Done = done;
            }

            public IEnumerator Routine { get; private set; }
            public Func<bool> Done { get; private set; }
            public Action ContinueWith { get; private set; }
        }
    }
}
