/// <summary>
/// Four-argument form, passed in declared order T, U, V, W.
/// </summary>
public delegate void Callback<T, U, V, W>(T arg1, U arg2, V arg3, W arg4);
