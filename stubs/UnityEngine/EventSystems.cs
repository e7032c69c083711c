// Stand-in for Unity's UI event system (UnityEngine.EventSystems); the files that import it call nothing of it.
namespace UnityEngine.EventSystems { }
