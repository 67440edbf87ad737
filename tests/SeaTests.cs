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

    /// <summary>Turns the camera with the mouse until it looks at the target.</summary>
    static void AimAt(Vector3 target)
    {
        for (int i = 0; i < 4; i++)
        {
            var to = target - CameraController.position;
            var fwd = CameraController.forward;
            float angle = Mathf.DeltaAngle(Mathf.Atan2(fwd.x, fwd.z) * Mathf.Rad2Deg, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
            Script.Execute(System.FormattableString.Invariant($"value <Mouse>/delta {angle} 0"));
            Host.Frame();
            Script.Execute("value <Mouse>/delta 0 0");
            Host.Frame();
        }
        Log.Print("aim " + CameraController.forward + " to " + (target - CameraController.position).normalized);
    }

    [Fact]
    public void TheEnemyShipIsSunk()
    {
        try
        {
            TestGame.Continue(p =>
            {
                p.Position = Converter.ToVector3Data(new Vector3(0, 1, 263));
                p.Ship.ShipId = ItemId.BigWarShip;
                p.Ship.Data.Position = Converter.ToVector3Data(new Vector3(0, 0, 270));
                p.Ship.Data.Rotation = Converter.ToQuaternionData(Quaternion.identity);
                p.Ship.Stats.CannonAmount = 4;
                p.Ship.Stats.CrewMaxCapacity = 4;
                p.Ship.Data.CrewNumber = 4;
                p.Ship.Data.Inventory = new List<ItemData> { new ItemData(ItemId.CannonBall, 20) };
            });
            TestGame.Wait(1);
            var ship = PlayerShipsManager.instance.currentShipController;
            var enemy = Object.FindObjectOfType<NpcShipController>();
            Press("<Keyboard>/e");
            TestGame.Wait(1);
            Log.Print("driving " + Player.instance.drivingVehicleType + " cam " + CameraController.forward);
            AimAt(ship.transform.position + ship.transform.right * 10);
            Log.Print("cam " + CameraController.forward);
            Script.Execute("press <Mouse>/rightButton");
            for (int i = 0; i < 120; i++)
            {
                TestGame.Wait(0.5f);
                AimAt(enemy.transform.position);
                if (ship.rightCannonWaitTimePerc == 1 || ship.leftCannonWaitTimePerc == 1)
                {
                    Press("<Mouse>/leftButton", 0.05f);
                    Log.Print("fire at " + enemy.transform.position + " d " + Vector3.Distance(enemy.transform.position, ship.transform.position) + " eh " + enemy.GetCurrentHealth() + " h " + PlayerData.instance.Ship.Data.Health + " balls " + PlayerData.instance.Ship.GetAmountOfItem(ItemId.CannonBall));
                }
                if (enemy.GetCurrentHealth() <= 0) break;
                foreach (var b in Object.FindObjectsOfType<CannonBallItem>()) if (b.name.StartsWith("Big") && ((Collider)F(b, "col")).enabled) Log.Print("ball " + b.name + " " + b.transform.position + " v " + ((Rigidbody)F(b, "rb")).velocity);
            }
            Log.Print("end eh " + enemy.GetCurrentHealth() + " h " + PlayerData.instance.Ship.Data.Health);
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
}
