/*
 * Tracks install-wide usage counters in MgLocalPrefs through a global singleton. DoAwake
 * increments the launch count, records the first-launch minute once and loads the accumulated play
 * time. OnApplicationPause folds each session's elapsed minutes back into that total. Times are
 * whole minutes counted from DateTime's zero tick, and TicksToMinutes is 600,000,000 because one
 * tick is 100 ns. Start sends a one-time event naming the graphics API.
 */
using System;
using RENNOVIA.Services.Analytics;
using UnityEngine;

namespace RENNOVIA.Services.Analytics
{
    public class RennoviaSomeAnalytics : GlobalSingletonBehaviour<RennoviaSomeAnalytics>
    {
        const string KEY_CURRENT_GAME_LAUNCH_COUNT = "CurrentGameLaunchCount";
        const string KEY_TIME_FIRST_LAUNCH_IN_MINUTES = "TimeFristLaunchInMinutes";
        const string KEY_TOTAL_GAME_TIME_IN_MINUTES = "TotalGameTimeInMinutes";
        const string KEY_GRAPHICS_API = "GRAPHICS_API_INFO";

        static int _totalGameTimeInMinutes = 0;
        static long _timeSessionsStart = 0;

        public const long TicksToMinutes = 600000000;

        public static int GameLaunchCount { get; private set; }
        public static int FirstLaunch { get; private set; }
        public static int TimeSinceFirstLaunch { get { return (int)(DateTime.Now.Ticks / TicksToMinutes) - FirstLaunch; } }
        /// <summary>
        /// Whole minutes since the current session started plus the stored total; this is
        /// meaningful only after DoAwake has set _timeSessionsStart.
        /// </summary>
        public static int TotalInGameTime { get { return (int)((DateTime.Now.Ticks - _timeSessionsStart) / TicksToMinutes + _totalGameTimeInMinutes); } }

        protected override void DoAwake()
        {
            int count = 0;
            MgLocalPrefs.instance.GetInt(KEY_CURRENT_GAME_LAUNCH_COUNT, ref count);
            count++;
            GameLaunchCount = count;
            MgLocalPrefs.instance.SetInt(KEY_CURRENT_GAME_LAUNCH_COUNT, count);

            // count is reused as the out value; when GetInt reports the key present, count now
            // holds the stored first-launch minute.
            if (MgLocalPrefs.instance.GetInt(KEY_TIME_FIRST_LAUNCH_IN_MINUTES, ref count))
            {
                FirstLaunch = count;
            }
            else
            {
                DateTime now = DateTime.Now;
                FirstLaunch = (int)(now.Ticks / TicksToMinutes);
                MgLocalPrefs.instance.SetInt(KEY_TIME_FIRST_LAUNCH_IN_MINUTES, FirstLaunch);
            }

            count = 0;
            MgLocalPrefs.instance.GetInt(KEY_TOTAL_GAME_TIME_IN_MINUTES, ref count);
            _totalGameTimeInMinutes = count;
            _timeSessionsStart = DateTime.Now.Ticks;

            MgLocalPrefs.instance.Save();
        }

        void Start()
        {
            // The flag is written and saved before the event is sent, so the event goes out at
            // most once per stored prefs.
            if (!MgLocalPrefs.instance.HasKey(KEY_GRAPHICS_API))
            {
                MgLocalPrefs.instance.SetInt(KEY_GRAPHICS_API, 1);
                MgLocalPrefs.instance.Save();

                string analyticsKey = AnalyticsKey.Create(new RennoviaAnalyticsKey("ot", "graphicsAPI")
                    .SetStore()
                    .MarkAsExperimental());

                AnalyticsService.instance.TrackEvent(analyticsKey, new System.Collections.Generic.Dictionary<string, object>()
                {
                    { "graphics_api", SystemInfo.graphicsDeviceType.ToString() },
                });
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                _timeSessionsStart = DateTime.Now.Ticks;
            }
            else
            {
                int _prev = _totalGameTimeInMinutes;
                // For example, with 10 stored minutes and a session running 7.5 minutes, the total
                // becomes 17 and is saved. The leftover half minute is dropped, since resuming
                // restarts the session clock.
                _totalGameTimeInMinutes = TotalInGameTime;
                if (_totalGameTimeInMinutes != _prev)
                {
                    MgLocalPrefs.instance.SetInt(KEY_TOTAL_GAME_TIME_IN_MINUTES, _totalGameTimeInMinutes);
                    MgLocalPrefs.instance.Save();
                }
            }
        }
    }
}
