/*
 * Replaces targets with copies of the command's main object, or attaches the copies under them.
 * Init first collects every target from the subentries, expanding groups, and keeps each
 * subentry's text alongside. It then instantiates one clone per target and copies the name, tag,
 * layer and animation components when asked. Each clone is either parented under its target, or
 * put in the target's place while the target is destroyed. Targets whose text is an assignment get
 * the clone stored in that variable.
 */
using System;
using System.Collections.Generic;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("clone", true)]
	public class Stage_Clone : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Clone().Setup(stage, source);
		}
		
		public override void Init(string cmd_name, string[] args)
		{
			// The first argument is a set of letters: P, R and S copy position, rotation and
			// scale; N, T and L copy name, tag and layer; A copies animation components. Example:
			// PRN keeps the target's transform and name.
			string settings = ArgAt(args, 0);
			bool sproot_pos = settings.Contains("P");
			bool sproot_rot = settings.Contains("R");
			bool sproot_scale = settings.Contains("S");
			bool sname = settings.Contains("N");
			bool stag = settings.Contains("T");
			bool slayer = settings.Contains("L");
			bool sanimation = settings.Contains("A");
			bool children = ArgsContain(args, "children");
			
			List<GameObject> dest_gos = new List<GameObject>();
			List<string> dest_entry_xpr = new List<string>();

			// Собираем список целей
			for (int i = 0; i < this.source.subentries.Count; i++)
			{
				ScenarioEntry entry = this.source.subentries[i];
				// An assignment entry keeps its raw object, because its text holds a variable name
				// rather than a substitution key.
				UnityEngine.Object entry_obj = entry.obj_data;
				string val_data = entry.val_data.Trim();
				
				// Если запись не является присваиванием, то объект берется с учетом подстановок
				if (!val_data.Contains(":="))
					entry_obj = this.SubstituteObj(entry);
					
				// Заранее собираем все объекты, которые получатся при задании префикса цепочки иерархических объектов
				int prev_count = dest_gos.Count;
				foreach (GameObject obj in this.IterateGroup<GameObject>(entry_obj))
					dest_gos.Add(obj);
				// prev_count now holds how many objects this entry added, so the expression list
				// stays index-aligned with dest_gos.
				prev_count = dest_gos.Count - prev_count;
				
				// Каждому собранному объекту соответствует выражение его записи
				for (int j = 0; j < prev_count; j++)
				{
					dest_entry_xpr.Add(val_data);
				}
			}

			// На каждый объект создаем клоны
			GameObject original = this.MainObject<GameObject>();
			for (int i = 0; i < dest_gos.Count; i++)
			{
				GameObject go = dest_gos[i];
				string xpr = dest_entry_xpr[i];
				
				GameObject cloned = GameObject.Instantiate(original);
				if (sname)
					cloned.name = go.name;
				else
					cloned.name = original.name;
				
				if (stag)
					cloned.tag = go.tag;
				if (slayer)
					cloned.layer = go.layer;
				
				// Анимации
				if (sanimation)
				{
					// Копирование компонента Animation
					Animation anim = cloned.GetComponent<Animation>();
					Animation other_anim = go.GetComponent<Animation>();
					if (other_anim != null)
					{
						// An Animation already on the clone is kept and only receives the target's
						// clips; a newly added one also copies the target's playback settings.
						if (anim == null)
						{
							anim = cloned.AddComponent<Animation>();
							anim.animatePhysics = other_anim.animatePhysics;
							anim.cullingType = other_anim.cullingType;
							anim.playAutomatically = other_anim.playAutomatically;
							anim.wrapMode = other_anim.wrapMode;
						}
						
						// Clips are added under the target's state names, and the clone's own
						// clips remain.
						foreach (AnimationState anim_state in other_anim)
						{
							anim.AddClip(other_anim[anim_state.name].clip, anim_state.name);
						}
					}
					// Копирование компонента Animator
					Animator animator = cloned.GetComponent<Animator>();
					Animator other_animator = go.GetComponent<Animator>();
					// An Animator is copied only when the clone has none, so an existing one keeps
					// its own controller.
					if (other_animator != null && animator == null)
					{
						animator = cloned.AddComponent<Animator>();
						animator.updateMode = other_animator.updateMode;
						animator.applyRootMotion = other_animator.applyRootMotion;
						animator.avatar = other_animator.avatar;
						animator.bodyPosition = other_animator.bodyPosition;
						animator.bodyRotation = other_animator.bodyRotation;
						animator.cullingMode = other_animator.cullingMode;
						animator.fireEvents = other_animator.fireEvents;
						animator.rootPosition = other_animator.rootPosition;
						animator.rootRotation = other_animator.rootRotation;
						animator.speed = other_animator.speed;
						animator.runtimeAnimatorController = other_animator.runtimeAnimatorController;
					}				
				}
				
				Transform ctfm = cloned.transform;
				Transform gotfm = go.transform;
				
				// Иерархия
				if (children)
				{
					// Делаем клон ребенком целевого объекта
					ctfm.parent = gotfm;

					// When the clone becomes a child, P, R and S reset it to the parent's origin,
					// identity rotation and unit scale.
					if (sproot_pos)
						ctfm.localPosition = Vector3.zero;
					if (sproot_rot)
						ctfm.localRotation = Quaternion.identity;
					if (sproot_scale)
						ctfm.localScale = Vector3.one;
				}
				else
				{
					// Ставим клон на место целевого объекта
					ctfm.parent = gotfm.parent;
					// In replace mode, P, R and S copy the target's local values under the shared
					// parent, so the clone takes the target's spot.
					if (sproot_pos)
							ctfm.localPosition = gotfm.localPosition;
					if (sproot_rot)
						ctfm.localRotation = gotfm.localRotation;
					if (sproot_scale)
						ctfm.localScale = gotfm.localScale;
					
					// Удаляем целевой объект, раз он является не актуальным
					GameObject.Destroy(go);
				}

				// Если выражение записи содержит присваивание, то клон сохраняется в переменную
				if (xpr.Contains(":="))
					AssignVariable(xpr, cloned);
			}
			
			this.is_finished = true;
		}
	}
}
