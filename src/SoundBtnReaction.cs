/*
 * Toggle switch whose knob slides between x 131 (off) and x 245 (on). Start places the knob at
 * once from the saved state. DoTouch picks a target, and Update moves the knob there with
 * SmoothDamp. Music mode follows the mode of the CustomAudioModeBtn on "buttonMusic" and passes
 * the touch on to it. Voice mode flips the "[vol]" scenario variable, the IsVoice PlayerPrefs key
 * and the voice volume together.
 */
using System;
using UnityEngine;
using ADS;

public class SoundBtnReaction : ButtonWidget
{
[FullInspector.InspectorCategory("Action")]
public SoundMode mode = SoundMode.music;
[FullInspector.InspectorCategory("Action")]
public GameObject button;
/// <summary>
/// This is SmoothDamp's approximate time, in seconds, for the knob to reach its target.
/// </summary>
float _smoothTime = 0.25f;bool _isCanMove; 
Vector2 _target;float _xVelocity;CustomAudioModeBtn _audioS;
const string _scnVoiceVolume = "[vol]";

/// <summary>
/// This only updates a variable already present in global_vars; an absent one stays absent.
/// </summary>
void SetValue(string nameVar, float varValue)
{if(!ScenarioPlayer.global_vars.ContainsKey(nameVar)){return;}
ScenarioPlayer.global_vars[nameVar] = Convert.ToString(varValue);}

/// <summary>
/// A missing variable reads as 0.
/// </summary>
int GetValue(string NameVar)
{if (!ScenarioPlayer.global_vars.ContainsKey(NameVar)) {return 0;}
return Convert.ToInt32(ScenarioPlayer.global_vars[NameVar]);}

protected override void DoTouch() {
base.DoTouch();
_isCanMove = true;
if(this.mode == SoundMode.music && _audioS) {
// The target is chosen from Mode before DependencyDoTouch runs, so Mode 1 heads to 131, the
// opposite of where Start places Mode 1.
if(_audioS.Mode == 1) {_target = new Vector2(131, button.transform.localPosition.y);}
else {_target = new Vector2(245, button.transform.localPosition.y);}
_audioS.DependencyDoTouch();
}

if(this.mode == SoundMode.voice) {
if(GetValue(_scnVoiceVolume) == 1) {
PlayerPrefs.SetInt("IsVoice", 0);
SetValue(_scnVoiceVolume, 0f);
Beldero.Utils.Audio.VoiceVolume = 0f;
_target = new Vector2(131, button.transform.localPosition.y);
}else{
PlayerPrefs.SetInt("IsVoice", 1);
SetValue(_scnVoiceVolume, 1f);
Beldero.Utils.Audio.VoiceVolume = 1f;
_target = new Vector2(245, button.transform.localPosition.y);
}
}

}

void Start() {
_audioS = GameObject.Find("buttonMusic").GetComponent<CustomAudioModeBtn>();
if(this.mode == SoundMode.music && _audioS) {
if(_audioS.Mode == 1) {button.transform.localPosition = new Vector3(245, button.transform.localPosition.y, button.transform.localPosition.z);}
else {button.transform.localPosition = new Vector3(131, button.transform.localPosition.y, button.transform.localPosition.z);}
}
if(this.mode == SoundMode.voice) {
// IsVoice defaults to 1, so voice stays on until it is turned off.
if(PlayerPrefs.GetInt("IsVoice", 1) == 1) {
SetValue(_scnVoiceVolume, 1f);
button.transform.localPosition = new Vector3(245, button.transform.localPosition.y, button.transform.localPosition.z);
}else{
SetValue(_scnVoiceVolume, 0f);
button.transform.localPosition = new Vector3(131, button.transform.localPosition.y, button.transform.localPosition.z);}
}

}

public enum SoundMode{
music = 0, 
voice = 1}

void Update() {
if(!_isCanMove) {return;}

float X = Mathf.SmoothDamp(button.transform.localPosition.x, _target.x, ref _xVelocity, _smoothTime);
button.transform.localPosition = new Vector3(X, button.transform.localPosition.y, button.transform.localPosition.z);
// Rounding ends the slide once X is within half a unit of the target; for example, 244.6 rounds to
// 245. SmoothDamp on its own only approaches the target.
if(Math.Round(X) == _target.x) {_isCanMove = false;}
}
}
