/// <summary>
/// Declares an empty public class; it holds no fields, methods or state.
/// </summary>
public class DatabaseManager
{
}
