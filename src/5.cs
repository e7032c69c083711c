/// <summary>
/// Five-argument form, the largest arity declared for Callback.
/// </summary>
public delegate void Callback<T, U, V, W, X>(T arg1, U arg2, V arg3, W arg4, X arg5);
