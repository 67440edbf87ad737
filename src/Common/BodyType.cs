namespace Common
{
    /// <summary>
    /// The body height an attack aims at, as an animation event gives it; the value is also the
    /// vertical combat animator parameter.
    /// </summary>
    public enum BodyType
    {
    }
}
