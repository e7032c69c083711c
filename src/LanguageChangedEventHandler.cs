/// <summary>
/// Handler type for language change events, receiving LanguageChangedEventArgs.
/// </summary>
public delegate void LanguageChangedEventHandler(LanguageChangedEventArgs args);
