/*
 * Video ad outcome; reject is -1, failed 0, skipped 1, finished 2.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public enum MageAppVideoAdsResult
{
    reject = -1,
    failed,
    skipped,
    finished
}
