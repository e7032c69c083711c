/// <summary>
/// Two-argument form, passed in declared order T then U.
/// </summary>
public delegate void Callback<T, U>(T arg1, U arg2);
