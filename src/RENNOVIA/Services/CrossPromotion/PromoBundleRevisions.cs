namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Revisions of the promo bundle layout that this version of the app can show. The revision is
    /// the second field of a bundle code ("3-2" is revision 2). Revision 1 bundles animate the
    /// background with a single "background" clip; from revision 2 the background may instead be a
    /// scenario (CTRL/Scenarios/background/{reset,play}).
    /// </summary>
    public static class PromoBundleRevisions
    {
        private const int _firstRevision = 1;
        private const int _lastRevision = 2;
        private const int _firstScenarioRevision = 2;

        public static bool IsRevisionSupported(int revision)
        {
            return revision >= _firstRevision && revision <= _lastRevision;
        }

        public static bool DoesRevisionSupportScenario(int revision)
        {
            return IsRevisionSupported(revision) && revision >= _firstScenarioRevision;
        }
    }
}
