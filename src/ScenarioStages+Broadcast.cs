/*
 * Sends a Messenger event named by the first argument, passing the remaining arguments as string
 * parameters, and finishes inside Init. The event is sent only when its name is already in
 * Messenger's event table. The !! form also appends the command's main object as the last
 * parameter.
 */
using System;
using Beldero.Utils;
using UnityEngine;

using Object = UnityEngine.Object;

public static partial class ScenarioStages
{
	[ScenarioStages.Stage("broadcast")]
	[ScenarioStages.Stage("!")]
	[ScenarioStages.Stage("!!")]
	public class Stage_Broadcast : Stage
	{
		public static Stage Create(Stage stage, ScenarioEntry source)
		{
			return new Stage_Broadcast().Setup(stage, source);
		}

		public override void Init(string cmd_name, string[] args)
		{
			// команда "!!" передает дополнительно главный объект команды
			string name = ArgAt(args, 0);
			if (!string.IsNullOrEmpty(name))
			{
				if (Messenger.eventTable.ContainsKey(name))
				{
					if (cmd_name == "!!")
					{
						Object obj = this.MainObject<Object>();
						// The overload is chosen by args.Length, which counts the event name. One
						// argument sends only the object; five or more send four strings plus the
						// object and ignore any further arguments.
						switch (args.Length)
						{
							case 1:
								Messenger.Broadcast<Object>(name, obj);
								break;
							case 2:
								Messenger.Broadcast<string, Object>(name, ArgAt(args, 1), obj);
								break;
							case 3:
								Messenger.Broadcast<string, string, Object>(name, ArgAt(args, 1), ArgAt(args, 2), obj);
								break;
							case 4:
								Messenger.Broadcast<string, string, string, Object>(name, ArgAt(args, 1), ArgAt(args, 2), ArgAt(args, 3), obj);
								break;
							default:
								Messenger.Broadcast<string, string, string, string, Object>(name, ArgAt(args, 1), ArgAt(args, 2), ArgAt(args, 3), ArgAt(args, 4), obj);
								break;
						}
					}
					else
					{
						// Without the object, up to five strings fit; from six arguments on,
						// anything after the sixth is dropped.
						switch (args.Length)
						{
							case 1:
								Messenger.Broadcast(name);
								break;
							case 2:
								Messenger.Broadcast<string>(name, ArgAt(args, 1));
								break;
							case 3:
								Messenger.Broadcast<string, string>(name, ArgAt(args, 1), ArgAt(args, 2));
								break;
							case 4:
								Messenger.Broadcast<string, string, string>(name, ArgAt(args, 1), ArgAt(args, 2), ArgAt(args, 3));
								break;
							case 5:
								Messenger.Broadcast<string, string, string, string>(name, ArgAt(args, 1), ArgAt(args, 2), ArgAt(args, 3), ArgAt(args, 4));
								break;
							default:
								Messenger.Broadcast<string, string, string, string, string>(name, ArgAt(args, 1), ArgAt(args, 2), ArgAt(args, 3), ArgAt(args, 4), ArgAt(args, 5));
								break;
						}
					}
				}
			}
			
			this.is_finished = true;
		}
	}
}
