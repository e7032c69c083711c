/*
 * Draws a full-screen texture in fadeColor whose alpha moves toward 0 or 1, in the direction set
 * by BeginFade, by fadeSpeed times the frame time on each GUI call. Every scene load starts fading
 * the overlay out.
 */
using UnityEngine;

public class Fading : MonoBehaviour
{
	public Texture2D fadeTexture;
	public Color fadeColor;
	public static Fading instance;
	
	public float fadeSpeed = 0.8f;
	
	private int _drawDepth = 2;
	public float _alpha= 1f;
	private int _fadeDir = -1;
	
	public float BeginFade(int direction)
	{
		_fadeDir = direction;
		return fadeSpeed;
	}
	
	void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		BeginFade(-1);
	}
	
	void Awake()
	{
		if(!instance)
			instance = this;
		
		fadeTexture = Texture2D.whiteTexture;
	}
	
	void OnGUI()
	{
		_alpha += _fadeDir * fadeSpeed * Time.deltaTime;
		// Clamping holds the overlay fully clear or fully covered once a fade finishes.
		_alpha = Mathf.Clamp01(_alpha);
		
		GUI.color = new Color (fadeColor.r, fadeColor.g, fadeColor.b, _alpha);
		GUI.depth = _drawDepth;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
	}
	
	void OnEnable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
	}
}
