using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Beldero.Utils;
using UnityEngine;

public static partial class ScenarioStages
{
	/// <summary>
	/// "nested" is a block that may loop or start a thread, and "if" is a block that runs once when
	/// its condition holds; both run their sub-entries one after another.
	/// </summary>
	[Stage("if", true)]
	[Stage("nested", true)]
	public class Stage_Nested : Stage
	{
		static Stage_Nested()
		{
		}
		
		/// <summary>
		/// Any line containing a double quote is skipped as a no-op stage.
		/// </summary>
		private const string ignore_entry_symbol = "\"";
		/// <summary>
		/// A trailing "&lt;" continues the loop, a trailing "&gt;" breaks out of it, and a trailing
		/// "^" stops the scenario thread.
		/// </summary>
		private const string continue_symbol = "<";
		private const string break_symbol = ">";
		private const string return_symbol = "^";

		/// <summary>
		/// сколько раз нужно выполнить это вложенное множество
		/// </summary>
		private int loop_count = 1;
		/// <summary>
		/// В какой команде продолжить выполнение, если данная команда замыкает вложенность исполнения
		/// (в пределах действия goto и после ее обработки этим флагом нужно воспользоваться)
		/// </summary>
		public int stage_id;
		/// <summary>
		/// Текущая команда исполнения
		/// </summary>
		private Stage stage;
		/// <summary>
		/// Каким сообщением завершается данная ступень вложенности
		/// </summary>
		private int exit_mode;
		/// <summary>
		/// Сложный фильтр условия
		/// </summary>
		private bool is_if;

		/// <summary>
		/// Separators used to split a command line into its name and arguments.
		/// </summary>
		internal static char[] delimiters = new char[] { ' ', '\r', '\n', '\t' };
		
		/// <summary>
		/// Обратная замена подстановок на переменные
		/// </summary>
		private static Regex obj_subs_regex = new Regex(@"\{[^{}]*\}");
		/// <summary>
		/// Удаление комментариев
		/// </summary>
		private static Regex comments_regex = new Regex(@"\([^()]*\)");

		
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Nested().Setup(stage, source);
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public override void Init(string cmd_name, string[] args)
		{
			// if takes one operand, true when it parses to a non-zero float, or three: operand,
			// operator, operand; any other count leaves the condition false.
			if (cmd_name == "if")
			{
				is_if = true;
				bool calc_res = false;
				
				if (args.Length == 1)
				{
					// Простой фильтр
					calc_res = ParseFloatDefault(args[0]) != 0f;
				}
				else if (args.Length == 3)
				{
					string operand1 = args[0];
					string oper = args[1];
					string operand2 = args[2];
					switch (oper)
					{
						case "==":
							// "==" and "!=" compare text, while "=", "<>" and the ordering
							// operators compare floats, where text that does not parse counts as
							// 0.
							calc_res = operand1 == operand2;
							break;
						case "!=":
							calc_res = operand1 != operand2;
							break;
						case "=":
							calc_res = (ParseFloatDefault(operand1) == ParseFloatDefault(operand2));
							break;
						case "<>":
							calc_res = !(ParseFloatDefault(operand1) == ParseFloatDefault(operand2));
							break;
						case "<":
							calc_res = ParseFloatDefault(operand1) < ParseFloatDefault(operand2);
							break;
						case "<=":
							calc_res = ParseFloatDefault(operand1) <= ParseFloatDefault(operand2);
							break;
						case ">":
							calc_res = ParseFloatDefault(operand1) > ParseFloatDefault(operand2);
							break;
						case ">=":
							calc_res = ParseFloatDefault(operand1) >= ParseFloatDefault(operand2);
							break;
						default:
							calc_res = false;
							break;
					}
				}

				// Если условие не выполнено, то пропускаем всю итерацию этой вложенной функции
				is_finished = !calc_res;
			}
			else
			{
				// With no numeric first argument the body runs once; 0 or a negative value also
				// ends after one pass, because the countdown only decrements while positive.
				loop_count = IntArgAt(args, 0, 1);

				// Если было задано новое имя нити сценария, то необходимо создать новую нить
				// с этим тегом
				string thread_tag = FindArg(args, "thread", string.Empty);
				if (!string.IsNullOrEmpty(thread_tag))
				{
					// A block that starts a thread drops its parent, so exit signals and stops no
					// longer pass up into the block that started it.
					this.parent_stage = null;
					this.scenario_thread = new ScenarioThread(thread_tag, this);
					this.scenario_player.threads.Add(this.scenario_thread);
				}
			}
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public override void Update()
		{
			if (is_finished)
				return;

			// An empty block never reaches the finish logic below and stays unfinished.
			if (this.source.subentries_count == 0)
				return;
			
			// Если была выставлена метка останова сценария, то надо закончить работу
			// этой ступени вложенности
			if (this.scenario_thread.stop_scenario)
			{
				// Если есть родительская ступень - то наследуем это событие родителю,
				// в противной случае этот блок сценария свою функцию выполнил, а остановка
				// сценария есть частный случай перехода к следующему Update
				if (this.parent_stage == null)
					this.scenario_thread.stop_scenario = false;
				this.stage_id = this.source.subentries_count;
				this.is_finished = true;
				return;
			}

			// Stage parsing is lazy: each sub-entry is parsed only when reached, so substitutions
			// reflect variable values at that moment.
			if (this.stage == null)
				this.stage = ParseStage(this.source, this.stage_id);

			// Пока вложенные команды заканчиваются сразу, выполняем до упора
			while (this.stage != null)
			{
				this.stage.Update();

				// Если вложенная команда закончена, то выясняем надо ли выйти из вложенности
				// или перейти к следующей команде
				if (stage.is_finished) 
				{
					if (this.exit_mode != 0 || this.scenario_thread.stop_scenario)
					{
						// Бесповоротно выходим из текущей вложенности, но потом надо еще
						// проверить, не была ли установлена новая метка перехода,
						// которая могла отменить exit_mode
						this.stage_id = this.source.subentries_count;
						// Continue ("<", mode 1) keeps loop_count so the block repeats; break
						// (">", mode 2) or a stop zeroes it.
						if (this.exit_mode != 1)
							this.loop_count = 0;
						this.exit_mode = 0;
					}
					
					// After an exit, stage_id is one past the end, so ParseStage returns null and
					// the loop ends.
					this.stage_id++;
					this.stage = ParseStage(this.source, this.stage_id);
				}
				else
					break;
			}

			if (this.stage == null)
			{
				// Если внутренняя вложенность закончена, то начинаем цикл сначала 
				// данной ступени вложенности
				
				bool have_label = !string.IsNullOrEmpty(this.scenario_thread.goto_label);
				bool loop = this.scenario_thread.goto_loop;
				
				// Когда метка перехода обнаружна, нужно просто продолжить выполнение с 0-й команды
				// в противном случае мы, не дав произойти обнаружению метки, выходим из вложенности
				// с помощью цикличного затухающего loop_count
				bool has_parent = this.parent_stage != null;
				// Only a top-level block restarts from 0 to look for a looping goto label; nested
				// blocks return to their parent so the search goes on at the outer level.
				if (have_label && !has_parent && loop)
				{
					// Если на текщей вложенности есть управляющий символ цикла,
					// то цикл надо выполнить сколько бы раз он не был задан
					this.stage_id = 0;
					return;
				}
				
				// Затухающий цикл
				if (this.loop_count > 0)
					this.loop_count--;

				// Если счетчик повторов исчерпан, то цикл завершен, в
				// противном случае цикл повторяется
				if (this.loop_count == 0)
					this.is_finished = true;
				// Example: loop_count 3 gives passes with the counter at 2, 1 and 0, so the body
				// runs three times.
				if (!this.is_finished)
					this.stage_id = 0;
			}
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		public override void OnGUI()
		{
			if (is_finished)
				return;
			if (this.source.subentries_count == 0)
				return;
			if (this.stage != null)
				this.stage.OnGUI();
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		private string PremodifyData(string source_data, ScenarioEntry source)
		{
			// Оформление подстановок
			foreach (var subs in substitutes)
				source_data = source_data.Replace(subs.Key, subs.Value);
			
			foreach (var global_subs in ScenarioPlayer.global_vars)
				source_data = source_data.Replace(global_subs.Key, global_subs.Value);
			
			// Замена объектных переменных на подстановки	
			foreach (var subs in obj_substitutes)
			{
				if (source_data.Contains(subs.Key))
				{
					// A matched object key is removed from the text and its object becomes the
					// entry's obj_data; if several match, the last one applied wins.
					source_data = source_data.Replace(subs.Key, " ");
					source.obj_data = subs.Value;
				}
			}
			
			// Замена объектных переменных на подстановки	
			foreach (var global_subs in ScenarioPlayer.global_obj_vars)
			{
				if (source_data.Contains(global_subs.Key))
				{
					source_data = source_data.Replace(global_subs.Key, " ");
					source.obj_data = global_subs.Value;
				}
			}
			
			// Any "{...}" still left has no object bound to it and is blanked out.
			source_data = obj_subs_regex.Replace(source_data, " ");
			return source_data;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		private string RemoveComments(string source_data)
		{
			// With bracket comments enabled, every "(...)" without nested parentheses is removed,
			// so arguments that contain parentheses get stripped.
			if (this.scenario_player.UseBracketComments)
				source_data = comments_regex.Replace(source_data, " ").Trim();
			
			return source_data;
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		private void PropagateExitMode()
		{
			// Только if может быть родительской структурой терминационным символам
			// (антивариант - может существовать единственная глобальная переменная, а не стек переменных)
			if (!is_if)
				return;
			
			Stage_Nested nested_parent = this.parent_stage as Stage_Nested;
			if (nested_parent == null)
				return;
			
			nested_parent.exit_mode = this.exit_mode;
			nested_parent.PropagateExitMode();
		}
		/// <summary>
		/// Внутренний обработчик сценарных команд
		/// </summary>	
		private void DetectExitMode(ref string stage_type, ref string[] stage_args)
		{
			if (stage_args == null)
				return;
			
			// Точно также определяем инструкцию продолжения/разрыва итераций
			string last_arg = stage_type;
			// The exit symbol is read from the last argument, or from the command name itself when
			// there are no arguments, so a bare ">" line breaks.
			if (stage_args.Length > 0)
				last_arg = stage_args[stage_args.Length - 1];
			switch (last_arg)
			{
				case Stage_Nested.continue_symbol:
					this.exit_mode = 1;
					PropagateExitMode();
					break;
				case Stage_Nested.break_symbol:
					this.exit_mode = 2;
					PropagateExitMode();
					break;
				case Stage_Nested.return_symbol:
					this.scenario_thread.stop_scenario = true;
					break;
				default:
					break;
			}
			
			// Если инструкция перехода все же была, то она вырезается из обрабатываемых команд
			if (exit_mode != 0 || this.scenario_thread.stop_scenario)
			{
				// Так как exit_mode был выставлен не в дочерней вложенности, то нам нечего беспокоиться
				// о модификации текущей ступени вложенности для поддержки меток, в противном случае этот метод
				// не вызывался бы
				if (stage_args.Length > 0)
				{
					// The symbol is removed so the command runs with its normal arguments; a bare
					// symbol leaves an empty command that becomes a no-op.
					Array.Resize<string>(ref stage_args, stage_args.Length - 1);
				}
				else
					stage_type = string.Empty;
			}
		}
		/// <summary>
		/// Преобразует данные ScenarioEntry в команду, если такая имплементирована
		/// </summary>
		/// <param name="parent">контейнер данных</param>
		/// <param name="id">номер записи с данными</param>
		/// <returns>null, если такой команды нет, в противном случае команду</returns>
		private Stage ParseStage(ScenarioEntry parent, int id)
		{
			if (id < 0 || id >= parent.subentries_count)
				return null;

			ScenarioEntry es = parent.subentries[id];
			string source_data = es.val_data.Trim();

			if (source_data.Contains(Stage_Nested.ignore_entry_symbol))
				return new Stage();
			
			// Если это изменение локальных для ступени нескольких переменных, то не пропускается
			// это вызывает проблемы в случае накопления данных на изменение переменных,
			// которые будут полезны только после включения интерпретатора на данной ступени вложенности
			int delim = source_data.IndexOf(":=");
			if (delim != -1)
			{
				// For assignments only the right-hand side is substituted, so the variable name on
				// the left is never replaced by its own value.
				delim = delim + 2;
				string target = source_data.Substring(0, delim);
				string value = source_data.Substring(delim);
				source_data = target + PremodifyData(value, es);
			}
			else 
				source_data = PremodifyData(source_data, es);

			// The trace prints the line after substitution but before comments are removed.
			string pristine_source = source_data;
			source_data = RemoveComments(source_data);

			// Пропускаем все команды, вплоть до заданной метки
			if (!string.IsNullOrEmpty(this.scenario_thread.goto_label))
			{
				string pref = this.scenario_thread.goto_label + " ";
				if (source_data.StartsWith(pref))
				{
					source_data = source_data.Substring(this.scenario_thread.goto_label.Length + 1);
					this.scenario_thread.goto_label = string.Empty;
				}
				else
				{
					// В противном случае либо пропускаем команду, либо
					// - в случае окончания обработки вложенности переходим к обработке
					// следующей вложенности
					// - в случае обработки по метке вложенности - продолжаем поиск новой
					// метки
					if (source_data == this.scenario_thread.goto_label)
					{
						this.scenario_thread.goto_label = string.Empty;
						return new Stage();
					}
					else if (!source_data.StartsWith("nested ") && source_data != "nested")
						return new Stage();
				}
			}

			if (this.scenario_player.PrintTrace)
			{
				DebugGUI.LogTag = this.scenario_thread.tag;
				if (Debug.isDebugBuild)
					Debug.Log(pristine_source.AddTime());
			}
						
			// После вычисления всех выражений даем обработчику определенных команд проверить,
			// нет ли команд, которые он обрабатывает, а в противном случае идем
			// дальше и пытаемся сам распознать команды сценария
			if (delim != -1)
			{
				// Assignments are done at parse time and produce a finished empty stage.
				AssignVariable(source_data, es);
				return new Stage();
			}

			string[] source_data_slices = source_data.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

			string stage_type			= string.Empty;
			string[] stage_args  	 	= null;

			if (source_data_slices != null && source_data_slices.Length > 0)
			{
				stage_type 			= source_data_slices[0];
				stage_args 		= new string[source_data_slices.Length - 1];
				
				Array.Copy(source_data_slices, 1, stage_args, 0, source_data_slices.Length - 1);
				
				DetectExitMode(ref stage_type, ref stage_args);
				
				StageInfo sinfo = null;
				// Registered commands take priority over macros with the same name.
				if (StageInfos.TryGetValue(stage_type, out sinfo))
				{
					Stage stage = sinfo.Creator(this, es);
					stage.Init(stage_type, stage_args);

					// Если команда запустила новую нить сценария, то в текущей нити она не выполняется
					if (stage.scenario_thread != this.scenario_thread)
						return new Stage();

					return stage;
				}
				
				ScenarioEntry macro_entry;
				if (Stage_Macro.macros.TryGetValue(stage_type, out macro_entry))
				{
					// A macro call runs the stored macro body as a nested block with its own
					// substitutions, which are not shared with the caller.
					Stage macro_stage = Create(this, macro_entry);
					macro_stage.substitutes = BuildSubstitutes(macro_entry, stage_args);
					macro_stage.obj_substitutes = BuildObjSubstitutes(es);
					return macro_stage;
				}
			}
			
			return new Stage();
		}

		/// <summary>
		/// Создает подстановщику для тела макроса
		/// </summary>
		private static Dictionary<string, string> BuildSubstitutes(
			ScenarioEntry source, 
			string[] stage_args
		)
		{
			// The macro header is "macro name p1 p2=default ...", so the first two words are
			// dropped; a header with only the word "macro" gives a negative array size and throws.
			string[] subs_labels = source.val_data.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
			string[] subs = new string[subs_labels.Length - 2];
			Array.Copy(subs_labels, 2, subs, 0, subs_labels.Length - 2);
			Dictionary<string, string> dict = new Dictionary<string, string>();
			for (int i = 0; i < subs.Length; i++)
			{
				string[] vn = subs[i].Split(new char[] { '=' });
				string name = vn[0].Trim();
				string v = string.Empty;
				// Call arguments bind by position; missing ones take the "=default" value from the
				// header or an empty string. A duplicate parameter name throws on Add.
				if (i < stage_args.Length)
					v = stage_args[i];
				else if (vn.Length > 1)
					v = vn[1];
				dict.Add(name, v);
			}
			return dict;
		}
		
		/// <summary>
		/// Создает подстановщик для тела макроса
		/// </summary>
		private static Dictionary<string, UnityEngine.Object> BuildObjSubstitutes(
			ScenarioEntry source
		)
		{
			Dictionary<string, UnityEngine.Object> dict = new Dictionary<string, UnityEngine.Object>();
			// "{}" in the macro body refers to the calling line's object, and each sub-entry of
			// the call binds its text to its own object.
			dict.Add("{}", source.obj_data);
			List<ScenarioEntry> subs_entries = source.subentries;
			for (int i = 0; i < subs_entries.Count; i++)
			{
				ScenarioEntry subs_entry = subs_entries[i];
				// Two sub-entries with the same text throw on Add.
				dict.Add(subs_entry.val_data.Trim(), subs_entry.obj_data);
			}
			return dict;
		}
	}
}
