/*
 * Keeps a static list of named events that any code can register handlers on and fire by name.
 * AddEvent merges a handler into the entry with that name or creates one; ExecuteEvent calls the
 * first matching entry with one parameter. Awake replaces the list, dropping handlers registered
 * earlier.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalEvents : MonoBehaviour
{
    private void Awake()
    {
        gameEvents = new List<GameEvent>();
    }
    public static void ExecuteEvent(string EventName, object parameter)
    {
        foreach (GameEvent gameevent in gameEvents)
        {
            if (gameevent.EventName == EventName)
            {
                gameevent.ExecuteEvent(parameter);
                // Only the first entry with this name is run.
                return;
            }
        }
        Debug.Log("!!! > ExecuteEvent bulunamadı : " + EventName);
    }
    public static void AddEvent(string EventName, GameAction action)
    {
        foreach (GameEvent gameevent in gameEvents)
        {
            if (gameevent.EventName == EventName)
            {
                // Delegates combine, so adding the same handler twice makes it run twice.
                gameevent.ExecuteEvent += action;
                return;
            }
        }
        gameEvents.Add(new GameEvent(EventName, action));
    }
    public static List<GameEvent> gameEvents = new List<GameEvent>();
}
public class GameEvent
{
    public GameEvent(string eventName, GameAction newEvent)
    {
        EventName = eventName;
        ExecuteEvent = newEvent;
    }
    public string EventName;
    public GameAction ExecuteEvent;
}
