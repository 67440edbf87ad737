using System.Collections.Generic;
using Common;
using Models;
using StandIn;
using UnityEngine;
using Xunit;

public class SeaTests
{
    static void Dump(string name) => System.IO.File.WriteAllLines("/tmp/sea-" + name + ".txt", Log.Lines);

    static object F(object o, string f) => o.GetType().GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);

    static void Press(string key, float seconds = 0.1f)
    {
        Script.Execute("press " + key);
        TestGame.Wait(seconds);
        Script.Execute("release " + key);
        TestGame.Wait(0.1f);
    }

    [Fact]
    public void TheRaftIsBuiltBoardedPaddledAndLeft()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(-10, 1, 99.5f));
                p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 10), new ItemData(ItemId.Branch, 5) };
            });
            TestGame.Wait(1);
            var raft = Object.FindObjectOfType<Raft>();
            Press("<Keyboard>/e");
            Assert.True(BuildingManager.instance.IsVisible());
            Press("<Keyboard>/e");
            TestGame.Wait(6);
            Assert.True(raft.GetComponent<ItemBase>().isBuilded);
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Assert.Equal(VehicleType.Raft, Player.instance.drivingVehicleType);
            Press("<Keyboard>/w", 3);
            Assert.True(raft.transform.position.z > 104);
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Assert.Equal(VehicleType.None, Player.instance.drivingVehicleType);
        }
        finally { Dump("raft"); }
    }

    [Fact]
    public void TheShipIsSteeredUnderSailAndLeft()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(16, 1, 110));
                p.Ship.ShipId = ItemId.SmallSailboat;
            });
            TestGame.Wait(1);
            var ship = PlayerShipsManager.instance.currentShipController;
            Log.Print("player " + Player.instance.transform.position + " ship " + ship.transform.position + " parent " + Player.instance.transform.parent?.name + " inShip " + Player.instance.isInOurShip);
            Press("<Keyboard>/e");
            TestGame.Wait(2);
            Log.Print("player " + Player.instance.transform.position + " driving " + Player.instance.drivingVehicleType);
            Assert.Equal(VehicleType.Ship, Player.instance.drivingVehicleType);
            Log.Print($"vis {GameLoadingBar.instance.IsVisible()} {PanelsManager.instance.IsVisible()} {BuildingPlacer.instance.IsVisible()} {BuildingManager.instance.IsVisible()} {RepairPointManager.instance.IsVisible()}");
            Press("<Keyboard>/leftCtrl");
            Assert.True(ship.isMastsOpen);
            TestGame.Wait(3);
            Log.Print("speed " + ship.GetSpeed() + " info " + ship.refs.itemBase.item.SpecialInfo + " pos " + ship.transform.position);
            Script.Execute("value <Mouse>/scroll 0 1");
            TestGame.Wait(0.5f);
            Script.Execute("value <Mouse>/scroll 0 0");
            TestGame.Wait(1);
            Log.Print("speed " + ship.GetSpeed() + " info " + ship.refs.itemBase.item.SpecialInfo + " pos " + ship.transform.position);
            Press("<Keyboard>/d", 2);
            Log.Print("speed " + ship.GetSpeed() + " info " + ship.refs.itemBase.item.SpecialInfo + " pos " + ship.transform.position + " rot " + ship.transform.eulerAngles);
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Assert.Equal(VehicleType.None, Player.instance.drivingVehicleType);
        }
        finally { Dump("ship"); }
    }

    [Fact]
    public void TheCrewFiresABroadside()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(16, 1, 110));
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.Ship.Stats.CannonAmount = 2;
                p.Ship.Stats.CrewMaxCapacity = 2;
                p.Ship.Data.CrewNumber = 2;
                p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 5) };
            });
            TestGame.Wait(1);
            var ship = PlayerShipsManager.instance.currentShipController;
            Press("<Keyboard>/e");
            TestGame.Wait(5);
            Log.Print("driving " + Player.instance.drivingVehicleType + " cam " + CameraController.forward + " crew " + string.Join(",", PlayerShipsManager.instance.currentShipItem.crewMembers.ConvertAll(c => c.gameObject.activeInHierarchy + "/" + c.behaviour.handIkWeight + "/" + c.IsCrewAbleToFight() + "/" + c.transform.position)));
            Log.Print("cannons " + string.Join(",", PlayerShipsManager.instance.currentShipItem.cannons.ConvertAll(c => c.gameObject.activeInHierarchy + "/" + c.side)));
            Script.Execute("press <Mouse>/rightButton");
            TestGame.Wait(0.5f);
            Log.Print("aiming " + Player.instance.isShipAiming + " line " + TrajectoryManager.instance.GetType());
            Press("<Mouse>/leftButton");
            TestGame.Wait(1);
            Script.Execute("release <Mouse>/rightButton");
            Log.Print("balls " + PlayerData.instance.Ship.GetAmountOfItem(ItemId.CannonBall));
            TestGame.Wait(3);
        }
        finally { Dump("cannons"); }
    }

    [Fact]
    public void TheEnemyShipAttacks()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(0, 1, 268));
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.Ship.Data.Position = Converter.ToVector3Data(new Vector3(0, 0, 270));
                p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.identity);
            });
            TestGame.Wait(1);
            var ship = PlayerShipsManager.instance.currentShipController;
            var enemy = Object.FindObjectOfType<NpcShipController>();
            Log.Print("player " + Player.instance.transform.position + " ship " + ship.transform.position + " inShip " + Player.instance.isInOurShip + " enemy " + enemy.transform.position);
            Press("<Keyboard>/e");
            var balls = enemy.GetComponentsInChildren<CannonBallItem>();
            for (int i = 0; i < 300; i++)
            {
                TestGame.Wait(0.1f);
                foreach (var b in balls) if (((Rigidbody)F(b, "rb")).velocity != Vector3.zero) Log.Print("ball " + b.transform.position + " v " + ((Rigidbody)F(b, "rb")).velocity + " " + ((Collider)F(b, "col")).enabled + " k " + ((Rigidbody)F(b, "rb")).isKinematic + " eh " + enemy.GetCurrentHealth());
                Log.Print("health " + PlayerData.instance.Ship.Data.Health + " enemy " + enemy.transform.position + " " + enemy.isCombating + " d " + Vector3.Distance(enemy.transform.position, ship.transform.position) + " " + F(enemy, "isFoundWay") + " " + F(enemy, "isTempDestinationActive") + " " + F(enemy, "sailingSpeed") + " " + F(enemy, "isLoaded") + " fl " + F(enemy, "floater"));
            }
        }
        finally { Dump("enemy"); }
    }

    /// <summary>Turns the camera with the mouse until it looks at the target; at the wheel, also up
    /// or down until the broadside's arc comes down at the target.</summary>
    static void AimAt(Vector3 target)
    {
        for (int i = 0; i < 4; i++)
        {
            var to = target - Player.instance.transform.position;
            var fwd = CameraController.forward;
            float angle = Mathf.DeltaAngle(Mathf.Atan2(fwd.x, fwd.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
            float pitch = 0;
            if (Player.instance.isShipAiming)
            {
                var refs = PlayerShipsManager.instance.currentShipController.refs;
                var point = Vector3.Dot(to, refs.rightTrajectoryPoint.position - refs.leftTrajectoryPoint.position) > 0 ? refs.rightTrajectoryPoint : refs.leftTrajectoryPoint;
                var v = point.forward * PlayerData.instance.Ship.Stats.CannonRange;
                var aim = target - point.position;
                angle = Mathf.DeltaAngle(Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, Mathf.Atan2(aim.x, aim.z) * Mathf.Rad2Deg);
                float g = -Physics.gravity.y, t = (v.y + Mathf.Sqrt(v.y * v.y + 2 * g * point.position.y)) / g;
                var reach = new Vector2(v.x, v.z).magnitude * t;
                var want = new Vector2(target.x - point.position.x, target.z - point.position.z).magnitude;
                pitch = Mathf.Clamp(reach - want, -10, 10);
            }
            Script.Execute(System.FormattableString.Invariant($"value <Mouse>/delta {angle * 2} {-pitch}"));
            Host.Frame();
            Script.Execute("value <Mouse>/delta 0 0");
            Host.Frame();
        }
    }

    /// <summary>At the wheel of the big warship, with its crew at the cannons and cannonballs in
    /// the hold, a little south of the pirate ship's patrol.</summary>
    static void AtTheWheelNearThePirates()
    {
        TestGame.Continue(p =>
        {
            p.Position = Converter.ToVector3Data(new Vector3(0, 1, 288));
            p.Ship.ShipId = ItemId.BigWarShip;
            p.Ship.Data.Position = Converter.ToVector3Data(new Vector3(0, 0, 295));
            p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.identity);
            p.Ship.Stats.CannonAmount = 4;
            p.Ship.Stats.CannonDamage = 30;
            p.Ship.Stats.CrewMaxCapacity = 4;
            p.Ship.Data.CrewNumber = 4;
            p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 20), new ItemData(ItemId.CannonBall, 20) };
        });
        TestGame.Wait(1);
        Press("<Keyboard>/e");
        TestGame.Wait(1);
    }

    /// <summary>Holds the aim and fires each broadside that is ready while the target is abeam and in
    /// reach, until done.</summary>
    static void Broadsides(System.Func<bool> done, float seconds)
    {
        var ship = PlayerShipsManager.instance.currentShipController;
        var enemy = Object.FindObjectOfType<NpcShipController>();
        var last = enemy.transform.position;
        Script.Execute("press <Mouse>/rightButton");
        for (float t = 0; t < seconds && !done(); t += 0.5f)
        {
            TestGame.Wait(0.5f);
            // Leads the target by the ball's flight.
            var to = enemy.transform.position - ship.transform.position;
            AimAt(enemy.transform.position + (enemy.transform.position - last) * 2 * to.magnitude / 15);
            last = enemy.transform.position;
            bool abeam = Mathf.Abs(Vector3.Dot(ship.transform.right, to.normalized)) > 0.75f;
            if ((ship.rightCannonWaitTimePerc == 1 || ship.leftCannonWaitTimePerc == 1) && to.magnitude < 30 && abeam)
                Press("<Mouse>/leftButton", 0.05f);
        }
        Script.Execute("release <Mouse>/rightButton");
    }

    /// <summary>At the wheel: the sails open and A or D turns the bow to the point, until the ship is
    /// within the distance; then the sails close and S brakes.</summary>
    static void SailTo(Transform point, float within)
    {
        var ship = PlayerShipsManager.instance.currentShipController;
        Press("<Keyboard>/leftCtrl");
        for (int i = 0; i < 200 && Vector3.Distance(ship.transform.position, point.position) > within; i++)
        {
            TurnTo(point.position - ship.transform.position, 0.1f);
            if (i % 10 == 0) Log.Print("sail " + ship.isMastsOpen + " speed " + ship.GetSpeed() + " pos " + ship.transform.position + " rot " + ship.transform.eulerAngles + " info " + ship.refs.itemBase.item.SpecialInfo);
        }
        Press("<Keyboard>/leftCtrl");
        for (int i = 0; i < 50 && ship.GetSpeed() > 0; i++) Press("<Keyboard>/s");
    }

    static void TurnTo(Vector3 direction, float seconds)
    {
        var forward = PlayerShipsManager.instance.currentShipController.transform.forward;
        float angle = Mathf.DeltaAngle(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);
        if (Mathf.Abs(angle) > 5) Press(angle > 0 ? "<Keyboard>/d" : "<Keyboard>/a", seconds);
        else TestGame.Wait(seconds);
    }

    [Fact]
    public void TheEnemyShipIsSunk()
    {
        try
        {
            AtTheWheelNearThePirates();
            var ship = PlayerShipsManager.instance.currentShipController;
            var enemy = Object.FindObjectOfType<NpcShipController>();
            Broadsides(() => enemy.isSailsBroken, 60);
            Log.Print("broken " + enemy.isSailsBroken + " eh " + enemy.GetCurrentHealth() + " h " + PlayerData.instance.Ship.Data.Health + " t " + Time.time + " d " + Vector3.Distance(enemy.transform.position, ship.transform.position));
            TestGame.Wait(6);
            SailTo(enemy.transform, 22);
            for (int i = 0; i < 20; i++) TurnTo(Vector3.Cross(Vector3.up, enemy.transform.position - ship.transform.position), 0.2f);
            Log.Print("at " + ship.transform.position + " d " + Vector3.Distance(enemy.transform.position, ship.transform.position) + " t " + Time.time);
            Broadsides(() => enemy.GetCurrentHealth() <= 0, 30);
            Log.Print("end eh " + enemy.GetCurrentHealth() + " h " + PlayerData.instance.Ship.Data.Health + " sunk " + PlayerData.instance.DestroyedShipNumber + " t " + Time.time);
            TestGame.Wait(14);
            var barrel = System.Array.Find(Object.FindObjectsOfType<ItemBase>(), b => b.name.StartsWith("SunkShipItemBarrel"));
            Log.Print("barrel " + barrel?.transform.position + " items " + (barrel == null ? "" : string.Join(",", barrel.DropItemList.ConvertAll(x => x.Id + "x" + x.Amount))));
        }
        finally { Dump("sink"); }
    }

    [Fact]
    public void ACannonIsMannedByHand()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(16.5f, 1, 114.5f));
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.Ship.Stats.CannonAmount = 2;
                p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 5) };
            });
            TestGame.Wait(1);
            Log.Print("target " + InteractionPointer.instace.GetType() + " " + PlayerInteractionManager.instance.activeObject?.name);
            Press("<Keyboard>/e");
            TestGame.Wait(2);
            Log.Print("driving " + Player.instance.drivingVehicleType + " action " + Player.instance.actionType + " ability " + Player.instance.tps.ActiveAbility + " pos " + Player.instance.transform.position);
            Script.Execute("press <Mouse>/rightButton");
            TestGame.Wait(0.5f);
            Log.Print("aiming " + Player.instance.isCannonAiming);
            Press("<Keyboard>/f");
            TestGame.Wait(6);
            Log.Print("balls " + PlayerData.instance.Ship.GetAmountOfItem(ItemId.CannonBall));
            Press("<Mouse>/leftButton");
            TestGame.Wait(0.2f);
            var ball = System.Array.Find(Object.FindObjectsOfType<CannonBallItem>(), b => b.name == "SmallSailboatCannon0Ball");
            Log.Print("ball " + ball.transform.position);
            Script.Execute("release <Mouse>/rightButton");
            for (int i = 0; i < 30; i++) { TestGame.Wait(0.1f); Log.Print("ball " + ball.transform.position + " " + ((Collider)F(ball, "col")).enabled); }
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Log.Print("driving " + Player.instance.drivingVehicleType + " action " + Player.instance.actionType);
        }
        finally { Dump("manual"); }
    }

    [Fact]
    public void ARepairPointRepairsTheShip()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(14.5f, 1, 115));
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.Ship.Data.Health = 10;
                p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 10), new ItemData(ItemId.BasicStoneHammer, 1) };
            });
            TestGame.Wait(1);
            var ship = PlayerShipsManager.instance.currentShipController;
            Log.Print("points " + string.Join(",", ship.refs.shipRepairPoints.ConvertAll(r => r.isActive)) + " sail " + ship.refs.sailRepairPoint.isActive + " target " + PlayerInteractionManager.instance.activeObject?.name);
            Press("<Keyboard>/e");
            Log.Print(TestGame.Show("Canvas/HUD/RepairPointManager"));
            Press("<Keyboard>/e");
            Log.Print("running " + RepairPointManager.instance.IsRepairingRunning() + " bar " + GameLoadingBar.instance.IsVisible());
            TestGame.Wait(6);
            Log.Print("health " + PlayerData.instance.Ship.Data.Health + " wood " + Inventory.instance.GetTotalAmountOf(ItemId.Wood));
            Log.Print("points " + string.Join(",", ship.refs.shipRepairPoints.ConvertAll(r => r.isActive)));
        }
        finally { Dump("repair"); }
    }

    [Fact]
    public void TheShipIsUpgradedAtTheMerchant()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(10, 1, 103));
                p.Level = 15;
                p.Gold = 100;
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 10) };
            });
            TestGame.Wait(1);
            Log.Print("target " + PlayerInteractionManager.instance.activeObject?.name);
            Press("<Keyboard>/e");
            Log.Print("panels " + ShipPanelsManager.instance.IsVisible() + " trade " + ShipTradeManager.instance.IsVisible() + " cursor " + CursorController.instance.IsVisible());
            TestGame.Click("Canvas/HUD/ShipPanelsManager/Tabs/UpgradeTab");
            Log.Print("upgrade " + ShipUpgradePanel.instance.IsVisible());
            Script.Execute("hover Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/ShipSpeed");
            TestGame.Wait(0.2f);
            Log.Print(TestGame.Show("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel"));
            Press("<Mouse>/leftButton");
            Log.Print("speed " + PlayerData.instance.Ship.Stats.ShipSpeed + " gold " + PlayerData.instance.Gold + " wood " + Inventory.instance.GetTotalAmountOf(ItemId.Wood));
            Press("<Mouse>/leftButton");
            Log.Print("speed " + PlayerData.instance.Ship.Stats.ShipSpeed + " gold " + PlayerData.instance.Gold + " wood " + Inventory.instance.GetTotalAmountOf(ItemId.Wood));
            Log.Print(TestGame.Show("Canvas/HUD/SubTitleManager"));
        }
        finally { Dump("upgrade"); }
    }

    [Fact]
    public void TheMerchantSellsTheNextShip()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(10, 1, 103));
                p.Level = 15;
                p.Gold = 500;
                p.Ship.ShipId = ItemId.SmallSailboat;
                var l = p.Ship.Levels;
                l.ShipDurability = l.ShipSpeed = l.ShipMaxStorage = l.CannonDamage = l.CannonRange = l.CannonAmount = l.CrewMeleePower = l.CrewWeaponPower = l.CrewMaxCapacity = 2;
                p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 20), new ItemData(ItemId.Wood, 20), new ItemData(ItemId.Wood, 20) };
            });
            TestGame.Wait(1);
            Press("<Keyboard>/e");
            TestGame.Click("Canvas/HUD/ShipPanelsManager/Tabs/UpgradeTab");
            Script.Execute("hover Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/NextShip/NextShip");
            TestGame.Wait(0.2f);
            Log.Print(TestGame.Show("Canvas/HUD/ShipPanelsManager/ShipUpgradePanel/ShipUpgradeInfoPanel"));
            Press("<Mouse>/leftButton");
            Log.Print("ship " + PlayerData.instance.Ship.ShipId + " active " + PlayerShipsManager.instance.currentShipTrans.name + " " + PlayerShipsManager.instance.currentShipTrans.gameObject.activeInHierarchy + " gold " + PlayerData.instance.Gold);
        }
        finally { Dump("nextship"); }
    }

    [Fact]
    public void TheHoldKeepsItsCargoAcrossTheSea()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(347.8f, 1, 0));
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.Ship.Data.Position = Converter.ToVector3Data(new Vector3(345, 0, 0));
                p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 90, 0));
                p.inventory = new List<ItemData> { new ItemData(ItemId.Wood, 5) };
            });
            TestGame.Wait(1);
            Log.Print("target " + PlayerInteractionManager.instance.activeObject?.name + " player " + Player.instance.transform.position);
            Press("<Keyboard>/e");
            Log.Print("storage " + StorageBoxManager.instance.IsVisible());
            Script.Execute("hover Canvas/HUD/StorageBoxManager/panel/Player0");
            TestGame.Wait(0.1f);
            Press("<Mouse>/rightButton");
            Log.Print("hold " + PlayerData.instance.Ship.GetAmountOfItem(ItemId.Wood) + " inv " + Inventory.instance.GetTotalAmountOf(ItemId.Wood));
            Script.Execute("hover Canvas/HUD/StorageBoxManager/panel/Storage0");
            TestGame.Wait(0.1f);
            Press("<Mouse>/leftButton");
            Log.Print("hold " + PlayerData.instance.Ship.GetAmountOfItem(ItemId.Wood) + " inv " + Inventory.instance.GetTotalAmountOf(ItemId.Wood));
            Press("<Keyboard>/escape");
            Log.Print("storage " + StorageBoxManager.instance.IsVisible() + " target " + PlayerInteractionManager.instance.activeObject?.name);
            var ship = PlayerShipsManager.instance.currentShipController;
            AimAt(ship.refs.info.transform.position);
            Press("<Keyboard>/w", 1.2f);
            TestGame.Wait(0.5f);
            Log.Print("target " + PlayerInteractionManager.instance.activeObject?.name + " player " + Player.instance.transform.position);
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Press("<Keyboard>/leftCtrl");
            for (int i = 0; i < 20 && Player.instance.ActiveZoneManager.zoneId == ZoneId.Zone01; i++) TestGame.Wait(1);
            Log.Print("zone " + Player.instance.ActiveZoneManager.zoneId + " ship " + ship.transform.position + " parent " + ship.transform.parent?.name);
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            TestGame.MainMenu(keepSave: true);
            TestGame.Click("Canvas/MenuHUD/MenuPanel/MainPanel/Continue");
            TestGame.WaitForScene(Keys.Scenes.Base);
            TestGame.Wait(3);
            Log.Print("loaded " + GameManager.instance.isLoaded + " hold " + PlayerData.instance.Ship.GetAmountOfItem(ItemId.Wood) + " ship " + PlayerShipsManager.instance.currentShipTrans.position + " player " + Player.instance.transform.position + " zone " + Player.instance.ActiveZoneManager?.zoneId);
        }
        finally { Dump("hold"); }
    }

    [Fact]
    public void TheShipHitsTheRockAndSinks()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(40, 1, 179));
                p.Ship.ShipId = ItemId.SmallSailboat;
                p.Ship.Data.Position = Converter.ToVector3Data(new Vector3(40, 0, 175));
                p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.Euler(0, 180, 0));
                p.Ship.Data.Health = 7;
            });
            TestGame.Wait(1);
            var ship = PlayerShipsManager.instance.currentShipController;
            var game = GameManager.instance;
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Press("<Keyboard>/leftCtrl");
            for (int i = 0; i < 30; i++) { TestGame.Wait(1); Log.Print("speed " + ship.GetSpeed() + " pos " + ship.transform.position + " h " + PlayerData.instance.Ship.Data.Health); }
            TestGame.Wait(14);
            Log.Print("game " + (GameManager.instance != game) + " loaded " + GameManager.instance.isLoaded + " h " + PlayerData.instance.Ship.Data.Health + " ship " + PlayerShipsManager.instance.currentShipTrans.position);
        }
        finally { Dump("rock"); }
    }
}
