/*
 * Drives a promo's Animation component as a small state machine with the states Init, Reset, Play,
 * Stop and Disabled. Init or RefreshSettings looks up the intro clip and the background clip or
 * scenario under the CTRL child. It then leaves the object in Stop, or in Disabled if any piece is
 * missing, and every public control call branches on that state. Playback and frame resets run as
 * coroutines on this component, so StopAnimationRun can end them all at once and then restore the
 * state and the shared counter. A static counter, changed only by icons, tells callers whether any
 * icon animation is playing across all instances.
 */
using System;
using System.Collections;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class PromoAnimationBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Serialized but hidden, so a component cloned with Instantiate carries its settings, kind
        /// and revision over, and RefreshSettings can work on such a copy without Init.
        /// </summary>
        [HideInInspector][SerializeField]
        private PromoAnimationSettings _settings;
        [SerializeField][HideInInspector]
        private bool _isIcon;
        [SerializeField][HideInInspector]
        private int _bundleRevision;
        [SerializeField][HideInInspector]
        private string _logPrefix;

        /// <summary>
        /// Set only when the settings ask for an intro. Every use is guarded by _settings.useIntro,
        /// so otherwise it may stay null.
        /// </summary>
        private PromoAnimationClip _introAnimation;
        /// <summary>
        /// Either a single-clip PromoAnimationClip or a PromoAnimationScenario. It is non-null only
        /// when useBckg was set at lookup time, and every use checks useBckg first.
        /// </summary>
        private IPromoAnimationItem _bckgAnimation;
        /// <summary>
        /// Set by the first PlayAnimationSequence run and never cleared. Manual background playback
        /// is refused until then.
        /// </summary>
        private bool _firstAnimationSequencePlaybackStarted = false;

        /// <summary>
        /// Logs only real transitions, so assigning the current state again stays quiet.
        /// </summary>
        private State _state
        {
            get { return __state; }
            set
            {
                if (__state != value)
                {
                    __state = value;
                    Log("changed state to ", __state);
                }
            }
        }
        /// <summary>
        /// Starts as Init, the enum's first value, so control calls are refused until
        /// GetAnimationComponent has run.
        /// </summary>
        private State __state;

        /// <summary>
        /// Shared by every instance. Only icons change it, and the decrement is clamped so it never
        /// goes below zero.
        /// </summary>
        private static int _activeIconAnimationsCounter = 0;

        private AppSettings.PromoSettings _appSettings {
            get { return AppSettings.instance.promo; }
        }

        private AppSettings.PromoSettings.PromoUsageAnalyticsLog _logSettings
        {
            get { return _appSettings.promoUsageLog.animation; }
        }

        /// <summary>
        /// Read from remote settings, not from this instance's _settings.
        /// </summary>
        public static bool isIconBckgAnimationEnabled
        {
            get
            {
                return CPAnimRemoteSettings.iconSettings.useBckg;
            }
        }

        public static bool isAnyIconAnimationPlaying
        {
            get
            {
                return _activeIconAnimationsCounter > 0;
            }
        }

        public bool isPlaying
        {
            get { return _state == State.Play; }
        }

        /// <summary>
        /// Stores the revision and kind before looking up clips, because GetAnimationComponent
        /// picks ICO_CTRL or BANNER_CTRL from _isIcon and checks the revision for scenario support.
        /// Null settings fall back to a default-constructed set instead of failing.
        /// </summary>
        public void Init(int bundleRevision, bool isIcon, PromoAnimationSettings settings)
        {
            _bundleRevision = bundleRevision;
            _isIcon = isIcon;

            if (settings == null)
            {
                LogError("Init() call: you passed empty settings set. Default values will be used!");
                _settings = new PromoAnimationSettings();
            }
            else
            {
                _settings = settings;
            }

            GetAnimationComponent();
        }

        /// <summary>
        /// Looks up the clips again from the already-serialized fields and leaves the state in Stop
        /// or Disabled, just as Init does.
        /// </summary>
        public void RefreshSettings()
        {
            if (_settings == null)
            {
                LogError("RefreshSettings() call: copy has empty settings set. Default values will be used!");
                _settings = new PromoAnimationSettings();
            }

            // The icon is counted as playing only once a sequence plays.
            GetAnimationComponent();
        }

        /// <summary>
        /// From Reset, Play or Stop it cancels any running coroutine and moves both animations to
        /// their first frame. In Init or Disabled the callback runs at once. If another call stops
        /// coroutines before the reset finishes, the callback is not invoked.
        /// </summary>
        public void ResetToFirstFrameAsync(Action callback = null)
        {
            switch (_state)
            {
                case State.Init:
                    LogError("ResetToFirstFrameAsync() call is prohibited. Call Init() or RefreshSettings() first!");
                    if (callback != null)
                        callback();
                    break;
                case State.Disabled:
                    Log("ResetToFirstFrameAsync() won't be started: animation playback is disabled");
                    if (callback != null)
                        callback();
                    break;
                default:
                    Log("ResetToFirstFrameAsync() started");
                    StopAnimationRun();
                    StartCoroutine(SetFirstFrameAsync(callback));
                    break;
            }
        }

        /// <summary>
        /// Same gating as ResetToFirstFrameAsync, but the target pose is the intro's last frame
        /// with the background on its first frame.
        /// </summary>
        public void ResetToIdleAsync(Action callback = null)
        {
            switch (_state)
            {
                case State.Init:
                    LogError("ResetToIdleAsync() call is prohibited. Call Init() or RefreshSettings() first!");
                    if (callback != null)
                        callback();
                    break;
                case State.Disabled:
                    Log("ResetToIdleAsync() won't be started: animation playback is disabled");
                    if (callback != null)
                        callback();
                    break;
                default:
                    Log("ResetToIdleAsync() started");
                    StopAnimationRun();
                    StartCoroutine(SetIdleFrameCoroutine(callback));
                    break;
            }
        }

        /// <summary>
        /// Returns true when a sequence is already running or has been started, and false when the
        /// call is refused. Calling it again in Play does not restart the sequence. A pending reset
        /// (Reset) is cancelled first; from Stop the coroutine starts directly.
        /// </summary>
        public bool PlayAnimationSequence()
        {
            switch (_state)
            {
                case State.Init:
                    LogError("Play() call is prohibited. Call Init() or RefreshSettings() first!");
                    return false;
                case State.Disabled:
                    Log("Play() won't be started: animation playback is disabled");
                    return false;
                case State.Play:
                    Log("Play() is already working!");
                    return true;
                default:
                    Log("Play() started");

                    if (_state == State.Reset)
                        StopAnimationRun();

                    StartCoroutine(PlayAnimationSequenceAsync());
                    return true;
            }
        }

        /// <summary>
        /// Applies in Reset or Play: cancels the run and snaps to the first frame synchronously,
        /// unlike the async reset methods.
        /// </summary>
        public void StopAnimationSequence()
        {
            switch (_state)
            {
                case State.Init:
                    LogError("Stop() call is prohibited. Call Init() or RefreshSettings() first!");
                    break;
                case State.Disabled:
                    Log("Stop() won't be started: animation playback is disabled");
                    break;
                case State.Stop:
                    Log("Stop() won't be executed: animation isn't playing");
                    break;
                default:
                    StopAnimationRun();
                    QuickSetFirstFrame();
                    break;
            }
        }

        /// <summary>
        /// The coroutine runs on this component, so StopAnimationRun can end it.
        /// </summary>
        public void PlayBackgroundClipAsync(Action callback = null)
        {
            StartCoroutine(PlayBackgroundClipCoroutine(callback));
        }

        /// <summary>
        /// Plays the background once under manual control. This works only for icons in ManualBckg
        /// mode, and only after a sequence has started at least once. Every refusal still invokes
        /// the callback.
        /// </summary>
        public IEnumerator PlayBackgroundClipCoroutine(Action callback = null)
        {
            if (!_isIcon)
            {
                LogError("PlayBackgroungClip() won't be started: manual animation control is not available for banners.");
                if (callback != null)
                    callback();
                yield break;
            }

            if (_appSettings.iconAnimationControlType != IconAnimationControlType.ManualBckg)
            {
                LogError("PlayBackgroungClip() won't be started: " +
                    "you need to enable bckg animation manual playback in AppSettings (set 'iconAnimationControlType' option to 'ManualBckg').");
                if (callback != null)
                    callback();
                yield break;
            }

            if (_state == State.Init)
            {
                LogError("PlayBackgroungClip() call is prohibited. Call Init() or RefreshSettings() first!");
                if (callback != null)
                    callback();
                yield break;
            }
            if (_state == State.Disabled)
            {
                Log("PlayBackgroungClip() won't be started: animation playback is disabled");
                if (callback != null)
                    callback();
                yield break;
            }

            // When useBckg is false no background was looked up, so this check has to come before
            // any use of _bckgAnimation.
            if (!_settings.useBckg)
            {
                Log("bckg animation is disabled");
                if (callback != null)
                    callback();
                yield break;
            }

            Log("PlayBackgroungClip() started");

            // Cancelling the pending reset also sets the state to Stop, so the Play branch below
            // is skipped.
            if (_state == State.Reset)
                StopAnimationRun();

            if (!_firstAnimationSequencePlaybackStarted)
            {
                Log("intro animation has not been played yet");
                if (callback != null)
                    callback();
                yield break;
            }

            // While a sequence is playing, this call does not play the background. It waits for
            // the clip that is currently playing to finish and then marks the state Stop.
            if (_state == State.Play)
            {
                Log("waiting for playing animation to stop");
                // The intro is checked first; if it is not playing, the wait falls to the
                // background.
                if (_settings.useIntro && _introAnimation.isPlaying)
                    yield return new WaitUntil(() => !_introAnimation.isPlaying);
                else if (_bckgAnimation.isPlaying)
                    yield return new WaitUntil(() => !_bckgAnimation.isPlaying);

                // switching back to Stop
                _state = State.Stop;

                if (callback != null)
                    callback();
                yield break;
            }

            // Both the counter and the state must be restored after PlayAsync. StopAllCoroutines
            // can cut this coroutine short and skip that step; StopAnimationRun then restores
            // both.
            RegisterAnimationPlayback(true);
            _state = State.Play;

            Log("play bckg animation");
            // The clip's coroutine is started on this component too, so StopAllCoroutines reaches
            // it.
            yield return StartCoroutine(_bckgAnimation.PlayAsync());

            _state = State.Stop;
            RegisterAnimationPlayback(false);

            if (callback != null)
                callback();
        }
        /// <summary>
        /// The state stays Reset until both steps finish, with the intro moved before the
        /// background. PlayAnimationSequence and PlayBackgroundClipCoroutine cancel it on that
        /// state.
        /// </summary>
        private IEnumerator SetIdleFrameCoroutine(Action callback)
        {
            _state = State.Reset;

            if (_settings.useIntro)
                yield return StartCoroutine(_introAnimation.SetLastFrameAsync());

            if (_settings.useBckg)
                yield return StartCoroutine(_bckgAnimation.SetFirstFrameAsync());

            _state = State.Stop;

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Returns 0 when nothing was looked up or the intro is unused; otherwise it returns the
        /// intro clip's length.
        /// </summary>
        public float GetIntroClipLength()
        {
            if (_state == State.Disabled || _state == State.Init || !_settings.useIntro)
            {
                return 0;
            }
            return _introAnimation.GetClipLength();
        }

        /// <summary>
        /// Looks up the clips along CTRL, then ICO_CTRL or BANNER_CTRL, then an Animation in its
        /// children; background scenarios come from CTRL/Scenarios/background/reset and play. Each
        /// missing piece logs an error and sets Disabled, which turns every later control call into
        /// a no-op. Only a full success reaches Stop.
        /// </summary>
        private void GetAnimationComponent()
        {
            // disabled by settings
            if (_settings.disabled)
            {
                Log("Init(): animation playback disabled through settings");
                _state = State.Disabled;
                return;
            }

            // getting root container
            GameObject rootObj = this.gameObject.FindChild("CTRL");
            if (rootObj == null)
            {
                LogError("GetAnimation() failed: No child object named '", "CTRL", "' found. Animation playback is disabled");
                _state = State.Disabled;
                return;
            }

            // getting controling object
            string ctrlName = _isIcon ? "ICO_CTRL" : "BANNER_CTRL";
            Transform ctrlTr = rootObj.transform.Find(ctrlName);
            if (ctrlTr == null)
            {
                LogError("GetAnimation() failed: No child object named '", ctrlName, "' found. Animation playback is disabled");
                _state = State.Disabled;
                return;
            }

            // getting animation component
            Animation anim = ctrlTr.GetComponentInChildren<Animation>();
            if (anim == null)
            {
                LogError("GetAnimation() failed: No animation component found on object '", ctrlName, "'. Animation playback is disabled");
                _state = State.Disabled;
                return;
            }
            // Stopped, with no autoplay and no default clip, so nothing plays until this component
            // starts a clip.
            anim.Stop();
            anim.playAutomatically = false;
            anim.clip = null;

            // getting intro clip
            if (_settings.useIntro)
            {
                // Indexing an Animation by name yields null when it has no clip of that name.
                if (anim["intro"] != null)
                {
                    _introAnimation = new PromoAnimationClip(anim, "intro");
                }
                else
                {
                    LogError("GetAnimation() failed: No intro animation found. Animation playback is disabled");
                    _state = State.Disabled;
                    anim = null;
                    return;
                }
            }

            // getting background clip or scenario
            if (_settings.useBckg)
            {
                // A single 'background' clip wins; the scenario path is used only when that clip
                // is absent.
                if (anim["background"] != null)
                {
                    // background clip
                    _bckgAnimation = new PromoAnimationClip(anim, "background");
                }
                else
                {
                    // background scenario

                    bool scenarioSupported = PromoBundleRevisions.DoesRevisionSupportScenario(_bundleRevision);
                    // Revisions without scenario support allow only the single-clip form, so the
                    // lookup fails here.
                    if (!scenarioSupported)
                    {
                        LogError("GetAnimation() failed: background animation should consist of single clip, which can't be found! Animation playback is disabled");
                        anim = null;
                        _state = State.Disabled;
                        return;
                    }

                    // getting background scenario parent
                    Transform scenariosRootTr = rootObj.transform.Find("Scenarios");
                    if (scenariosRootTr != null)
                    {
                        Transform bckgContainerTr = scenariosRootTr.Find("background");
                        if (bckgContainerTr != null)
                        {
                            // getting actual background animations
                            Transform resetClipTr = bckgContainerTr.Find("reset");
                            Transform playClipTr = bckgContainerTr.Find("play");
                            if (resetClipTr != null && playClipTr != null)
                            {
                                // The scenario is built from the control object plus the reset and
                                // play objects, not from the Animation component.
                                _bckgAnimation = new PromoAnimationScenario(ctrlTr.gameObject, resetClipTr.gameObject, playClipTr.gameObject);
                            }
                            else
                            {
                                LogError("GetAnimation() failed: background animation should have both 'reset' and 'play' scenarios! Animation playback is disabled");
                                anim = null;
                                _state = State.Disabled;
                                return;
                            }
                        }
                        else
                        {
                            LogError("GetAnimation() failed: can not find background scenarios parent ('", "background", "')! Animation playback is disabled");
                            anim = null;
                            _state = State.Disabled;
                            return;
                        }
                    }
                    else
                    {
                        LogError("GetAnimation() failed: can not find scenarios parent ('", "Scenarios", "')! Animation playback is disabled");
                        anim = null;
                        _state = State.Disabled;
                        return;
                    }
                }
            }

            Log("GetAnimation(): Successfully initialized");
            _state = State.Stop;
        }

        /// <summary>
        /// Common cancel path for the control calls. It ends every coroutine on this component,
        /// including resets whose callbacks then never run, stops both animations, and always
        /// leaves the state Stop.
        /// </summary>
        private void StopAnimationRun()
        {
            StopAllCoroutines();

            if (_settings.useIntro)
                _introAnimation.Stop();

            if (_settings.useBckg)
                _bckgAnimation.Stop();

            // The stopped coroutines never reach their release of the shared counter.
            if (_state == State.Play)
                RegisterAnimationPlayback(false);
            _state = State.Stop;
        }

        /// <summary>
        /// Banners return at once, so the counter reflects icons only.
        /// </summary>
        private void RegisterAnimationPlayback(bool enable)
        {
            if (!_isIcon)
                return;

            if (enable)
            {
                _activeIconAnimationsCounter += 1;
            }
            else
            {
                if (_activeIconAnimationsCounter > 0)
                    _activeIconAnimationsCounter -= 1;
            }
        }

        /// <summary>
        /// Info logs follow the app's animation log switch, while LogError below ignores it. The
        /// prefix is built from the GameObject name on first use and then kept.
        /// </summary>
        private void Log(params object[] text)
        {
            if (!_logSettings.enabled)
                return;

            if (string.IsNullOrEmpty(_logPrefix))
                _logPrefix = "Animation (" + gameObject.name + ")";

            CrossLogger.LogMsg(CrossLogger.MessageType.Info, _logSettings.messageColor, _logPrefix, text);
        }
        private void LogError(params object[] text)
        {
            if (string.IsNullOrEmpty(_logPrefix))
                _logPrefix = "Animation (" + gameObject.name + ")";

            CrossLogger.LogErrorMsg(_logPrefix, text);
        }

        /// <summary>
        /// Synchronous counterpart of SetFirstFrameAsync, used by StopAnimationSequence.
        /// </summary>
        private void QuickSetFirstFrame()
        {
            if (_settings.useBckg)
                _bckgAnimation.SetFirstFrame();

            if (_settings.useIntro)
                _introAnimation.SetFirstFrame();
        }
        /// <summary>
        /// Moves the background first, then the intro, waiting for each. The state stays Reset
        /// meanwhile, so a later play call cancels this before starting.
        /// </summary>
        IEnumerator SetFirstFrameAsync(Action callback)
        {
            _state = State.Reset;

            if (_settings.useBckg)
                yield return StartCoroutine(_bckgAnimation.SetFirstFrameAsync());

            if (_settings.useIntro)
                yield return StartCoroutine(_introAnimation.SetFirstFrameAsync());

            _state = State.Stop;
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Marks Play and takes a counter slot before the intro, so isAnyIconAnimationPlaying is
        /// true for the whole run.
        /// </summary>
        IEnumerator PlayAnimationSequenceAsync()
        {
            RegisterAnimationPlayback(true);
            _state = State.Play;

            if (!_firstAnimationSequencePlaybackStarted)
            {
                _firstAnimationSequencePlaybackStarted = true;
            }

            if (_settings.useIntro)
            {
                Log("play intro animation");
                yield return StartCoroutine(_introAnimation.PlayAsync());
            }
            else
            {
                Log("intro animation is disabled");
            }

            // Icons go on past the intro only in AnimationSequence mode. Otherwise the run ends
            // here, releases its slot, and the background is left to manual control.
            if (_isIcon)
            {
                if (_appSettings.iconAnimationControlType != IconAnimationControlType.AnimationSequence)
                {
                    Log("animation sequence stopped. Switching to manual control.");
                    _state = State.Stop;

                    RegisterAnimationPlayback(false);
                    yield break;
                }
            }

            // The switch delay separates intro from background, so it is skipped without an intro.
            // Its length is drawn from switchDelay on each run.
            if (_settings.useIntro && _settings.useSwitchDelay)
            {
                float delay = _settings.switchDelay.GetRandomValue();
                Log("wait switch delay (", delay, " sec)");
                yield return new WaitForSeconds(delay);
            }

            if (_settings.useBckg)
            {
                // Loops forever, so the run ends only through StopAnimationRun or destruction. The
                // lines after this branch are reached only when useBckg is off.
                while (true)
                {
                    Log("play bckg animation");
                    yield return StartCoroutine(_bckgAnimation.PlayAsync());

                    if (_settings.useBckgDelay)
                    {
                        float delay = _settings.bckgDelay.GetRandomValue();
                        Log("wait bckg delay (", delay, " sec)");
                        yield return new WaitForSeconds(delay);
                    }
                }
            }
            else
            {
                Log("bckg animation is disabled");
            }

            _state = State.Stop;
            RegisterAnimationPlayback(false);
        }

        /// <summary>
        /// Unity stops this component's coroutines on destruction, so a run still in Play would
        /// otherwise keep its counter slot.
        /// </summary>
        private void OnDestroy()
        {
            if (_bckgAnimation != null)
                _bckgAnimation.OnDestroy();

            if (_introAnimation != null)
                _introAnimation.OnDestroy();

            if (_state == State.Play)
                RegisterAnimationPlayback(false);
        }

        /// <summary>
        /// Init means nothing has been looked up yet. Reset means a frame-reset coroutine is
        /// running. Play means a sequence or a manual background is running. Stop means idle and
        /// ready. Disabled means the lookup failed or settings turned playback off.
        /// </summary>
        private enum State
        {
            Init,
            Reset,
            Play,
            Stop,
            Disabled
        }
    }
}
