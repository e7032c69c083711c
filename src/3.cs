/// <summary>
/// Three-argument form, passed in declared order T, U, V.
/// </summary>
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
