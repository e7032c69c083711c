using UnityEngine;

public class ScreenDimmer : MonoSingleton<ScreenDimmer> {
public bool autoStart = false;
public float startDelay = 180f;

static bool _waitForSwitching = false;
static float _switchingTime;

public static void EnableDimmingAfter (float delay = 180f) {
var newDelay = 0f;
#if UNITY_EDITOR
newDelay = delay;
#else
#if !UNITY_EDITOR
if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
Screen.sleepTimeout = SleepTimeout.NeverSleep;
newDelay = delay;
#endif
#endif
_switchingTime = Time.time + newDelay;
_waitForSwitching = true;
}

public static void DisableDimming() {
if (Screen.sleepTimeout != SleepTimeout.NeverSleep)
Screen.sleepTimeout = SleepTimeout.NeverSleep;
_waitForSwitching = false;
}

void Awake() {
DontDestroyOnLoad (this);
if (autoStart)
EnableDimmingAfter (startDelay);
}

void Update () {
if (_waitForSwitching && Time.time > _switchingTime) {
Screen.sleepTimeout = SleepTimeout.SystemSetting;
_waitForSwitching = false;
}
}

}
