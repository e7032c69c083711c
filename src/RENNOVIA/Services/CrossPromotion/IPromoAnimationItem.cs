using System.Collections;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// One playable part of a promo's animation: a single clip or a scenario of clips.
    /// </summary>
    public interface IPromoAnimationItem
    {
        bool isPlaying { get; }
        IEnumerator PlayAsync();
        IEnumerator SetFirstFrameAsync();
        void SetFirstFrame();
        void Stop();
        void OnDestroy();
    }
}
