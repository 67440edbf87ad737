/// <summary>
/// A handler of a named global event, given the event's parameter. It is declared outside the
/// Common namespace because GlobalEvents, its only user, names it without importing Common.
/// </summary>
public delegate void GameAction(object parameter);
