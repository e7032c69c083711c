/// <summary>
/// Same name as Callback, told apart by generic arity; takes one argument.
/// </summary>
public delegate void Callback<T>(T arg1);
