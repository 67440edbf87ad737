/*
 * Plays the sea side of the game from saves: building, boarding and repairing the raft, sailing,
 * upgrading and buying ships, cannon fire, a fight with the pirate ship and a save across zones.
 * Each fact builds a save with TestGame.Continue, mostly through ContinueWith, then acts only
 * through scripted keys, mouse and pointer. It asserts on game singletons, scene objects, saves
 * and UI text. Helpers at the end turn targets and headings into mouse deltas and A/D taps:
 * Broadsides uses AimAt, and SailTo and TurnTo use Bearing. All of them steer Ship, the current
 * ship controller, which buying the next ship replaces.
 */
using System.Collections.Generic;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Positions are world coordinates near the start island's shore and pier. The second island lies
/// far to the east, past x 350.
/// </summary>
public class SeaTests
{
    /// <summary>
    /// Presses, holds for the given seconds and releases, then waits 0.1 s more. A default Press
    /// therefore takes 0.2 s of game time.
    /// </summary>
    static void Press(string key, float seconds = 0.1f)
    {
        Script.Execute("press " + key);
        TestGame.Wait(seconds);
        Script.Execute("release " + key);
        TestGame.Wait(0.1f);
    }

    /// <summary>
    /// This is read anew on each use, so after the ship is bought it already refers to the new
    /// ship.
    /// </summary>
    static PlayerShipController Ship => PlayerShipsManager.instance.currentShipController;

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>A save of the player standing there, owning the ship, set up further by the setup.</summary>
    static void ContinueWith(Vector3 position, ItemId ship, System.Action<PlayerData> setup = null)
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(position);
            p.Ship.ShipId = ship;
            setup?.Invoke(p);
        });
        TestGame.Wait(1);
    }

    /// <summary>The start island's save, holding the raft built and worn to the life given.</summary>
    static void SaveTheRaft(float life)
    {
        // A new scene object carries a raft record built at BaseSea.RaftPosition with the life
        // given. Every SaveDataObject in the scene, this one included, is then saved as zone 01's
        // environment.
        var record = new GameObject("Raft").AddComponent<SaveDataObject>().saveDataItem;
        record.DataType = ItemDataType.Update;
        record.Id = ItemId.Raft;
        record.PositionId = Converter.ToString(BaseSea.RaftPosition);
        record.Amount = 1;
        record.Life = life;
        record.IsBuilded = true;
        SaveSystem.SaveEnvironment(ZoneId.Zone01, Object.FindObjectsOfType<SaveDataObject>());
    }

    [Fact]
    public void TheRaftIsBuiltBoardedPaddledAndLeft()
    {
        // No ship is owned. The player stands by the raft's site with 10 wood and 5 branches for
        // building it.
        ContinueWith(V(-10, -0.2f, 104.2f), ItemId.None, p => p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 10), new ItemData(ItemId.Branch, 5) });
        var raft = Object.FindObjectOfType<Raft>();

        // The first E opens the building panel and the second starts the build. After 6 s it is
        // built and every piece of wood is spent.
        Press("<Keyboard>/e");
        Assert.True(BuildingManager.instance.IsVisible());
        Press("<Keyboard>/e");
        TestGame.Wait(6);
        Assert.True(raft.GetComponent<ItemBase>().isBuilded);
        Assert.Equal(0, Inventory.instance.GetTotalAmountOf(ItemId.Wood));

        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Assert.Equal(VehicleType.Raft, Player.instance.drivingVehicleType);
        // After boarding, A is held for a second. The raft ends past z 108 with its heading turned
        // through 180 and is worn by the trip.
        Press("<Keyboard>/a", 1);
        TestGame.Wait(3);
        var item = raft.GetComponent<ItemBase>().item;
        Assert.True(raft.transform.position.z > 108);
        Assert.True(raft.transform.eulerAngles.y > 180);
        Assert.StartsWith("Sails: ", item.SpecialInfo);
        Assert.True(item.CurrentLifeTime < item.TotalLifeTime);

        // E steps off the raft, but the player is still counted as aboard it.
        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Assert.Equal(VehicleType.None, Player.instance.drivingVehicleType);
        Assert.True(Player.instance.isInOurRaft);
    }

    [Fact]
    public void ASwimmerBoardsTheRaftAndItsSailStopsAtThePier()
    {
        // Swimming off its bow.
        TestGame.Continue(p =>
        {
            // At y -1.1 the player is in the water off the raft, which is saved at full life, 100.
            p.Position = Converter.ToVector3Data(V(-10, -1.1f, 108.5f));
            SaveTheRaft(100);
        });
        TestGame.Wait(1);
        var raft = Object.FindObjectOfType<Raft>();
        Assert.True(Player.instance.isSwimming);

        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Assert.Equal(VehicleType.Raft, Player.instance.drivingVehicleType);

        // Held still and turned east, the sail carries it along the shore to the pier; held back there, it
        // stays: the way ahead is not clear.
        Script.Execute("press <Keyboard>/s");
        // S is held through the whole turn to the east, then released so the sail alone carries
        // the raft.
        Press("<Keyboard>/d", 2.2f);
        TestGame.Wait(3);
        Script.Execute("release <Keyboard>/s");
        TestGame.Wait(12);
        // Between x 5 and 6.75 the raft lies at the pier.
        Assert.InRange(raft.transform.position.x, 5, 6.75f);
        Press("<Keyboard>/s", 2);
        var x = raft.transform.position.x;
        TestGame.Wait(2);
        // Holding S there leaves x unchanged to two decimals, and the oar aims for no speed.
        Assert.Equal(x, raft.transform.position.x, 2);
        Assert.Equal(0, raft.transform.Find("Oar").GetComponent<Oar>().verticalSpeedTarget);
    }

    [Fact]
    public void AWornOutRaftSinks()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(V(-10, -0.2f, 104.2f));
            // A life of 1 leaves the raft built but failing, with its repair point showing.
            SaveTheRaft(1);
        });
        TestGame.Wait(1);
        var raft = Object.FindObjectOfType<Raft>();
        Assert.True(raft.GetComponent<ItemBase>().isBuilded);
        Assert.True(raft.transform.Find("RepairPoint").gameObject.activeSelf);

        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Assert.Equal(VehicleType.Raft, Player.instance.drivingVehicleType);
        TestGame.Wait(6);

        // Unity's == treats a destroyed object as null, so this shows that the raft sank and was
        // destroyed within 6 s of boarding, which also put the player off it.
        Assert.True(raft == null);
        Assert.Equal(VehicleType.None, Player.instance.drivingVehicleType);
    }

    [Fact]
    public void TheShipIsSailedFromTheWheel()
    {
        // The player starts at the sailboat's wheel with the saved ship at its default place.
        ContinueWith(V(16, 1, 110), ItemId.SmallSailboat);

        Press("<Keyboard>/e");
        TestGame.Wait(2);
        Assert.Equal(VehicleType.Ship, Player.instance.drivingVehicleType);
        // Taking the wheel moves the player exactly onto the ship's driving spot.
        Assert.Equal(Ship.GetPlayerDrivingLocation().position, Player.instance.transform.position);

        // Left Ctrl opens the masts. Three seconds later the sails draw fully and the speed is
        // above 3.
        Press("<Keyboard>/leftCtrl");
        Assert.True(Ship.isMastsOpen);
        TestGame.Wait(3);
        Assert.Equal("Sails: 100%", Ship.refs.itemBase.item.SpecialInfo);
        float before = Ship.GetSpeed();
        Assert.True(before > 3);
        // Trimmed across the wind, the sails draw less, and the ship slows.
        Script.Execute("value <Mouse>/scroll 0 1");
        TestGame.Wait(0.5f);
        Script.Execute("value <Mouse>/scroll 0 0");
        TestGame.Wait(2);
        Assert.NotEqual("Sails: 100%", Ship.refs.itemBase.item.SpecialInfo);
        // Two seconds of D turn the bow to a yaw between 5 and 90.
        Press("<Keyboard>/d", 2);
        Assert.InRange(Ship.transform.eulerAngles.y, 5, 90);

        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Assert.Equal(VehicleType.None, Player.instance.drivingVehicleType);
        // Leaving the wheel also closes the masts.
        Assert.False(Ship.isMastsOpen);
    }

    [Fact]
    public void ACollisionHurtsTheShipAndASunkShipLoadsTheLastSave()
    {
        // South of the rock, heading at it, at 7 of 150 health: the broken sails still carry it.
        ContinueWith(V(40, 1, 179), ItemId.SmallSailboat, p =>
        {
            // The ship sits at z 175 facing -Z (bearing 180), with the player standing on it at z
            // 179.
            p.Ship.Data.Position = Converter.ToVector3Data(V(40, 0, 175));
            p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 180, 0));
            p.Ship.Data.Health = 7;
        });
        var game = GameManager.instance;
        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Press("<Keyboard>/leftCtrl");
        // The sailing lasts up to 40 s, until the controller is disabled when the ship sinks.
        for (int i = 0; i < 40 && Ship.enabled; i++) TestGame.Wait(1);

        Assert.False(Ship.enabled);
        Assert.True(PlayerData.instance.Ship.Data.Health <= 0);
        TestGame.Wait(14);
        // After 14 s a new GameManager exists, meaning the game was loaded again, with health 7
        // and the ship's position taken from the save.
        Assert.NotSame(game, GameManager.instance);
        Assert.Equal(7, PlayerData.instance.Ship.Data.Health);
        Assert.Equal(V(40, 0, 175), PlayerShipsManager.instance.currentShipTrans.position);
    }

    [Fact]
    public void SailingToTheSecondIslandSavesTheHold()
    {
        // At the cargo chest of the ship halfway across, heading east.
        ContinueWith(V(347.8f, 1, 0), ItemId.SmallSailboat, p =>
        {
            p.Ship.Data.Position = Converter.ToVector3Data(V(345, 0, 0));
            p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 90, 0));
            p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 5) };
        });

        Press("<Keyboard>/e");
        Assert.True(StorageBoxManager.instance.IsVisible());
        // The two clicks leave four wood in the ship's hold and one in the bag.
        Click("Canvas/HUD/StorageBoxManager/Panel/Mine1", "<Mouse>/rightButton");
        Click("Canvas/HUD/StorageBoxManager/Panel/Box1", "<Mouse>/leftButton");
        Assert.Equal(4, PlayerData.instance.Ship.GetAmountOfItem(ItemId.Wood));
        Assert.Equal(1, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Press("<Keyboard>/escape");

        // Back to the wheel, and east under sail until the second island's zone is the player's.
        AimAt(Ship.refs.info.transform.position);
        // Looking at the ship's info point and walking there for 1.2 s brings the player to the
        // wheel.
        Press("<Keyboard>/w", 1.2f);
        TestGame.Wait(0.5f);
        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Press("<Keyboard>/leftCtrl");
        // The ship sails for up to 20 s, until the player's active zone is no longer zone 01.
        for (int i = 0; i < 20 && Player.instance.ActiveZoneManager.zoneId == ZoneId.Zone01; i++) TestGame.Wait(1);
        Assert.Equal(ZoneId.Zone02, Player.instance.ActiveZoneManager.zoneId);
        Press("<Keyboard>/e");
        TestGame.Wait(1);

        // Going back to the menu with the save kept and pressing Continue reloads the base scene.
        // The zone, the hold and the ship's place past x 350 come back.
        TestGame.MainMenu(keepSave: true);
        TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/Continue");
        TestGame.WaitForScene(Keys.Scenes.Base);
        TestGame.Wait(3);
        Assert.Equal(ZoneId.Zone02, Player.instance.ActiveZoneManager.zoneId);
        Assert.Equal(4, PlayerData.instance.Ship.GetAmountOfItem(ItemId.Wood));
        Assert.True(PlayerShipsManager.instance.currentShipTrans.position.x > 350);
    }

    [Fact]
    public void TheCrewFiresABroadside()
    {
        ContinueWith(V(16, 1, 110), ItemId.SmallSailboat, p =>
        {
            // Two cannons, two crew and five cannonballs in the hold make one broadside of two.
            p.Ship.Stats.CannonAmount = 2;
            p.Ship.Stats.CrewMaxCapacity = 2;
            p.Ship.Data.CrewNumber = 2;
            p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 5) };
        });
        Press("<Keyboard>/e");
        TestGame.Wait(0.5f);
        // Aiming shows the arc; the cannons fire only once they have reloaded at the wheel.
        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(0.5f);
        // The arc's LineRenderer is private, so it is read by reflection. More than two points
        // means that an arc is drawn.
        Assert.True(((LineRenderer)Field(TrajectoryManager.instance, "cannonLineRenderer")).positionCount > 2);
        Press("<Mouse>/leftButton");
        Assert.Equal("I can't do that right now.", SubTitle());
        TestGame.Wait(4);
        Press("<Mouse>/leftButton");
        Script.Execute("release <Mouse>/rightButton");
        Assert.Equal("Fire!", SubTitle());
        // After 4 s at the wheel the broadside fires, and the hold is down one ball.
        Assert.Equal(4, PlayerData.instance.Ship.GetAmountOfItem(ItemId.CannonBall));

        // The ball flies out and splashes into the sea.
        var ball = Ball("SmallSailboatCannon0");
        TestGame.Wait(0.2f);
        // The ball's collider is live in flight. Three seconds later it is off, with the ball at
        // sea level more than 10 m from the ship.
        Assert.True(ball.GetComponent<Collider>().enabled);
        TestGame.Wait(3);
        Assert.False(ball.GetComponent<Collider>().enabled);
        Assert.InRange(ball.transform.position.y, -0.5f, 0.5f);
        Assert.True(Vector3.Distance(ball.transform.position, Ship.transform.position) > 10);
    }

    [Fact]
    public void ACannonIsMannedByHand()
    {
        // Beside a cannon with no crew at it.
        ContinueWith(V(16.5f, 1, 114.5f), ItemId.SmallSailboat, p =>
        {
            p.Ship.Stats.CannonAmount = 2;
            p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 5) };
        });
        var cannon = PlayerShipsManager.instance.currentShipItem.cannons[0];

        Press("<Keyboard>/e");
        TestGame.Wait(2);
        Assert.Equal(VehicleType.Cannon, Player.instance.drivingVehicleType);
        // E mans the cannon and snaps the player to its hold position.
        Assert.Equal(cannon.holdPos.position, Player.instance.transform.position);

        Script.Execute("press <Mouse>/rightButton");
        TestGame.Wait(0.5f);
        // While aiming, F loads the cannon from the hold over about 6 s, spending a ball. Firing
        // empties it again.
        Press("<Keyboard>/f");
        TestGame.Wait(6);
        Assert.True(cannon.IsLoaded());
        Assert.Equal(4, PlayerData.instance.Ship.GetAmountOfItem(ItemId.CannonBall));
        Press("<Mouse>/leftButton");
        Script.Execute("release <Mouse>/rightButton");
        Assert.False(cannon.IsLoaded());
        var ball = Ball("SmallSailboatCannon0");
        TestGame.Wait(3);
        Assert.False(ball.GetComponent<Collider>().enabled);
        Assert.InRange(ball.transform.position.y, -0.5f, 0.5f);

        Press("<Keyboard>/e");
        TestGame.Wait(1);
        Assert.Equal(VehicleType.None, Player.instance.drivingVehicleType);
    }

    /// <summary>At the wheel of a ship with its crew at the cannons and cannonballs in the hold, just
    /// south of the pirate ship's patrol, heading east.</summary>
    static void AtTheWheelNearThePirates(ItemId ship, int cannons)
    {
        ContinueWith(V(ship == ItemId.BigWarShip ? -5 : -2, 1, 300), ship, p =>
        {
            p.Ship.Data.Position = Converter.ToVector3Data(V(0, 0, 300));
            p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 90, 0));
            p.Ship.Stats.CannonAmount = cannons;
            p.Ship.Stats.CannonDamage = 30;
            p.Ship.Stats.CrewMaxCapacity = cannons;
            p.Ship.Data.CrewNumber = cannons;
            p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 20), new ItemData(ItemId.CannonBall, 20) };
        });
        Press("<Keyboard>/e");
        TestGame.Wait(1);
    }

    [Fact]
    public void ThePirateShipFightsAndIsSunk()
    {
        // The big warship has four cannons, and up to 60 s of broadsides are fired until the
        // pirates' sails break.
        AtTheWheelNearThePirates(ItemId.BigWarShip, 4);
        var pirates = Object.FindObjectOfType<NpcShipController>();

        // It sails at the player and fires; the broadsides answer until its sails are broken.
        Broadsides(() => pirates.isSailsBroken, 60);
        Assert.True(pirates.isSailsBroken);
        Assert.True(PlayerData.instance.Ship.Data.Health < 300);
        Assert.Contains("TextMeshProUGUI: 1", TestGame.Show("Canvas/HUD/ShipHealthBarManager"));

        // Beaten, it lies still: the ship sails up to it and sinks it.
        TestGame.Wait(6);
        SailTo(() => pirates.transform.position, 22);
        // Vector3.Cross(up, to) turns the bow square to the line of sight. For a target due north,
        // up × (0,0,1) = (1,0,0), so the ship heads east and the target lies abeam, where
        // |dot(right, to)| reaches 0.9.
        for (int i = 0; i < 40 && Mathf.Abs(Vector3.Dot(Ship.transform.right, (pirates.transform.position - Ship.transform.position).normalized)) < 0.9f; i++) TurnTo(Vector3.Cross(Vector3.up, pirates.transform.position - Ship.transform.position));
        // Up to 30 s more of broadsides bring its health to 0, and the destroyed-ship count
        // reaches 1.
        Broadsides(() => pirates.GetCurrentHealth() <= 0, 30);
        Assert.Equal(0, pirates.GetCurrentHealth());
        TestGame.Wait(1);
        Assert.Equal(1, PlayerData.instance.DestroyedShipNumber);

        // Its cargo comes up in a barrel to loot.
        TestGame.Wait(16);
        // Sixteen seconds later the cargo barrel floats at sea level holding gold.
        var barrel = System.Array.Find(Object.FindObjectsOfType<ItemBase>(), b => b.name.StartsWith("SunkShipItemBarrel"));
        Assert.Contains(barrel.DropItemList, item => item.Id == ItemId.Gold);
        Assert.InRange(barrel.transform.position.y, -0.5f, 0.5f);
    }

    [Fact]
    public void TheCrewBoardsABeatenShip()
    {
        // One cannon a side, so that no second ball of a broadside sinks the beaten ship.
        AtTheWheelNearThePirates(ItemId.SmallSailboat, 2);
        var pirates = Object.FindObjectOfType<NpcShipController>();
        Broadsides(() => pirates.isSailsBroken, 60);
        Assert.True(pirates.isSailsBroken);
        TestGame.Wait(6);

        // Alongside its beam with the sails in: F docks to it.
        var dockPoint = pirates.transform.Find("PlunderPoints/DockPointRight");
        // The dock point is picked on the side where the player's ship lies: a negative dot with
        // the pirates' right vector means its left side.
        if (Vector3.Dot(Ship.transform.position - pirates.transform.position, pirates.transform.right) < 0) dockPoint = pirates.transform.Find("PlunderPoints/DockPointLeft");
        // The beaten ship drifts: the helmsman comes alongside again until the ships lie together.
        for (int tries = 0; tries < 3 && !Ship.refs.dockManager.IsShipDock(); tries++)
        {
            // The ship comes to 5 m off the dock point along its forward direction, then turns
            // until the headings agree within a dot of 0.97, about 14°. This is tried up to three
            // times.
            SailTo(() => dockPoint.position + dockPoint.forward * 5, 2);
            for (int i = 0; i < 40 && Vector3.Dot(Ship.transform.forward, pirates.transform.forward) < 0.97f; i++) TurnTo(pirates.transform.forward);
            TestGame.Wait(1);
        }
        Assert.True(Ship.refs.dockManager.IsShipDock());
        Press("<Keyboard>/f");
        // The first F docks the ship, and after 8 s the second sends the crew over.
        TestGame.Wait(8);
        // Docked, still: F again sends the crew over.
        Press("<Keyboard>/f");
        TestGame.Wait(2);

        Assert.True(Player.instance.isPlundering);
        Assert.Equal("Attack!", SubTitle());
        var docked = Ship.refs.dockManager.GetFoundCollider().transform;
        // The berth is 3 m ahead of the docked collider at the ship's own height, and the ship
        // must lie within 1 m of it.
        var berth = docked.position + docked.forward * 3;
        berth.y = Ship.transform.position.y;
        Assert.InRange(Vector3.Distance(Ship.transform.position, berth), 0, 1);
        var crew = PlayerShipsManager.instance.GetActiveCrewMembers();
        Assert.Equal(2, crew.Count);
        // Both crew members target someone among the pirates' crew or captain.
        Assert.All(crew, c => Assert.Contains(c.target.itemBase.GetComponent<NpcBehaviour>(), pirates.crewAndCaptain));
    }

    [Fact]
    public void SailorsAreHiredOntoTheShip()
    {
        // On the pier by the sailor for hire, with room for two on the ship.
        ContinueWith(V(9, 1, 107), ItemId.SmallSailboat, p =>
        {
            // 250 gold and room for two crew allow two hires.
            p.Gold = 250;
            p.Ship.Stats.CannonAmount = 2;
            p.Ship.Stats.CrewMaxCapacity = 2;
        });

        Press("<Keyboard>/e");
        Press("<Keyboard>/e");
        Assert.Equal(2, PlayerData.instance.Ship.Data.CrewNumber);
        // Two hires take 250 down to 50, so each costs 100. A third is refused for lack of room.
        Assert.Equal(50, PlayerData.instance.Gold);
        Press("<Keyboard>/e");
        Assert.Equal(2, PlayerData.instance.Ship.Data.CrewNumber);
        Assert.Equal("I don't have enough room for that.", SubTitle());

        // The hired crew stand at their cannons, holding them, their state shown above them.
        var crew = PlayerShipsManager.instance.GetActiveCrewMembers();
        TestGame.Wait(3);
        for (int i = 0; i < 2; i++)
        {
            // After 3 s each hired hand stands at his cannon's hold position with full hand IK
            // weight, able to fight.
            Assert.Equal(PlayerShipsManager.instance.currentShipItem.cannons[i].holdPos.position, crew[i].transform.position);
            Assert.Equal(1, crew[i].behaviour.handIkWeight);
            Assert.True(crew[i].behaviour.referances.crewState.GetHungerPerc() < 100);
            Assert.True(crew[i].IsCrewAbleToFight());
        }
    }

    [Fact]
    public void ARepairPointRepairsTheShip()
    {
        // Beside a broken part of the ship at 10 of 150 health, with the wood and a hammer.
        ContinueWith(V(14.5f, 1, 115), ItemId.SmallSailboat, p =>
        {
            // Health 10 of 150 leaves every hull repair point and the sail repair point active.
            p.Ship.Data.Health = 10;
            p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 10), new ItemData(ItemId.BasicStoneHammer, 1) };
        });
        Assert.All(Ship.refs.shipRepairPoints, point => Assert.True(point.isActive));
        Assert.True(Ship.refs.sailRepairPoint.isActive);

        Press("<Keyboard>/e");
        // The first E opens the repair panel, which needs a stone hammer and 2 wood, shown as
        // 10/2.
        var panel = TestGame.Show("Canvas/HUD/RepairPointManager");
        Assert.Contains("Need : Stone Hammer", panel);
        Assert.Contains("Wood", panel);
        Assert.Contains("10/2", panel);
        // The second E starts a timed repair with the loading bar shown.
        Press("<Keyboard>/e");
        Assert.True(RepairPointManager.instance.IsRepairingRunning());
        Assert.True(GameLoadingBar.instance.IsVisible());
        TestGame.Wait(6);

        // The repair gives 10 + 30 = 40 health, spends 2 wood (10 to 8) and clears the first
        // repair point.
        Assert.Equal(40, PlayerData.instance.Ship.Data.Health);
        Assert.Equal(8, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.False(Ship.refs.shipRepairPoints[0].isActive);
        Assert.False(GameLoadingBar.instance.IsVisible());
    }

    [Fact]
    public void ARepairIsRefusedWithoutItsNeedsAndCancelledByMoving()
    {
        // Too little wood, and the hammer in the bag, not at hand.
        var bag = new List<ItemData>();
        // The bag has nine slots: wood in slot 0, slots 1–7 empty and the hammer in slot 8. Each
        // later ContinueWith starts from the bag as it stands then.
        for (int i = 0; i < 8; i++) bag.Add(new ItemData());
        bag.Add(new ItemData(ItemId.BasicStoneHammer, 1));
        bag[0] = new ItemData(ItemId.Wood, 1);
        ContinueWith(V(14.5f, 1, 115), ItemId.SmallSailboat, p => { p.Ship.Data.Health = 10; p.inventory = bag; });
        Press("<Keyboard>/e");
        Press("<Keyboard>/e");
        Assert.Equal("I don't have all the requirements.", SubTitle());

        bag[0] = new ItemData(ItemId.Wood, 10);
        ContinueWith(V(14.5f, 1, 115), ItemId.SmallSailboat, p => { p.Ship.Data.Health = 10; p.inventory = bag; });
        Press("<Keyboard>/e");
        Press("<Keyboard>/e");
        // With 10 wood the hammer in slot 8 is still refused. Moved to slot 1 below, it is
        // accepted.
        Assert.Equal("I need a hammer.", SubTitle());

        bag[1] = bag[8];
        bag[8] = new ItemData();
        ContinueWith(V(14.5f, 1, 115), ItemId.SmallSailboat, p => { p.Ship.Data.Health = 10; p.inventory = bag; });
        Press("<Keyboard>/e");
        Press("<Keyboard>/e");
        Assert.True(RepairPointManager.instance.IsRepairingRunning());
        // S for 0.3 s cancels the repair, and health stays at 10.
        Press("<Keyboard>/s", 0.3f);
        Assert.False(RepairPointManager.instance.IsRepairingRunning());
        TestGame.Wait(6);
        Assert.Equal(10, PlayerData.instance.Ship.Data.Health);
    }

    [Fact]
    public void ARepairPointRepairsTheRaft()
    {
        // On the raft, worn to half; its repair costs half its building.
        TestGame.Continue(p =>
        {
            // The player stands on the raft, saved at life 50, with hammer, wood and branches.
            p.Position = Converter.ToVector3Data(V(-9.5f, 0.6f, 106.9f));
            p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 10), new ItemData(ItemId.Branch, 5), new ItemData(ItemId.BasicStoneHammer, 1) };
            SaveTheRaft(50);
        });
        TestGame.Wait(1);
        var raft = Object.FindObjectOfType<Raft>();

        Press("<Keyboard>/e");
        var panel = TestGame.Show("Canvas/HUD/RepairPointManager");
        Assert.Contains("10/5", panel);
        Assert.Contains("5/2", panel);
        Press("<Keyboard>/e");
        TestGame.Wait(6);

        // The repair brings the raft to 100 and spends 5 wood and 2 branches.
        Assert.Equal(100, raft.GetComponent<ItemBase>().item.CurrentLifeTime);
        Assert.Equal(5, Inventory.instance.GetTotalAmountOf(ItemId.Wood));
        Assert.Equal(3, Inventory.instance.GetTotalAmountOf(ItemId.Branch));
    }

    [Fact]
    public void TheShipIsUpgradedAtTheMerchant()
    {
        // On the pier before the ship merchant, at level 15 and on the quest that brings cannons,
        // with gold and wood for two upgrades, in nine stacks: his shop has a row for each.
        ContinueWith(V(10, 1, 103), ItemId.SmallSailboat, p =>
        {
            p.Level = 15;
            p.Gold = 160;
            p.ActiveQuestIds.Add(QuestId.Quest23);
            // The nine stacks of 2 make 18 wood. The shop's ninth row, Player8, shows the last
            // stack.
            for (int i = 0; i < 9; i++) p.inventory.Add(new ItemData(ItemId.Wood, 2));
        });
        Press("<Keyboard>/e");
        Assert.True(ShipTradeManager.instance.IsVisible());
        Assert.Contains("sprite Wood", TestGame.Show("Canvas/HUD/ShipPanelsManager/ShipTradeManager/panel/Player8"));
        // The Upgrade tab replaces the trade panel with the upgrade panel.
        TestGame.Click("Canvas/HUD/ShipPanelsManager/Tabs/UpgradeTab");
        Assert.True(ShipUpgradePanel.instance.IsVisible());
        Assert.False(ShipTradeManager.instance.IsVisible());

        // The row shows what the next level of the sails needs and gives.
        Hover("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/ShipSpeed");
        var info = TestGame.Show("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/ShipUpgradeInfoPanel");
        Assert.Contains("Benefit : +1 Speed", info);
        // The next sails level needs 8 of the 18 wood and 60 of the 160 gold, and it gives speed 8
        // at level 1.
        Assert.Contains("18/8", info);
        Assert.Contains("160/60", info);
        Press("<Mouse>/leftButton");
        Assert.Equal(8, PlayerData.instance.Ship.Stats.ShipSpeed);
        Assert.Equal(1, PlayerData.instance.Ship.Levels.ShipSpeed);
        Assert.Contains("Speed: <color=#FFFFFF>8</color>", TestGame.Show("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/shipPropsText"));

        // Two cannons, mounted at once.
        Assert.All(PlayerShipsManager.instance.currentShipItem.cannons, c => Assert.False(c.gameObject.activeSelf));
        // The cannon upgrade takes the remaining 100 gold and shows every cannon at once.
        Click("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/CannonAmount", "<Mouse>/leftButton");
        Assert.Equal(2, PlayerData.instance.Ship.Stats.CannonAmount);
        Assert.All(PlayerShipsManager.instance.currentShipItem.cannons, c => Assert.True(c.gameObject.activeSelf));
        Assert.Equal(0, PlayerData.instance.Gold);

        // The next level is refused, short of gold and wood.
        Click("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/ShipSpeed", "<Mouse>/leftButton");
        Assert.Equal(8, PlayerData.instance.Ship.Stats.ShipSpeed);
        Assert.Equal("I don't have all the requirements.", SubTitle());
    }

    [Fact]
    public void TheMerchantSellsTheNextShip()
    {
        // Every upgrade of the small sailboat done, with the wood and gold the big warship costs.
        ContinueWith(V(10, 1, 103), ItemId.SmallSailboat, p =>
        {
            p.Level = 15;
            p.Gold = 500;
            var l = p.Ship.Levels;
            // Every level is set to 2. With 500 gold and 60 wood the merchant offers the next
            // ship.
            l.ShipDurability = l.ShipSpeed = l.ShipMaxStorage = l.CannonDamage = l.CannonRange = l.CannonAmount = l.CrewMeleePower = l.CrewWeaponPower = l.CrewMaxCapacity = 2;
            p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 20), new ItemData(ItemId.Wood, 20), new ItemData(ItemId.Wood, 20) };
        });
        var small = Ship;
        Press("<Keyboard>/e");
        TestGame.Click("Canvas/HUD/ShipPanelsManager/Tabs/UpgradeTab");
        Assert.Contains("Next ship", TestGame.Show("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/txtNextShipWarning"), System.StringComparison.OrdinalIgnoreCase);
        Hover("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/NextShip/NextShip");
        Press("<Mouse>/leftButton");

        // The purchase makes the big warship current at the small boat's place, hides the old one,
        // takes all the gold and resets the levels to 0.
        Assert.Equal(ItemId.BigWarShip, PlayerData.instance.Ship.ShipId);
        Assert.True(Ship.gameObject.activeInHierarchy);
        Assert.False(small.gameObject.activeInHierarchy);
        Assert.Equal(small.transform.position, Ship.transform.position);
        Assert.Equal(0, PlayerData.instance.Gold);
        Assert.Equal(0, PlayerData.instance.Ship.Levels.ShipSpeed);
    }

    // ---- helpers: what a player does by eye ----

    static void Hover(string path)
    {
        // The 0.2 s wait after moving the pointer lets hover panels show before they are read or
        // clicked.
        Script.Execute("hover " + path);
        TestGame.Wait(0.2f);
    }

    /// <summary>
    /// Hover then Press, so a click takes 0.2 + 0.1 + 0.1 = 0.4 s.
    /// </summary>
    static void Click(string path, string button)
    {
        Hover(path);
        Press(button);
    }

    /// <summary>
    /// The subtitle's text object is private to SubTitleManager, so it is read through Field.
    /// </summary>
    static string SubTitle() => ((TMPro.TextMeshProUGUI)Field(SubTitleManager.instance, "textObj")).text;

    /// <summary>
    /// This reads a public or non-public instance field of the object's runtime type by name. If
    /// the name is missing, GetField returns null and the call throws.
    /// </summary>
    static object Field(object o, string f) => o.GetType().GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);

    /// <summary>
    /// The ball is found by its name, "&lt;cannon&gt;Ball", for example "SmallSailboatCannon0Ball".
    /// It is null when no such ball exists.
    /// </summary>
    static CannonBallItem Ball(string cannon) => System.Array.Find(Object.FindObjectsOfType<CannonBallItem>(), b => b.name == cannon + "Ball");

    /// <summary>Turns the camera with the mouse until it looks at the target; at the wheel, until the
    /// broadside's arc comes down on it.</summary>
    static void AimAt(Vector3 target)
    {
        // Four rounds of correction are made. Each sends a mouse delta for one frame and then
        // zeroes it for another.
        for (int i = 0; i < 4; i++)
        {
            var to = target - Player.instance.transform.position;
            var forward = CameraController.forward;
            // Atan2(x, z) gives compass angles with +Z at 0 and +X at 90. A camera looking along
            // +Z at a target on +X gives yaw 90, sent as a delta of 180.
            float yaw = Mathf.DeltaAngle(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg), pitch = 0;
            if (Player.instance.isShipAiming)
            {
                var refs = Ship.refs;
                // The trajectory point is taken on the side the target lies on, and the launch
                // velocity is its forward direction times the cannon range.
                var point = Vector3.Dot(to, refs.rightTrajectoryPoint.position - refs.leftTrajectoryPoint.position) > 0 ? refs.rightTrajectoryPoint : refs.leftTrajectoryPoint;
                var v = point.forward * PlayerData.instance.Ship.Stats.CannonRange;
                var aim = target - point.position;
                yaw = Mathf.DeltaAngle(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, Mathf.Atan2(aim.x, aim.z) * Mathf.Rad2Deg);
                // t is the fall time from the point's height to y 0: t = (vy + √(vy² + 2gh)) / g.
                // Horizontal speed times t is the predicted reach.
                float g = -Physics.gravity.y, t = (v.y + Mathf.Sqrt(v.y * v.y + 2 * g * point.position.y)) / g;
                // The reach minus the target's distance, clamped to ±10, is sent as a negative
                // vertical delta, so a ball falling long lowers the aim.
                pitch = Mathf.Clamp(new Vector2(v.x, v.z).magnitude * t - new Vector2(aim.x, aim.z).magnitude, -10, 10);
            }
            Script.Execute(System.FormattableString.Invariant($"value <Mouse>/delta {yaw * 2} {-pitch}"));
            Host.Frame();
            Script.Execute("value <Mouse>/delta 0 0");
            Host.Frame();
        }
    }

    /// <summary>Holds the aim at the pirate ship, leading it, and fires each broadside that is ready
    /// while it is abeam and in reach, until done.</summary>
    static void Broadsides(System.Func<bool> done, float seconds)
    {
        var pirates = Object.FindObjectOfType<NpcShipController>();
        var last = pirates.transform.position;
        Script.Execute("press <Mouse>/rightButton");
        // The loop runs in 0.5 s steps for the given seconds or until done is true, holding the
        // aim button throughout.
        for (float t = 0; t < seconds && !done(); t += 0.5f)
        {
            TestGame.Wait(0.5f);
            var to = pirates.transform.position - Ship.transform.position;
            // The lead is the pirates' movement over the step times 2 (per second) times distance
            // / 15. For example, 1 m moved at 30 m leads by 1 × 2 × 30 / 15 = 4 m.
            AimAt(pirates.transform.position + (pirates.transform.position - last) * 2 * to.magnitude / 15);
            last = pirates.transform.position;
            float abeam = Vector3.Dot(Ship.transform.right, to.normalized);
            // A side fires only when the target is within about 41° of its beam (|dot| > 0.75),
            // that side's wait is complete (exactly 1), and the distance is between 12 and 30 m.
            if ((abeam > 0.75f ? Ship.rightCannonWaitTimePerc : abeam < -0.75f ? Ship.leftCannonWaitTimePerc : 0) == 1 && to.magnitude > 12 && to.magnitude < 30)
                Press("<Mouse>/leftButton", 0.05f);
        }
        Script.Execute("release <Mouse>/rightButton");
    }

    /// <summary>At the wheel: A or D turns the bow to the point, the sails open and carry the ship on,
    /// and they close and S brakes in time to stop within the distance of it.</summary>
    static void SailTo(System.Func<Vector3> point, float within)
    {
        // Up to 40 touches bring the bow within 10° of the point before the sails open.
        for (int i = 0; i < 40 && Mathf.Abs(Bearing(point() - Ship.transform.position)) > 10; i++) TurnTo(point() - Ship.transform.position);
        Press("<Keyboard>/leftCtrl");
        // The run stops at the given distance plus speed² / 8, the distance covered braking at 4
        // m/s². At speed 4 that adds 16 / 8 = 2 m.
        for (int i = 0; i < 100 && Vector3.Distance(Ship.transform.position, point()) > within + Ship.GetSpeed() * Ship.GetSpeed() / 8; i++)
        {
            TurnTo(point() - Ship.transform.position);
            // Near it, slowly: too fast, a touch would damage both ships.
            if (Vector3.Distance(Ship.transform.position, point()) < 25)
            {
                // Within 25 m the masts are toggled whenever their state matches "faster than 3":
                // open and fast closes them, closed and slow opens them. A 0.3 s brake is added
                // above 3.
                if (Ship.isMastsOpen == Ship.GetSpeed() > 3) Press("<Keyboard>/leftCtrl");
                if (Ship.GetSpeed() > 3) Press("<Keyboard>/s", 0.3f);
            }
        }
        // With the sails in, S is held for up to 600 frames until the speed reaches 0.
        if (Ship.isMastsOpen) Press("<Keyboard>/leftCtrl");
        Script.Execute("press <Keyboard>/s");
        for (int i = 0; i < 600 && Ship.GetSpeed() > 0; i++) Host.Frame();
        Script.Execute("release <Keyboard>/s");
    }

    /// <summary>The angle from the ship's heading to the direction, right positive.</summary>
    static float Bearing(Vector3 direction)
    {
        var forward = Ship.transform.forward;
        // For a heading of +Z, a direction of +X gives +90, so it lies to the right. DeltaAngle
        // keeps the result between -180 and 180.
        return Mathf.DeltaAngle(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);
    }

    /// <summary>A touch of A or D toward the heading, or a moment's wait when already on it.</summary>
    static void TurnTo(Vector3 direction)
    {
        float angle = Bearing(direction);
        // Within 5° nothing is pressed. Either way a call takes 0.5 s: a 0.4 s touch plus Press's
        // 0.1 s, or a plain 0.5 s wait.
        if (Mathf.Abs(angle) > 5) Press(angle > 0 ? "<Keyboard>/d" : "<Keyboard>/a", 0.4f);
        else TestGame.Wait(0.5f);
    }
}
