// Namespaces of the app's shell that ShellManager names in its using lines; their classes are not
// part of this game.
namespace RENNOVIA.CommandHandling { }
namespace RENNOVIA.StateMachines.ScreenState { }
