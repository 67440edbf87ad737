namespace Common
{
    /// <summary>
    /// The kind of text component a KeywordManager fills.
    /// </summary>
    public enum ControllerType
    {
        TextMeshProUGUI,
        TextMeshPro,
    }
}
