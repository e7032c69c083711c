// Stand-in for the store's review-request plug-in (the in-app review or the store's rating page): logs the
// request; no store is asked.
using UnityEngine;

public static class ReviewRequestProxy
{
    public static void OpenReview()
    {
        Debug.Log("ReviewRequestProxy: review requested from the store");
    }
}
