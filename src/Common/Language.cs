namespace Common
{
    /// <summary>
    /// Languages: each value is the Id of a row in the Language table (JsonData/Language.json), and
    /// Dictionary rows give their text per LanguageId.
    /// </summary>
    public enum Language
    {
        English = 1,
    }
}
