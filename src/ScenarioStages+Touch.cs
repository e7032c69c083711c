/*
 * Tests whether the current tap hits sprites and stores the results in boolean scenario variables.
 * Init builds a ray from the chosen camera through the input position and clears each variable
 * once. It then checks the main entry and every subentry, each with its own var, alpha and all
 * options. A hit sets its variable to 1, and hits count only on the frame the primary button goes
 * down.
 */
using System;
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("touch", true)]
	public class Stage_Touch : Stage
	{
		// Пустой bounds, передаваемый в проверку попадания по спрайтам
		private static Bounds dummy_bounds;
		
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Touch().Setup(stage, source);
		}
		public override void Init(string cmd_name, string[] args)
		{
			Camera main_camera = Camera.main;
			
			// Ищем камеру, от которой идти трассировку
			string camera_arg = FindArg(args, "cam");
			// cam names an object variable: the stage's local value overrides the global one, and
			// if no Camera is found, Camera.main is kept.
			if (!string.IsNullOrEmpty(camera_arg))
			{
				GameObject go = ScenarioPlayer.GetObjVar(camera_arg, null, true) as GameObject;
				go = GetObjVar(camera_arg, go, true) as GameObject;
				if (go != null)
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null)
						main_camera = cam;
				}
			}
			
			// Составляем луч трассировки в соответствии с местом тапа
			Ray ray = main_camera.ScreenPointToRay(InputMT.mousePosition);
			// The ray length covers the whole range between the near and far clip planes.
			float distance = main_camera.farClipPlane - main_camera.nearClipPlane;
			
			// var_set keeps a later subentry from clearing a variable that an earlier entry has
			// already set to 1.
			HashSet<string> var_set = new HashSet<string>();
			
			string var_name = FindArg(args, "var", "touch");
			bool recursive = ArgsContain(args, "all");
			float alpha = FindFloatArg(args, "alpha", -1);
			ScenarioPlayer.SetBoolVar(var_name, false, true);
			var_set.Add(var_name);
			DetectTouch_Entry(source, alpha, ray, distance, var_name, recursive);
			
			for (int i = 0; i < this.source.subentries.Count; i++)
			{
				ScenarioEntry entry = this.source.subentries[i];
				// Each subentry's options come from its own text split on whitespace, and its var
				// defaults to the command's variable.
				args = entry.val_data.Split(Stage_Nested.delimiters, StringSplitOptions.RemoveEmptyEntries);
				string entry_var_name = FindArg(args, "var", var_name);
				recursive = ArgsContain(args, "all");
				alpha = FindFloatArg(args, "alpha", -1);
				if (!var_set.Contains(entry_var_name))
				{
					ScenarioPlayer.SetBoolVar(entry_var_name, false, true);
					var_set.Add(entry_var_name);
				}
				DetectTouch_Entry(entry, alpha, ray, distance, entry_var_name, recursive);
			}
			this.is_finished = true;
		}

		private void DetectTouch_Entry(ScenarioEntry entry, float alpha, Ray ray, float distance, string var_name, bool recursive)
		{
			if (!InputMT.GetMouseButtonDown(0)) 
				return;

			GameObject go = SubstituteObj(entry) as GameObject;
			// An entry without an object counts as a hit whenever the button goes down.
			if (go == null)
			{
				ScenarioPlayer.SetBoolVar(var_name, true, true);
				return;
			}
			
			foreach (GameObject target in IterateGroup<GameObject>(go))
				DetectTouch(target, alpha, ray, distance, var_name, recursive);
		}
		
		public static void DetectTouch(GameObject obj, float alpha, string var_name, bool recursive)
		{
			if (obj == null) return;
			if (DetectTouch(obj.transform, alpha, recursive))
				ScenarioPlayer.SetBoolVar(var_name, true, true);
		}
		
		/// <summary>
		/// Ray-free version of the search below.
		/// </summary>
		public static bool DetectTouch(Transform tfm, float alpha, bool recursive)
		{
			if (tfm.DetectSpriteCollision(alpha))
				return true;
			
			if (recursive)
			{
				for (int i = 0; i < tfm.childCount; i++)
				{
					if (DetectTouch(tfm.GetChild(i), alpha, recursive))
						return true;
				}
			}
			return false;
		}
		
		public static void DetectTouch(GameObject obj, float alpha, Ray ray, float distance, string var_name, bool recursive)
		{
			if (obj == null) return;
			if (DetectTouch(obj.transform, alpha, ray, distance, recursive))
				ScenarioPlayer.SetBoolVar(var_name, true, true);
		}

		/// <summary>
		/// Depth-first search: the object is tested before its children, children are searched only
		/// when recursive is set, and the first hit stops the search.
		/// </summary>
		public static bool DetectTouch(Transform tfm, float alpha, Ray ray, float distance, bool recursive)
		{
			// Ищем SpriteRenderer и EdgeCollider, чтобы определить тап

			if (tfm.DetectSpriteCollision(alpha, ray, distance, dummy_bounds))
				return true;
			
			// Если попадания нет, то при рекурсивном поиске проверяем потомков
			if (recursive)
			{
				for (int i = 0; i < tfm.childCount; i++)
				{
					if (DetectTouch(tfm.GetChild(i), alpha, ray, distance, recursive))
						return true;
				}
			}
			return false;
		}
	}
}
