namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// How promo icons move over the scene (a settings choice nothing reads yet).
    /// </summary>
    public enum IconMovementType
    {
    }
}
