/*
 * Drives a buildable campfire through three stages (unbuilt, built but unlit, and burning), and
 * the player's one interaction does something different in each. Lighting runs in two steps: a 4.5
 * second coroutine turns the player and sets the drilling action, then Update calls the drilling
 * routine every frame until the shared loading bar fills. Burning is counted in whole minutes by a
 * coroutine that ticks once per 60 seconds and puts the fire out at zero, while fuel items add
 * minutes. Player movement or damage cancels lighting at either step, and objects that stay in
 * contact with the burning fire take periodic damage.
 */
using UnityEngine;
using Common;
using System.Collections;

public class CampFire : MonoBehaviour
{
    [Header("Referances")]
    [SerializeField] RandomAudioPlayer soundEffects;
    [SerializeField] AudioSource audioSource;
    [SerializeField] ItemBase itemBase;
    [SerializeField] InteractionInfo info;
    [SerializeField] GameObject fireEffects;
    [SerializeField] ParticleSystem fireParticleSystem;
    [SerializeField] GameObject navIcon;

    [Header("Light")]
    [SerializeField] Light fireLight;
    [SerializeField] LightOptimizerSimple fireLightOptimizer;
    [SerializeField] CustomLightEffect fireLightEffect;

    [Header("Settings")]
    [SerializeField] float maxLightRange;
    [SerializeField] float drillSpeed;
    [SerializeField] float delayBeforeBurnDamage;
    [SerializeField] int firstBurningTimeMin;

    [Header("Debuging")]
    [SerializeField] bool passBuilding;

    /// <summary>
    /// Minutes of fuel left; set to firstBurningTimeMin when the burn coroutine starts and raised
    /// by each fuel item added.
    /// </summary>
    int burningTimeMin;
    /// <summary>
    /// Seconds left until the next burn damage to a touching object.
    /// </summary>
    float timeToBurnDamage;
    /// <summary>
    /// True only during the delay before drilling starts, so StopAllNow knows there is a coroutine
    /// to cancel.
    /// </summary>
    bool isWaitingStartCoroutine;
    bool isBurning;
    bool isTryingFire;
    /// <summary>
    /// Reused as the out target of TryGetComponent in the collision check.
    /// </summary>
    ItemBase _iBase;
    float _loadPrec;
    /// <summary>
    /// Zero-based inventory index found for the fire stick; only indices from 0 up to below
    /// MainSlotCapacity are accepted.
    /// </summary>
    int requiredItemSlotIndex;
    void Start()
    {
        // Save data is applied first so isBuilded holds the stored value before the branch below
        // reads it.
        itemBase.ApplySaveData();
        if (passBuilding || itemBase.isBuilded.Equals(true))
        {
            AfterBuildActions();
        }
        else
        {
            // Not built: while the placer is hidden this is an unbuilt site, shown transparent and
            // left interactable; while the placer is visible, interaction stays disabled.
            if (BuildingPlacer.instance.IsVisible().Equals(false))
            {
                info.isDisabled = false;
                BuildingPlacer.instance.MakeModelTransparent(gameObject);
            }
            else
            {
                info.isDisabled = true;
            }
        }

        // Damage to the player cancels a lighting attempt by the same path as moving.
        EventsManager.instance.OnPlayerDamagedEvent.AddListener(StopAllNow);
    }
    void Update()
    {
        // Any player movement cancels a lighting attempt, checked every frame.
        if(Player.instance.isMoving)
            StopAllNow();

        // Drilling advances once per frame while isTryingFire is set.
        if (isTryingFire)
            TryingToStartFire();

        if (isBurning)
            SetInteractionWhenBurning();
    }
    void StopAllNow()
    {
        // Drilling is stopped together with its effects. The waiting step instead stops this
        // object's coroutines, and StopAllCoroutines cannot end the burn countdown here, because
        // the waiting step is only entered while not burning.
        if (isTryingFire)
        {
            StopTryingFire();
        }
        else if (isWaitingStartCoroutine)
        {
            StopAllCoroutines();
            isWaitingStartCoroutine = false;
            SetInteractionForFire();
        }
    }
    void SetInteractionForFire()
    {
        info.Set(Keyword.PressButtonToAction, Keyword.FireInteraction, Buttons.Interaction);
        info.isDisabled = false;
    }
    void SetInteractionWhenBurning()
    {
        if (isBurning)
        { 
            // Fuel items (branch, wood, wooden sword) switch the prompt to adding fuel; any other
            // selected item offers saving.
            if (Player.instance.selectedItem.Id.Equals(ItemId.Branch) || Player.instance.selectedItem.Id.Equals(ItemId.Wood) || Player.instance.selectedItem.Id.Equals(ItemId.WoodenSword))
                info.Set(Keyword.PressButtonToAction, Keyword.AddInteraction, Buttons.Interaction);
            else
                info.Set(Keyword.PressButtonToAction, Keyword.SaveGameInteraction, Buttons.Interaction);

            info.isDisabled = false;
        }
    }
    public void Interaciton()
    {
        // Unbuilt site: a new event object drops any earlier listeners, so finishing the build
        // runs only AfterBuildActions.
        if (itemBase.isBuilded.Equals(false) && passBuilding.Equals(false) && BuildingPlacer.instance.IsVisible().Equals(false))
        {
            BuildingManager.instance.afterCompleteBuildingEvent = new UnityEngine.Events.UnityEvent();
            BuildingManager.instance.afterCompleteBuildingEvent.AddListener(()=> { AfterBuildActions(); });
            BuildingManager.instance.ShowPanel(gameObject);
        }
        else if (isBurning.Equals(false))
        {
            // The loading bar is a shared singleton; lighting only starts while it is hidden.
            if (GameLoadingBar.instance.IsVisible().Equals(false))
            {
                if (Player.instance.selectedItem.Id.Equals(ItemId.FireStick))
                {
                    StartCoroutine(StartTryingFire(4.5f));
                }
                else
                {
                    // selectedSlotIndex is one-based, so a fire stick at inventory index 2 selects
                    // slot 3.
                    requiredItemSlotIndex = Inventory.instance.GetItemIndexById(ItemId.FireStick);
                    if (requiredItemSlotIndex > -1 && requiredItemSlotIndex < PlayerData.instance.MainSlotCapacity)
                    {
                        Player.instance.selectedSlotIndex = requiredItemSlotIndex + 1;
                        StartCoroutine(StartTryingFire(4.5f));
                    }
                    else
                    {
                        SubTitleManager.instance.Show(Keyword.INeedFireStick, true);
                    }
                }
            }
            else
            {
                SubTitleManager.instance.Show(Helper.Translate(Keyword.ICantDoThatRightNow));
            }
        }
        else if (isBurning)
        {
            if (Player.instance.selectedItem.Id.Equals(ItemId.Branch) || Player.instance.selectedItem.Id.Equals(ItemId.Wood) || Player.instance.selectedItem.Id.Equals(ItemId.WoodenSword))
            {
                // Fuel adds its remaining life time rounded up, so 2.3 adds 3 minutes; the
                // one-based slot index is turned back into a zero-based one for UseSlot.
                burningTimeMin += Mathf.CeilToInt(Player.instance.selectedItem.CurrentLifeTime);
                Inventory.instance.UseSlot(Player.instance.selectedSlotIndex - 1);
                soundEffects.Play(SoundType.AddWoodToCampfire, true, false, false, 0f, 0f, 25f);
                PopupTextManager.instance.ShowText(Player.instance.selectedItem.CurrentLifeTime.ToString() + " " + Helper.Translate(Keyword.Minute), transform.position);
                UpdateSpecialInfo();
            }
            else
            {
                // Saving at a burning fire is refused while the player is under attack; Zone04
                // sets its own campfire-save flag.
                if (Player.instance.attackers.isUnderattack.Equals(false))
                {
                    if (Player.instance.ActiveZoneManager.zoneId.Equals(ZoneId.Zone04))
                        PlayerData.instance.HasBeenSavedWithCampfireZone04 = true;
                    else
                        PlayerData.instance.HasBeenSavedWithCampfire = true;
                    GameManager.instance.SaveAll();
                }
                else
                {
                    SubTitleManager.instance.Show(Keyword.ICantDoThatRightNow, true);
                }
            }
        }
    }
    public void AfterBuildActions()
    {
        // After building, the fire can be lit and its navigation icon is shown.
        SetInteractionForFire();

        navIcon.SetActive(true);
    }
    IEnumerator KeepBurning()
    {
        // Each burn starts from firstBurningTimeMin; fuel added later raises the count.
        burningTimeMin = firstBurningTimeMin;

        while (true)
        {
            UpdateSpecialInfo();
            yield return new WaitForSeconds(60);

            // A minute is only counted while timeScale is above zero; with firstBurningTimeMin 3
            // and no fuel, the fire goes out after three counted minutes.
            if (Time.timeScale > 0)
            {
                if (isBurning)
                {
                    burningTimeMin -= 1;

                    // The clamp keeps the count from going negative, so the zero check below still
                    // triggers.
                    if (burningTimeMin < 0)
                        burningTimeMin = 0;

                    if (burningTimeMin.Equals(0))
                    {
                        StopFire();
                        yield break;
                    }
                }
            }
        }
    }
    void UpdateSpecialInfo()
    {
        // Shown text is the translated time label, the minute count and the translated minute word
        // in lower case.
        itemBase.item.SpecialInfo = string.Format("{0} : {1} {2}", Helper.Translate(Keyword.Time), burningTimeMin.ToString(), Helper.Translate(Keyword.Minute).ToLower());
    }
    void TryingToStartFire()
    {
        if (GameLoadingBar.instance != null)
        {
            Player.instance.LockSlot(0.25f);

            // First drilling frame: the bar is shown with total 100 and value 0, and the fire
            // effects start with a light range of zero.
            if (GameLoadingBar.instance.IsVisible().Equals(false))
            {
                GameLoadingBar.instance.SetVisible(true, 100, 0);

                fireLight.range = 0;
                fireParticleSystem.Stop();
                fireEffects.SetActive(true);
                fireLightEffect.enabled = true;
                CacheManager.instance.FireStickParticles.gameObject.SetActive(true);
            }
            else
            {
                // Each frame adds drillSpeed times fixedDeltaTime, and the light grows with the
                // fill percent; for example, Value 40 of Total 100 gives 40% and a range of 0.4
                // times maxLightRange.
                GameLoadingBar.instance.Value += drillSpeed * Time.fixedDeltaTime;

                _loadPrec = 100 * GameLoadingBar.instance.Value / GameLoadingBar.instance.Total;
                fireLight.range = maxLightRange * _loadPrec / 100;
                CacheManager.instance.FireStickParticles.transform.position = Player.instance.RightHandObject.transform.position;

                if (CacheManager.instance.FireStickParticles.isPlaying.Equals(false))
                    CacheManager.instance.FireStickParticles.Play();

                // On completion isBurning is set before StopTryingFire, and StartFire runs after
                // it, so the lights StopTryingFire turns off are turned on again and the burning
                // prompt replaces the lighting prompt.
                if (GameLoadingBar.instance.Value.Equals(GameLoadingBar.instance.Total))
                {
                    isBurning = true;

                    audioSource.Play();

                    StopTryingFire();
                    StartFire();
                    PlayerData.instance.IsCampOuted = true;
                    AchievementManager.instance.UnlockAchievement(Common.AchievementId.CampOut);
                }

                fireLight.enabled = true;
            }
        }
    }
    IEnumerator StartTryingFire(float delay)
    {
        // The player faces the fire and plays the fire-stick action while interaction is disabled;
        // the flag marks this delay as cancellable.
        Player.instance.LockSlot(0.25f);
        Player.instance.LookAt(transform.position, true);
        Player.instance.SetActionType(ActionType.FireWithStick);
        info.isDisabled = true;
        isWaitingStartCoroutine = true;
        yield return new WaitForSeconds(delay);
        isTryingFire = true;
        isWaitingStartCoroutine = false;
    }
    void StopTryingFire()
    {
        // Turns off the drilling effects and lights and restores the prompt for lighting the fire.
        isTryingFire = false;
        GameLoadingBar.instance.SetVisible(false);
        Player.instance.SetActionType(ActionType.None);
        CacheManager.instance.FireStickParticles.Stop();
        fireLight.enabled = false;
        fireLightOptimizer.enabled = false;
        fireLightEffect.enabled = false;
        SetInteractionForFire();
    }
    void StartFire()
    {
        fireParticleSystem.Play();
        fireLight.range = maxLightRange;
        fireLightEffect.enabled = true;
        fireLightOptimizer.enabled = true;

        // The item identity and title switch to the lit variant; StopFire switches them back.
        itemBase.itemId = ItemId.FiringCampFire;
        itemBase.item.Title = Helper.Translate(Keyword.FiringCampFire);

        // Applies to the selected item, which Interaciton set to the fire stick.
        Player.instance.UseSelectedItem();

        StartCoroutine(KeepBurning());
        SetInteractionWhenBurning();
    }
    void StopFire()
    {
        isBurning = false;
        audioSource.Stop();
        fireParticleSystem.Stop();

        itemBase.itemId = ItemId.CampFire;
        itemBase.item.Title = Helper.Translate(Keyword.CampFire);
        itemBase.item.SpecialInfo = string.Empty;

        fireLight.enabled = false;
        fireLightOptimizer.enabled = false;
        fireLightEffect.enabled = false;
        // Each time the fire goes out, the campfire item takes 1 damage.
        itemBase.GetDamaged(1);

        SetInteractionForFire();
        info.isDisabled = false;
    }
    void OnCollisionEnter(Collision collision)
    {
        // A new contact restarts the burn-damage delay, so touching objects are not damaged at
        // once.
        if (isBurning)
            timeToBurnDamage = delayBeforeBurnDamage;
    }
    private void OnCollisionStay(Collision collision)
    {
        if (isBurning && PanelsManager.instance.IsVisible().Equals(false) && Player.instance.isBoneModeActive.Equals(false))
        {
            // Counted in physics steps; with delayBeforeBurnDamage 1 and 0.02 s steps, damage
            // comes about every 50 steps.
            timeToBurnDamage -= Time.fixedDeltaTime;

            if (timeToBurnDamage < 0)
            {
                timeToBurnDamage = delayBeforeBurnDamage;

                if (collision.gameObject.TryGetComponent(out _iBase))
                {
                    // The player is only damaged while its active ability is Locomotion; any other
                    // object with an ItemBase takes 15 per interval.
                    if (_iBase.itemId.Equals(ItemId.Player) && Player.instance.tps.ActiveAbility is not MelraTo.ThirdPersonSystem.Locomotion)
                        return;

                    _iBase.GetDamaged(15);
                }

            }
        }
        else
        {
            // If the fire is not burning, a panel is open or bone mode is on, the delay restarts
            // instead of counting down.
            timeToBurnDamage = delayBeforeBurnDamage;
        }
    }
}
