namespace Common
{
    /// <summary>
    /// The platform a build is made for (build information). Steam is 0.
    /// </summary>
    public enum PortType
    {
        Steam = 0,
    }
}
