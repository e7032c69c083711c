using System;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// How a promo's animation plays: an intro clip, then the background clip (or scenario) in a
    /// loop, with random waits from the intervals between them.
    /// </summary>
    [Serializable]
    public class PromoAnimationSettings
    {
        public bool disabled = false;
        public bool useIntro = true;
        public bool useBckg = true;
        public bool useSwitchDelay = true;
        public bool useBckgDelay = true;
        public FloatInterval switchDelay = new FloatInterval(0.5f, 1.5f);
        public FloatInterval bckgDelay = new FloatInterval(3f, 6f);
    }
}
