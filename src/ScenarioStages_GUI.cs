/*
 * Event that the draw stage raises when the current section is complete, for GUI listeners.
 */
using System;
using Beldero.Utils;
using UnityEngine;
using Beldero;

public static partial class ScenarioStages
{
    public static event System.Action GuiReactionTriggerNext;
}
