using System;

/// <summary>
/// Raised by AppState when the UI language changes; PreviousLanguage is the one before the change.
/// </summary>
public class LanguageChangedEventArgs : EventArgs
{
    public LanguageChangedEventArgs(MageAppUILang previousLanguage)
    {
        PreviousLanguage = previousLanguage;
    }

    public MageAppUILang PreviousLanguage { get; private set; }
}
