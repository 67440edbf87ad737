namespace Common
{
    /// <summary>
    /// What a zone save record does to the object it names: adds it, updates it or deletes it.
    /// </summary>
    public enum ItemDataType
    {
        Insert,
        Update,
        Delete,
    }
}
