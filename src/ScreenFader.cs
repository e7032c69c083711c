/*
 * Draws a full-screen quad in flash_color whose alpha fades over flash_duration, drawn from a
 * coroutine at the end of each frame. A negative direction fades from opaque to clear, and a
 * positive one fades from clear to opaque. Other code starts a new fade by writing the static dir,
 * which Update copies into direction before restarting the coroutine.
 */
using UnityEngine;
using System.Collections;
using Beldero.Utils;

public class ScreenFader : MonoBehaviour {
 public int direction = 0;
 /// <summary>
 /// Any nonzero value is taken by the next Update and then reset to 0.
 /// </summary>
 public static int dir = 0;
 public bool fade_sounds = false;
 
 public AudioClip flash_sound;
 public Shader flash_shader;
 private Material flash_material;
 public static float FD;
 public float flash_duration = 0.5f;
 public Color flash_color = Color.white;
 private float flash_time_start = -1.0f;

void Start(){
	FD = flash_duration;
	System.GC.Collect();
	Resources.UnloadUnusedAssets();
	if (flash_material == null) {
		if (flash_shader == null) {
			flash_shader = Shader.Find("Unlit/TintedTextureShader");
		}
		flash_material = Beldero.Utils.RuntimeAssets.MarkGC(new Material(flash_shader));
	}
	// A direction of 0 in the inspector means the screen fades out from flash_color on load.
	if(direction == 0){
		direction = -1;
		flash_time_start = Time.time;
		StartCoroutine(FadeUpdate());
	}
}

IEnumerator FadeUpdate(){
while(direction != 0){
yield return new WaitForEndOfFrame();
var time = Time.time - flash_time_start;
 // With flash_duration 0.5 and 0.125 seconds elapsed, a is 0.25, and a fade out turns it into
 // 0.75.
 var a = Mathf.Clamp01(time / flash_duration);
if(direction < 0) a = 1-a;
if (time < flash_duration && a > 0) {
 if( flash_material == null) {
   if (flash_shader == null) {
     flash_shader = Shader.Find("Unlit/TintedTextureShader");
    }
  flash_material = Beldero.Utils.RuntimeAssets.MarkGC(new Material(flash_shader));
    }
flash_material.color = flash_color.SetA(flash_color.a*a);
  flash_material.SetPass(0);
  GL.PushMatrix();
  // LoadOrtho maps 0..1 onto the whole screen, so the quad covers it.
  GL.LoadOrtho();
GL.Begin(GL.QUADS);
GL.TexCoord2(0, 0); GL.Vertex3(0, 0, 0);
GL.TexCoord2(0, 1); GL.Vertex3(0, 1, 0);
GL.TexCoord2(1, 1); GL.Vertex3(1, 1, 0);
GL.TexCoord2(1, 0); GL.Vertex3(1, 0, 0);
GL.End();
GL.PopMatrix();
}
 // After the last pass the loop ends and nothing more is drawn.
 if(time > flash_duration){
  // Values above 1 repeat the fade, each repeat from its own start time.
  if (direction > 1){
	direction--;
	flash_time_start = Time.time;
  } else if (direction > 0){
    direction = 0;
  } else  {
    direction = 0;
  }
 }
}
}

void Update(){
if(dir != 0){
direction = dir;
dir = 0;
flash_time_start = Time.time;
// A fade still running gives way to the new one, so only one loop draws.
StopAllCoroutines();
StartCoroutine(FadeUpdate());
}
}
}
