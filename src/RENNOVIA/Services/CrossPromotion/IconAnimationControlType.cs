namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// How a promo icon's animation is driven: the background by hand, or the animation sequence.
    /// </summary>
    public enum IconAnimationControlType
    {
        ManualBckg,
        AnimationSequence
    }
}
