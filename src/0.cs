/// <summary>
/// Callback with no arguments. Generic overloads below take one to five.
/// </summary>
public delegate void Callback();
