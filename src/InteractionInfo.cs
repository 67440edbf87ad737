/*
 * Holds the message, button and action keywords of an object's interaction prompt, a disabled flag
 * and several event slots. Set with a type copies one typed event into Event and picks a matching
 * action keyword. GetMessage turns the keywords into prompt text and inserts a crew price for the
 * two crew actions.
 */
using Common;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Mesaj,Toprul ve Function atanacak GameObject'lerin yönetimi.
/// </summary>
[DisallowMultipleComponent]
public class InteractionInfo : MonoBehaviour
{
    [Header("Settings")]
    public Keyword Messege;
    public Buttons Button;
    public Keyword Action;
    public bool ShowBackground = false;
    public bool isDisabled;
    public float WaitTime;

    [Header("Events")]
    /// <summary>
    /// Interaction türünden bağımsız OnCLick.
    /// </summary>
    public UnityEvent Event;

    /// <summary>
    /// Kutu, Item , NPC'lerden ödülü alma.
    /// </summary>
    public UnityEvent ItemBaseEvent;

    /// <summary>
    /// İletişim
    /// </summary>
    public UnityEvent TalkEvent;

    /// <summary>
    /// Özel durumlarda
    /// </summary>
    public UnityEvent SpecialEvent;

    /// <summary>
    /// Teslim Etme.
    /// </summary>
    public UnityEvent SurrenderEvent;

    /// <summary>
    /// Static scratch values shared by every call of GetMessage.
    /// </summary>
    private static string result = "";
    private static int crewPrice = 0;

    /// <summary>
    /// Etkileşim metnini getirir.
    /// </summary>
    /// <param name="info">Info Nesnesi.</param>
    /// <returns>Etkileşim metni.</returns>
    public static string GetMessage(InteractionInfo info)
    {
        result = Helper.GetInteractionText(info.Messege, info.Action, info.Button);

        // For crew actions the literal text 999 in the prompt is replaced with the crew item's
        // cached price, doubled for hiring. Example: price 50 gives 50 for adding to crew and 100
        // for hiring.
        if (info.Action == Keyword.AddToCrew || info.Action == Keyword.HireCrewMemberInteraction)
        {
            crewPrice = Cache.GetItem(ItemId.Crew).Price;
            if (info.Action == Keyword.AddToCrew)
            {
                return result.Replace("999", crewPrice.ToString());
            }
            else
            {
                return result.Replace("999", (2 * crewPrice).ToString());
            }
        }
        else
        {
            return result;
        }
    }

    /// <summary>
    /// Eventleri atar ve Interaction türünü düzenler.
    /// </summary>
    /// <param name="type">Interaction türü.</param>
    public void Set(InteractionInfoType type)
    {
        switch (type)
        {
            // Disable only sets the flag, leaving Action and Event as they were.
            case InteractionInfoType.Disable:
                isDisabled = true;
                break;

            case InteractionInfoType.Pickup:
                isDisabled = false;
                this.Action = Keyword.PickUpInteraction;
                // Event now refers to the same UnityEvent object as ItemBaseEvent, so invoking
                // Event runs the item-base listeners.
                Event = ItemBaseEvent;
                break;

            case InteractionInfoType.Talk:
                isDisabled = false;
                this.Action = Keyword.TalkInteraction;
                Event = TalkEvent;
                break;

            case InteractionInfoType.TakeQuest:
                isDisabled = false;
                this.Action = Keyword.TakeQuestInteraction;
                // Talk, TakeQuest and CompleteQuest all route to TalkEvent and differ only in the
                // action keyword shown.
                Event = TalkEvent;
                break;

            case InteractionInfoType.CompleteQuest:
                isDisabled = false;
                this.Action = Keyword.CompleteQuestInteraction;
                Event = TalkEvent;
                break;

            case InteractionInfoType.Loot:
                isDisabled = false;
                this.Action = Keyword.LootIInteraction;
                Event = ItemBaseEvent;
                break;

            case InteractionInfoType.Surrender:
                isDisabled = false;
                // Surrender shows the add-to-crew action, so GetMessage fills in the single crew
                // price.
                this.Action = Keyword.AddToCrew;
                Event = SurrenderEvent;
                break;

            // Trade changes nothing, not even the disabled flag.
            case InteractionInfoType.Trade:
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Replaces the three prompt keywords without touching the disabled flag or the events.
    /// </summary>
    public void Set(Keyword _Messege, Keyword _Action, Buttons _Button)
    {
        this.Messege = _Messege;
        this.Action = _Action;
        this.Button = _Button;
    }
}
