using System;
using System.Collections.Generic;
using System.Reflection;
using Beldero.Utils;
using Beldero;
using UnityEngine;

public static partial class ScenarioStages
{
	static ScenarioStages()
	{
	}
	
	/// <summary>
	/// Словарь информации о командах по имени команды
	/// </summary>
	private static System.Collections.Generic.Dictionary<string, StageInfo> stage_infos;
	/// <summary>
	/// Команды, содержащие много подкоманд
	/// </summary>
	private static System.Collections.Generic.List<string> foldout_stages;
	/// <summary>
	/// Словарь информации о командах по имени команды
	/// </summary>	
	public static Dictionary<string, StageInfo> StageInfos 
	{
		get 
		{
			// Lazy registration: the command table is built by reflection on first access, so no
			// command is known before this runs.
			if (stage_infos == null)
				GatherStages();
			return stage_infos;
		}
	}

	/// <summary>
	/// A line counts as a foldout command when it is exactly a registered foldout name or starts
	/// with that name followed by a space, so "if" matches "if x" but not "iffy".
	/// </summary>
	public static bool IsStageFoldout(string val_data)
	{
		if (foldout_stages == null)
			GatherStages();
		foreach (string s in foldout_stages)
		{
			if (val_data == s || val_data.StartsWith(s + " "))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null when the type has no static method of that name or its signature
	/// does not fit the delegate; the false argument makes binding failure return null instead of
	/// throwing.
	/// </summary>
	static dlgT _GetStaticDelegate<dlgT>(Type t, string name) where dlgT : class
	{
		const System.Reflection.BindingFlags
			static_flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
		MethodInfo mi = t.GetMethod(name, static_flags);
		if (mi == null)
			return null;
		return Delegate.CreateDelegate(typeof(dlgT), mi, false) as dlgT;
	}
	
	/// <summary>
	/// Процедура, собирающая информацию о командах
	/// </summary>
	private static void GatherStages()
	{
		// Runs once; later calls return straight away because the table already exists.
		if (stage_infos != null)
			return;

		stage_infos = new Dictionary<string, StageInfo>();
		foldout_stages = new List<string>();

		// Only public nested types of ScenarioStages are scanned, so a command class must be
		// nested and public to be registered.
		Type[] nested_types = typeof(ScenarioStages).GetNestedTypes();
		foreach (Type type in nested_types)
		{
			// Проверяем, является ли тип командой
			if (!type.IsSubclassOf(typeof(Stage)))
				continue;

			// выделяем информацию о совместимости команды со сценариями
			StageInfo.StageCreator fac_fun = _GetStaticDelegate<StageInfo.StageCreator>(type, "Create");
			// A Stage subclass without a static Create(Stage, ScenarioEntry) is never
			// registered, even if it carries Stage attributes.
			if (fac_fun == null)
				continue; // Если команда не предназначена для сценариев, то пропускаем ее

			System.Action scen_init_fun = _GetStaticDelegate<System.Action>(type, "OnScenarioInit");
			System.Action level_loaded_fun = _GetStaticDelegate<System.Action>(type, "OnLevelWasLoaded");
			
			object[] attrs = type.GetCustomAttributes(true);
			// One class may carry several Stage attributes; each becomes its own entry that shares
			// the same factory and hooks.
			foreach (object custom_attr in attrs)
			{
				StageAttribute stage_attr = custom_attr as StageAttribute;
				if (stage_attr == null)
					continue;
				
				StageInfo sinfo = new StageInfo();
				sinfo.Creator = fac_fun;
				sinfo.OnScenarioInit = scen_init_fun;
				sinfo.OnLevelWasLoaded = level_loaded_fun;
				sinfo.CmdName = stage_attr.CmdName;
				sinfo.Foldout = stage_attr.Foldout;
				
				// Dictionary.Add throws on a duplicate name, so two classes declaring the same
				// command name stop registration with an exception.
				stage_infos.Add(sinfo.CmdName, sinfo);
				if (sinfo.Foldout)
					foldout_stages.Add(sinfo.CmdName);
			}
		}
	}

	/// <summary>
	/// Информация о команде
	/// </summary>
	public class StageInfo
	{
		/// <summary>
		/// Делагат фабрики объекта команд
		/// </summary>
		public StageCreator Creator;
		/// <summary>
		/// Внутренняя команда
		/// </summary>
		public string CmdName = string.Empty;
		/// <summary>
		/// Метод, вызываемый при запуске сценария
		/// </summary>
		public System.Action OnScenarioInit;
		/// <summary>
		/// Метод, вызываемый по окончании загрузки текущей сцены
		/// </summary>
		public System.Action OnLevelWasLoaded;
		/// <summary>
		/// Команда, содержащая много вложенных команд
		/// </summary>
		public bool Foldout;

		/// <summary>
		/// Factory signature every command class provides as a static Create method; the parent
		/// stage and the scenario entry are passed to Setup.
		/// </summary>
		public delegate Stage StageCreator(Stage stage, ScenarioEntry source);
	}
	
	/// <summary>
	/// Связывает класс с символьным выражением. А также помечает его как компонент скриптов.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class StageAttribute : Attribute
	{
		/// <summary>
		/// CmdName is matched exactly and case-sensitively against the first word of a scenario
		/// line, which is why "end" and "End" are registered separately.
		/// </summary>
		public StageAttribute(string name, bool foldout = false)
		{
			CmdName = name;
			Foldout = foldout;
		}

		/// <summary>
		/// Внутренняя команда
		/// </summary>
		public string CmdName 
		{
			get;
			private set;
		}

		/// <summary>
		/// Команда, содержащая много вложенных команд
		/// </summary>
		public bool Foldout 
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// команда сценария
	/// </summary>
	public class Stage
	{
		/// <summary>
		/// Плеер, в котором выполняется команда
		/// </summary>
		public ScenarioPlayer scenario_player;
		/// <summary>
		/// Нить, в которой выполняется команда
		/// </summary>
		public ScenarioThread scenario_thread;
		/// <summary>
		/// Команда - родитель
		/// </summary>
		public Stage parent_stage;
		/// <summary>
		/// Закончилась ли работа команды
		/// </summary>
		public bool is_finished = true;
		/// <summary>
		/// Скрипт, который породил команду
		/// </summary>
		public ScenarioEntry source;
		/// <summary>
		/// Подстановки, задействованные в теле команды
		/// </summary>
		public System.Collections.Generic.Dictionary<string, string> substitutes;
		/// <summary>
		/// Объектные подстановки, задействованные в теле команды
		/// </summary>
		public System.Collections.Generic.Dictionary<string, UnityEngine.Object> obj_substitutes;
		
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public string GetVar(string name, string dflt = "", bool add_brackets = false)
		{
			// All getters return the default when the dictionary is missing, the key is absent, or
			// the text does not parse.
			if (substitutes == null)
				return dflt;

			// With add_brackets the key gets square brackets, so GetVar("x", add_brackets: true)
			// reads the key "[x]".
			if (add_brackets)
				name = "[" + name + "]";
			
			string v;
			if (!substitutes.TryGetValue(name, out v))
				return dflt;
			return v;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public int GetIntVar(string name, int dflt = 0, bool add_brackets = false)
		{
			if (substitutes == null)
				return dflt;

			if (add_brackets)
				name = "[" + name + "]";

			string v;
			if (!substitutes.TryGetValue(name, out v))
				return dflt;
			int i;
			if (!int.TryParse(v, out i))
				return dflt;
			return i;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public float GetFloatVar(string name, float dflt = 0f, bool add_brackets = false)
		{
			if (substitutes == null)
				return dflt;

			if (add_brackets)
				name = "[" + name + "]";

			string v;
			if (!substitutes.TryGetValue(name, out v))
				return dflt;
			float i;
			if (!float.TryParse(v, out i))
				return dflt;
			return i;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public bool GetBoolVar(string name, bool dflt = false, bool add_brackets = false)
		{
			if (substitutes == null)
				return dflt;

			if (add_brackets)
				name = "[" + name + "]";

			string v;
			if (!substitutes.TryGetValue(name, out v))
				return dflt;
			int i;
			if (!int.TryParse(v, out i))
				return dflt;
			// Booleans are stored as integers: "0" is false, any other integer is true, and
			// non-integer text such as "true" falls back to the default.
			return i != 0;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public UnityEngine.Object GetObjVar(string name, UnityEngine.Object dflt = null, bool add_brackets = false)
		{
			if (obj_substitutes == null)
				return dflt;
			
			// Object variables use curly braces instead of square brackets, so "x" becomes "{x}".
			if (add_brackets)
				name = "{" + name + "}";
			
			UnityEngine.Object o;
			if (!obj_substitutes.TryGetValue(name, out o))
				return dflt;
			return o;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public void SetVar(string name, string v, bool add_brackets = false)
		{
			if (add_brackets)
				name = "[" + name + "]";
			
			if (substitutes == null)
				substitutes = new Dictionary<string, string>();
			
			// The dictionary can be shared with the parent and sibling stages after Setup, so a
			// write here is seen across the whole nesting level.
			substitutes[name] = v;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public void SetIntVar(string name, int v, bool add_brackets = false)
		{
			if (add_brackets)
				name = "[" + name + "]";
			
			if (substitutes == null)
				substitutes = new Dictionary<string, string>();

			substitutes[name] = v.ToString();
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public void SetFloatVar(string name, float v, bool add_brackets = false)
		{
			if (add_brackets)
				name = "[" + name + "]";
			
			if (substitutes == null)
				substitutes = new Dictionary<string, string>();
			
			// float.ToString uses the current culture, and GetFloatVar parses with the same
			// culture, so the two stay consistent on one device.
			substitutes[name] = v.ToString();
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public void SetBoolVar(string name, bool v, bool add_brackets = false)
		{
			if (add_brackets)
				name = "[" + name + "]";

			if (substitutes == null)
				substitutes = new Dictionary<string, string>();
			
			substitutes[name] = (v ? 1 : 0).ToString();
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public void SetObjVar(string name, UnityEngine.Object v, bool add_brackets = false)
		{
			if (add_brackets)
				name = "{" + name + "}";
			
			if (obj_substitutes == null)
				obj_substitutes = new Dictionary<string, UnityEngine.Object>();
			
			obj_substitutes[name] = v;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public Stage Setup(Stage stage, ScenarioEntry source)
		{
			this.parent_stage = stage;
			if (stage != null)
			{
				// The substitution dictionaries are shared by reference rather than copied, so
				// variables set by a child stage are visible to its parent.
				this.substitutes = stage.substitutes;
				this.obj_substitutes = stage.obj_substitutes;
				this.scenario_player = stage.scenario_player;
				this.scenario_thread = stage.scenario_thread;
			}
			this.source = source;
			// A stage with no source entry counts as finished at once; such empty stages act as
			// no-ops that let the nested loop move on.
			this.is_finished = source == null;

			return this;
		} 
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public virtual void Init(string cmd_name, string[] args)
		{
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public virtual void Update()
		{
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public virtual void OnGUI()
		{
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public UnityEngine.Object SubstituteObj(ScenarioEntry entry)
		{
			// Local object substitutes are checked before global ones, and the first key found
			// inside the line text wins, so dictionary order decides when a line contains several
			// keys.
			foreach (var subs in obj_substitutes)
			{
				if (entry.val_data.Contains(subs.Key))
					return subs.Value;
			}
			foreach (var global_subs in ScenarioPlayer.global_obj_vars)
			{
				if (entry.val_data.Contains(global_subs.Key))
					return global_subs.Value;
			}
			// Falls back to the object attached to the entry itself when no substitution key
			// appears in its text.
			return entry.obj_data;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public T MainObject<T>() where T : class
		{
			return SubstituteObj(source) as T;
		}
		
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public IEnumerable<T> GatherObjects<T>(bool include_this = true, bool include_nested = true, bool use_group = true) where T : class
		{
			// Yields the stage's own object first, then the object of each sub-entry in order.
			if (source == null)
				yield break;

			if (include_this)
			{
				foreach (T obj in IterateGroup<T>(SubstituteObj(source), use_group))
					yield return obj;
			}

			if (include_nested)
			{
				List<ScenarioEntry> subentries = source.subentries;
				for (int i = 0; i < subentries.Count; i++)
				{
					foreach (T obj in IterateGroup<T>(SubstituteObj(subentries[i]), use_group))
						yield return obj;
				}
			}
		}

		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public IEnumerable<T> IterateGroup<T>(UnityEngine.Object obj, bool use_group = true) where T : class
		{
			if (obj == null)
				yield break;

			// Transform, GameObject and any Component are all reduced to a Transform so that a
			// group component can be found on them.
			Transform tfm = obj as Transform;
			if (tfm == null)
			{
				GameObject go = obj as GameObject;
				if (go != null)
					tfm = go.transform;
			}
				
			if (tfm == null)
			{
				Component comp = obj as Component;
				if (comp != null)
					tfm = comp.transform;
			}
				            
			if (tfm != null && use_group)
			{
				GameObjectGroup go_group = tfm.GetComponent<GameObjectGroup>();
				if (go_group != null)
				{
					// With a GameObjectGroup only its filtered children are yielded and the group
					// object itself is skipped; an empty filter yields nothing.
					foreach (Transform child in go_group.FilteredChildren())
						yield return ObjOrTfmTo<T>(null, child);
					yield break;
				}
			}
			// Objects without a transform, such as assets, are passed through without group
			// expansion, and only when they are a T.
			if (tfm != null || obj is T)
				yield return ObjOrTfmTo<T>(obj, tfm);
		}
		
		private T ObjOrTfmTo<T>(UnityEngine.Object obj, Transform tfm) where T : class
		{
			T val = obj as T;
			if (val != null)
				return val;

			val = tfm as T;
			if (val != null)
				return val;
			
			// Reaching this point with a non-Transform obj means tfm is set, because a null tfm
			// with an unconvertible obj only happens for non-scene objects, which the first cast
			// already handles when T matches.
			val = tfm.gameObject as T;
			if (val != null)
				return val;
			
			val = tfm.GetComponent(typeof(T)) as T;
			if (val != null)
				return val;
			
			return null;
		}

		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected string ArgAt(string[] args, int i, string def_val = "")
		{
			if (args == null)
				return def_val;
			
			// Index i is not checked for negative values; only the upper bound is tested.
			if (args != null && i < args.Length)
				return args[i];
			
			return def_val;
		}

		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected int IntArgAt(string[] args, int i, int def_val = 0)
		{
			return ParseIntDefault(ArgAt(args, i), def_val);
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected float FloatArgAt(string[] args, int i, float def_val = 0f)
		{
			return ParseFloatDefault(ArgAt(args, i), def_val);
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected string FindArg(string[] args, string name, string def_val = "")
		{
			if (args == null)
				return def_val;
			
			string pref = name + "=";
			foreach (string arg in args)
				if (arg.StartsWith(pref))
					return arg.Substring(pref.Length);
			
			return def_val;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected int FindIntArg(string[] args, string name, int def_val = 0)
		{
			string arg = FindArg(args, name);
			return ParseIntDefault(arg, def_val);
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected float FindFloatArg(string[] args, string name, float def_val = 0f)
		{
			string arg = FindArg(args, name);
			return ParseFloatDefault(arg, def_val);
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected int ParseIntDefault(string ws, int def_val = 0)
		{
			int result;
			
			if (ParseInt(ws, out result))
				return result;
			
			return def_val;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected bool ParseInt(string ws, out int result)
		{
			// "a:b" means a random integer from a to b inclusive; the bounds are swapped if given
			// in reverse, so "5:2" gives 2 to 5.
			int delim = ws.IndexOf(":");
			if (delim == -1)
				return int.TryParse(ws, out result);
			
			string low_str = ws.Substring(0, delim);
			string up_str = ws.Substring(delim + 1);
			
			result = 0;
			int lowt;
			if (!int.TryParse(low_str, out lowt))
				return false;
			result = lowt;
			
			int upt;
			// If only the lower bound parses, as in "3:x", the result is 3 with no randomness.
			if (!int.TryParse(up_str, out upt))
				return true;
			
			lowt = Mathf.Min(lowt, upt);
			upt = Mathf.Max(result, upt);
			// Random.Range with ints excludes the upper bound, hence the +1: "2:5" yields 2, 3, 4
			// or 5.
			result = UnityEngine.Random.Range(lowt, upt + 1);
			return true;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected float ParseFloatDefault(string ws, float def_val = 0)
		{
			float result;
			
			if (ParseFloat(ws, out result))
				return result;
			
			return def_val;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected bool ParseFloat(string ws, out float result)
		{
			int delim = ws.IndexOf(":");
			if (delim == -1)
				return float.TryParse(ws, out result);
			
			string low_str = ws.Substring(0, delim);
			string up_str = ws.Substring(delim + 1);
			
			result = 0;
			float lowt;
			if (!float.TryParse(low_str, out lowt))
				return false;
			result = lowt;

			float upt;
			if (!float.TryParse(up_str, out upt))
				return true;
			
			// Float ranges are not reordered, and Random.Range for floats includes both ends, so
			// "0.5:1.5" yields a value from 0.5 to 1.5.
			result = UnityEngine.Random.Range(lowt, upt);
			return true;
		}
		
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		protected bool ArgsContain(string[] args, string key, int i0 = 0)
		{
			if (args == null)
				return false;
			
			if (i0 < 0 || i0 >= args.Length)
				return false;
			
			// The search starts at i0, so a keyword at an index below i0, for example a name in
			// args[0], is ignored.
			return System.Array.IndexOf(args, key, i0) != -1;
		}

		/// <summary>
		/// Разбивает выражения присваания переменных и присваивает им значения. Сначала определяет число или переменная.
		/// Выражения
		/// var        := value       - значение и переменная строковые
		/// var$       := value       - значение и переменная строковые, переменная - подстановка, а не глобальная
		/// sum        := expr + val  - значение интерпретируется как число с плавающей запятой, при недоступности - как строка
		/// </summary>
		public void AssignVariable(string source_data, ScenarioEntry source)
		{
			AssignVariable(source_data, source.obj_data);
		}

		public void AssignVariable(string source_data, UnityEngine.Object obj)
		{
			// source_data must contain ":="; without it IndexOf returns -1 and Substring throws.
			int delim = source_data.IndexOf(":=");
			string value_name = source_data.Substring(0, delim).Trim();
			string value = source_data.Substring(delim + 2);
			
			// Если вырадение заканчивается знаком $, то присваивание локального значения
			var src_vars = ScenarioPlayer.global_vars;
			var src_obj_vars = ScenarioPlayer.global_obj_vars;
			// A trailing $ on the name writes into this stage's shared substitutes instead of the
			// player-wide globals; "x$ := 1" stores under "x".
			if (value_name.EndsWith("$")) {
				value_name = value_name.Substring(0, value_name.Length - 1).Trim();
				src_vars = substitutes;
				src_obj_vars = obj_substitutes;
			}
			
			// A "{name}" target stores an object; a non-empty value is taken as a path below the
			// given object, wrapped in slashes, and a failed lookup stores null.
			if (value_name.StartsWith("{") && value_name.EndsWith("}")) {
				GameObject go = obj as GameObject;
				if (go != null) {
					value = value.Trim();
					if (!string.IsNullOrEmpty(value)) {
						if (!value.StartsWith("/")) value = "/" + value;
						if (!value.EndsWith("/")) value = value + "/";
						Transform tfm = go.transform.FindPartial(value);
						obj = (tfm != null) ? tfm.gameObject : null;
					}
				}
				
				src_obj_vars[value_name] = obj;
				return;
			}
			
			// Если присваиваемое значение начинается с '=', то присваивается значение в текущем регистре,
			// в противном случае оно уже преобразовано слоем подстановок в нижний регистр
			if (value.StartsWith("="))
				value = value.Substring(1);
			else
			{
				value = value.Trim();
				bool calculated = false;
				string last_arith_oper = string.Empty;
				double prev_val = 0;
				double cur_val = 0;
				
				// Tokens are split on single spaces only, so an expression needs spaces around
				// operators: "1 + 2" evaluates but "1+2" stays text.
				string[] slices = value.Split(' ');
				for (int i = 0; i < slices.Length; i++)
				{
					string var_value = slices[i];

					// string.Contains is a substring test, so an empty token from a double space
					// also counts as an operator and clears the pending one.
					if ("+-*/".Contains(var_value))
						last_arith_oper = var_value;
					else if (TryParseNumber(ref var_value, ref cur_val))
					{
						if (last_arith_oper == "+")
						{
							// Evaluation runs strictly left to right with no precedence: "2 + 3 *
							// 4" gives 20, not 14.
							cur_val = prev_val + cur_val;
							calculated = true;
						}
						else if (last_arith_oper == "-")
						{
							cur_val = prev_val - cur_val;
							calculated = true;
						}
						else if (last_arith_oper == "*")
						{
							cur_val = prev_val * cur_val;
							calculated = true;
						}
						else if (last_arith_oper == "/")
						{
							// Division by zero produces infinity or NaN as a double, with no
							// exception.
							cur_val = prev_val / cur_val;
							calculated = true;
						}
						// Number tokens with no operator before them only replace the running
						// value, so "1 2 + 3" gives 5.
						prev_val = cur_val;
					}

					slices[i] = var_value;
				}

				// If no operator was applied the tokens are rejoined, with numeric tokens
				// normalised, for example "05" becoming "5".
				if (calculated)
					value = cur_val.ToString();
				else
					value = string.Join(" ", slices);
			}
			
			// Присвоение значения
			src_vars[value_name] = value;
		}
		/// <summary>
		/// определяем число или переменная
		/// </summary>
		private bool TryParseNumber(ref string var_value, ref double result)
		{
			int i;
			// A dot picks float parsing, so "1.5" is a float while "1:3" is read as a random
			// integer range.
			if (var_value.Contains(".")) {
				float f;
				if (ParseFloat(var_value, out f)) {
					var_value = f.ToString();
					result = f;
					return true;
				}
			}
			else if (ParseInt(var_value, out i)) {
				var_value = i.ToString();
				result = i;
				return true;
			}
			return false;
		}
	}
}
