/*
 * Tracks a crew member's hunger, thirst and morale, drains health while they starve, heals it
 * while idle, and shows status sprites above them. OnEnable resets the three needs to 100 and
 * starts two timers: UpdateStats every second changes the needs and health, and UpdateAsync every
 * three seconds feeds the crew from ship stores and rebuilds the icon flags and text. UpdateStats
 * reads icon flags that can be up to three seconds old, and UpdateAsync reads healthPerc and
 * isRebelling from the last UpdateStats.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CrewStateManager : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] private TextMeshPro txtIcons;
    [SerializeField] private NpcBehaviour behaviour;

    [Header("Settings")]
    [SerializeField] private float hungerSpeed = 0.06f;
    [SerializeField] private float thirstSpeed = 0.09f;
    [SerializeField] private float starvingSpeed = 0.1f;
    [SerializeField] private float moraleSpeed = 0.015f;
    [SerializeField] private float healthRecoverSpeed = 0.5f;
    [SerializeField] private float eatUnderLimit = 25f;
    [SerializeField] private float drinkUnderLimit = 25f;

    [Header("Info")]
    [SerializeField] private bool isInCombat;
    [SerializeField] private bool isStarving;
    [SerializeField] private bool isRebelling;
    [SerializeField] private float health;
    [SerializeField] private float healthPerc;
    [SerializeField] private float thirst;
    [SerializeField] private float hunger;
    [SerializeField] private float morale;

                     private string resultString;

                     private bool showCombatIcon;
                     private bool showHealthIcon;
                     private bool showThirstIcon;
                     private bool showHungerIcon;
                     private bool showUnhappyIcon;
                     private bool showAngryIcon;

                     private string combatSpriteText = "<sprite=0>";
                     private string healthSpriteText = "<sprite=1>";
                     private string thirstSpriteText = "<sprite=2>";
                     private string hungerSpriteText = "<sprite=3>";
                     private string unhappySpriteText = "<sprite=4>";
                     private string angrySpriteText = "<sprite=5>";

                     private Item _item;
                     private List<Item> _items;
    void OnEnable() 
    {
        Init();
        // InvokeRepeating finds methods by their string names, so renaming either method breaks
        // its timer, and OnDisable must cancel the same names.
        InvokeRepeating("UpdateAsync", 0f, 3f);
        InvokeRepeating("UpdatePerSecond", 0f, 1f);
        EventsManager.instance.OnTreasureCompletedEvent.AddListener(IncreaseMorale);
        EventsManager.instance.OnSinkEnemyShipEvent.AddListener(IncreaseMorale);
    }
    void OnDisable() 
    {
        CancelInvoke("UpdateAsync");
        CancelInvoke("UpdatePerSecond");
        EventsManager.instance.OnTreasureCompletedEvent.RemoveListener(IncreaseMorale);
        EventsManager.instance.OnSinkEnemyShipEvent.RemoveListener(IncreaseMorale);
    }
    void LateUpdate() => txtIcons.transform.LookAt(CameraController.position);
    void UpdatePerSecond() => UpdateStats();
    void UpdateStats()
    {
        // A dead crew member has its icons cleared and its stats frozen; comparing first avoids
        // resetting the text every tick.
        if (behaviour.referances.itemBase.isDead)
        {
            if (txtIcons.text != string.Empty) txtIcons.SetText(string.Empty);
            return;
        }

        // Immortal crew skip decay, healing and death, but the rebellion and hint steps below
        // still run on their last values.
        if (!behaviour.isImmortal)
        {
            if (SettingsManager.instance.gameSetting.hungerThirst.Equals(Common.OnOffNull.On))
            {
                hunger -= hungerSpeed * Time.timeScale;
                thirst -= thirstSpeed * Time.timeScale;
            }

            if (SettingsManager.instance.gameSetting.gameDifficulty != Common.GameDifficulty.Easy)
            {
                // Easy difficulty has no morale loss. Impossible loses twice moraleSpeed, and any
                // rate doubles while the hunger or thirst icon shows, so Impossible with a hungry
                // crew loses 0.015 × 2 × 2 = 0.06 per tick.
                if (SettingsManager.instance.gameSetting.gameDifficulty == Common.GameDifficulty.Impossible)
                    morale -= (moraleSpeed * Time.timeScale * 2) * (showHungerIcon ||
                          showThirstIcon ? 2 : 1);
                else
                    morale -= moraleSpeed * Time.timeScale * (showHungerIcon ||
                          showThirstIcon ? 2 : 1);
            }

            //Checkings
            if (hunger < 0f) hunger = 0f;
            // Only the lower bound is enforced; eating in UpdateAsync adds without a cap, so
            // hunger and thirst can go above 100.
            if (thirst < 0f) thirst = 0f;
            if (morale < 0f) morale = 0f;

            health = behaviour.Health;
            healthPerc = behaviour.GetHealthPerc();
            isInCombat = behaviour.referances.combatAI.IsInCombatAction();
            // Either need at zero counts as starving; morale at 25 or less counts as rebelling.
            isStarving = thirst <= 0f || hunger <= 0f;
            isRebelling = morale <= 25f;

            // Healing requires not starving, so healing and starvation never apply in the same
            // tick; with defaults, a starving crew member at 10 health drops to 9.9.
            if (!isInCombat && !isStarving && healthPerc < 100f) 
                behaviour.Health = Mathf.Clamp(health + (healthRecoverSpeed * Time.timeScale), 0f, behaviour.TotalHealth);

            if (isStarving) behaviour.Health = health - (starvingSpeed * Time.timeScale);
            if (behaviour.Health <= 0f) behaviour.Death();
        }

        if (isRebelling && Player.instance.isInOurShip) 
            behaviour.referances.combatAI.SetTargetSpotted(Player.instance.itemBase);

        // The angry hint is separate from the chain below, so it can appear together with one
        // morale, thirst or hunger hint, which are tried in that order.
        if (showAngryIcon)
            HintManager.instance.Show(Common.HintType.Right, $"<b>{Common.Helper.Translate(Common.Keyword.CrewRebellion)}</b><br><br>{Common.Helper.Translate(Common.Keyword.TipForCrewRebellion)}", 1f);
        if (showUnhappyIcon)
            HintManager.instance.Show(Common.HintType.Right, $"<b>{Common.Helper.Translate(Common.Keyword.CrewMorale)}</b><br><br>{Common.Helper.Translate(Common.Keyword.TipForCrewMorale)}", 1f);
        else if (showThirstIcon)
            HintManager.instance.Show(Common.HintType.Right, $"<b>{Common.Helper.Translate(Common.Keyword.NpcTypeCrew)}</b><br><br>{Common.Helper.Translate(Common.Keyword.TipForThirstyCrew)}", 1f);
        else if (showHungerIcon)
            HintManager.instance.Show(Common.HintType.Right, $"<b>{Common.Helper.Translate(Common.Keyword.NpcTypeCrew)}</b><br><br>{Common.Helper.Translate(Common.Keyword.TipForStarvingCrew)}", 1f);
    }
    void IncreaseMorale()
    {
        // Each event adds 50, capped at 100, so morale 70 becomes 100.
        morale += 50f;
        if (morale > 100f) morale = 100f;
    }
    void Init()
    {
        thirst = 100f;
        hunger = 100f;
        morale = 100f;
    }
    void UpdateAsync()
    {
        if (!behaviour.referances.itemBase.isDead)
        {
            // Eats at most one food item per call, adding its TotalLifeTime, and only when UseItem
            // reports success.
            if (IsHungry())
            {
                _item = GetShipItemOfType(Common.ItemType.Food);
                if (!_item.Id.Equals(Common.ItemId.None) && PlayerData.instance.Ship.UseItem(_item.Id, 1)) hunger += _item.TotalLifeTime;
            }

            if (IsThirsty())
            {
                _item = GetShipItemOfType(Common.ItemType.Water);
                if (!_item.Id.Equals(Common.ItemId.None) && PlayerData.instance.Ship.UseItem(_item.Id, 1)) thirst += _item.TotalLifeTime;
            }

            showCombatIcon = behaviour.referances.combatAI.IsInCombatAction();
            showHealthIcon = healthPerc < 25f;
            showThirstIcon = IsThirsty();
            showHungerIcon = IsHungry();
            showUnhappyIcon = (!isRebelling && morale < 50f);
            showAngryIcon = (isRebelling || behaviour.referances.combatAI.target.isPlayer);

            // Angry overrides everything, then combat; otherwise health sets the string and the
            // others append, so low health, thirst and morale 40 give the health, thirst and
            // unhappy sprites in that order.
            resultString = string.Empty;
            if (showAngryIcon)
                resultString = angrySpriteText;
            else if (showCombatIcon)
                resultString = combatSpriteText;
            else
            {
                if (showHealthIcon) resultString = healthSpriteText;
                if (showThirstIcon) resultString += thirstSpriteText;
                if (showHungerIcon) resultString += hungerSpriteText;
                if (showUnhappyIcon) resultString += unhappySpriteText;
            }

            txtIcons.SetText(resultString);
        }
    }
    Item GetShipItemOfType(Common.ItemType _itemtype)
    {
        _items = PlayerData.instance.Ship.GetInventoryItems();
        // Returns the first inventory entry of the type; otherwise a new Item is returned, which
        // callers test against ItemId.None.
        for (int i = 0; i < _items.Count; i++) if (_items[i].ItemType.Equals(_itemtype)) return _items[i];
        return new Item();
    }

    bool IsThirsty() => thirst < drinkUnderLimit;
    bool IsHungry() => hunger < eatUnderLimit;

    public float GetThirstPerc() => thirst;
    public float GetHungerPerc() => hunger;
    public float GetHealthPerc() => healthPerc;
    public float GetMoralePerc() => morale;

    public void ResetValues() 
    {
        thirst = 100f;
        hunger = 100f;
        morale = 100f;
        behaviour.Health = behaviour.TotalHealth;
    }
    /// <summary>
    /// Uses the flags from the last UpdateAsync; low health, hunger, thirst or anger each rule out
    /// fighting.
    /// </summary>
    public bool IsAbleToFight() => showHealthIcon.Equals(false) && showHungerIcon.Equals(false) && showThirstIcon.Equals(false) && showAngryIcon.Equals(false);
}
