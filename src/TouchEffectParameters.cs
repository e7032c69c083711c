/*
 * Serializable tuning values for touch animations, with two per-frame helpers. Each takes a
 * normalized time t, adjusts a scale or a rotation in place, and returns false once t reaches 1.
 */
using System;
using UnityEngine;

[Serializable]
public class TouchEffectParameters
{
  public float duration = .3f;
  public int cycles = 1;
  public float powerDecay = 1f;
  public float amplitude = .05f;
  public Vector3 extraScale = Vector3.one;
  public float speed = 1;
  public Vector3 selectedScale = new Vector3(1.01f, 1.01f, 1f);
  public Vector3 initialScale = Vector3.zero;

  public bool WobbleReaction(float t, ref Vector3 scale)
  {
    if (t < 1f)
    {
      // With cycles = 1, s runs from 0.5π to 2π. At t = 0, sin is 1, d is 0 and k equals
      // amplitude, so x grows by 5% and y shrinks by 5%. The damping (1 - t^powerDecay) brings the
      // effect to zero at t = 1.
      float s = ( 0.5f + t * ( cycles + 0.5f ) ) * Mathf.PI ;
      float d = Mathf.Pow( t, powerDecay ) ;
      float k = amplitude * ( 1.0f - d ) * Mathf.Sin( s ) ;
      scale.x *= ( 1.0f + k ) ;
      scale.y *= ( 1.0f - k ) ;
      return true ;
    }

    return false;
  }

  public bool SwirlReaction(float t, ref Vector3 eulerAngles)
  {
    if ( t < 1.0f )
    {
      float d = Mathf.Pow( t, powerDecay ) ;
      // The angle step scales with smoothDeltaTime, so the caller must call this once per frame.
      float speed = this.speed * ( 1.0f - d ) * Time.smoothDeltaTime ;
      eulerAngles.z += speed ;
      return true ;
    }

    return false ;
  }
}
