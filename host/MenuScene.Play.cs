// What a running level needs: the player's control and input on the ship prefab, and
// blank prefabs with the components and tags their code expects — bullets, rockets, the static
// enemies of GalaxySpawner (asteroids 0-14, bugs 15-20, the worm 22, towers 23 and 24, glow field
// 47-49, the rest mines), the ships of EnemyCreator, the items and the explosion effects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static partial class Scenes
{
    // A prefab: a renderer, a box collider (a trigger if asked), a rigidbody that does not fall, the given components.
    static GameObject Body(string name, string tag, bool trigger, params Type[] types)
    {
        var go = Obj(name, null, types.Prepend(typeof(MeshRenderer)).Prepend(typeof(BoxCollider)).Prepend(typeof(Rigidbody)).ToArray());
        if (tag != null) go.tag = tag;
        go.GetComponent<Rigidbody>().useGravity = false;
        go.GetComponent<BoxCollider>().isTrigger = trigger;
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
        return go;
    }
    static GameObject effect;
    // Fills the prefab's empty effect lists (GameObject arrays and lists) with one blank effect, then its other references.
    static GameObject Ready(GameObject go)
    {
        effect ??= Engine.Prefab(Obj("Effect", null, typeof(ParticleSystem)));
        foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            foreach (var f in mb.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (f.FieldType == typeof(GameObject[]) && ((GameObject[])f.GetValue(mb))?.Length is null or 0) f.SetValue(mb, new[] { effect });
                else if (f.FieldType == typeof(List<GameObject>) && ((List<GameObject>)f.GetValue(mb))?.Count is null or 0) f.SetValue(mb, new List<GameObject> { effect });
        SceneFiller.FillTree(go);
        return Engine.Prefab(go);
    }

    static partial void PlayScene(GameManager gm)
    {
        GameObject.Find("PlayerControlInputManager").AddComponent<PlayerInput>();

        // A shot's homing target and owner stay empty in the prefab (a filled Target would steer every shot to it).
        GameObject Shot(string name, string tag, Type type)
        {
            var go = Body(name, tag, true, type);
            foreach (var f in new[] { "Target", "OwnerGo" }) SceneFiller.KeepEmpty.Add((go.GetComponent(type), f));
            return Ready(go);
        }
        var bullet = Shot("Bullet", "PlayerBullet", typeof(BulletController));
        bullet.GetComponent<BulletController>().IsPlayer = true;
        var enemyBullet = Shot("EnemyBullet", "EnemyBullet", typeof(BulletController));
        var rocket = Shot("Rocket", "Rocket", typeof(RocketController));
        var enemyRocket = Shot("EnemyRocket", "RocketEnemy", typeof(RocketController));

        // The player's ship: control and input beside the engine and weapon managers.
        var creator = GameObject.Find("PlayerCreator").GetComponent<PlayerCreator>();
        var player = creator.EmptyPlayerPrefab;
        player.tag = "Player";
        player.GetComponent<Rigidbody>().useGravity = false;
        player.AddComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        player.AddComponent<PlayerInput>();
        var pc = player.AddComponent<PlayerControl>();
        pc.EngineManager = player.GetComponent<EngineManager>();
        pc.WeaponManager = player.GetComponent<WeaponManager>();
        var wm = pc.WeaponManager;
        Arm(wm, bullet, rocket);
        wm.IsPlayer = true;
        // The laser special's beam: a long trigger ahead of the ship (LaserController marks its hits as the player's).
        var laser = Body("LaserPrefab", "PlayerBullet", true, typeof(LaserController));
        laser.GetComponent<BoxCollider>().size = new Vector3(1, 1, 40);
        wm.LaserPrefab = Ready(laser);
        SceneFiller.FillTree(player);
        // Part models are found on the ship by name: the cockpit, the first module.
        foreach (var part in creator.Cockpits) part.Part.name = "Cockpit" + part.ID;
        foreach (var part in creator.Bodies) part.Part.name = "Module0-" + part.ID;
        // A gun's muzzle is the particle system in its model (the gatling and the body's rocket launchers 901/902 read no other).
        foreach (var part in creator.WeaponsSmall.Concat(creator.WeaponsBig).Concat(creator.EquipmentLeft.Where(p => p.ID == 901 || p.ID == 902))) Engine.Prefab(Obj("Muzzle", part.Part.transform, typeof(ParticleSystem)).transform.parent.gameObject);

        // Items: ItemManager's by the type in their name, GalaxySpawner's drops; enemies drop metal.
        GameObject Item(string name, ItemManager.ItemTypes type)
        {
            var item = Body(name, null, true, typeof(ItemController));
            item.GetComponent<ItemController>().ItemType = type;
            return Ready(item);
        }
        var im = GameObject.Find("ItemManager").GetComponent<ItemManager>();
        foreach (var f in typeof(ItemManager).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.StartsWith("Item")))
            f.SetValue(im, Item(f.Name, Enum.TryParse<ItemManager.ItemTypes>(f.Name.Substring(4), out var t) ? t : ItemManager.ItemTypes.ShipPart));
        var gs = GameObject.Find("GalaxySpawner").GetComponent<GalaxySpawner>();
        (gs.ItemEnergy, gs.ItemEndurance, gs.ItemShipPart, gs.ItemMetal) = (im.ItemEnergyUp, im.ItemEnduranceUp, Item("ItemShipPart", ItemManager.ItemTypes.ShipPart), im.ItemCrapMetal);
        var drops = new[] { new ItemDropManager.DropItem { ItemPrefab = im.ItemCrapMetal, DropInPercent = 50 } };
        // The levels' timed items: resources in turn, counted on the HUD when collected.
        var resources = new[] { im.ItemCrapMetal, im.ItemTitanium, im.ItemPlasma, im.ItemIridium };
        foreach (var level in gs.LevelDatas)
            for (int i = 0; i < level.Items.Count; i++) level.Items[i].Item = resources[i % resources.Length];

        // GalaxySpawner's static enemies by type number; an asteroid breaks into two pieces that fall away.
        var pieces = Obj("Fractured", null);
        for (int i = 0; i < 2; i++)
        {
            var piece = Obj("Piece" + i, pieces.transform, typeof(Rigidbody), typeof(MeshRenderer), typeof(DestroySometime));
            piece.GetComponent<DestroySometime>().RigidBody = piece.GetComponent<Rigidbody>();
        }
        Ready(pieces);
        gs.StaticEnemies = Enumerable.Range(0, 66).Select(i =>
        {
            if (i >= 47 && i <= 49) return Engine.Prefab(Obj("StaticEnemy" + i, null, typeof(MeshRenderer), typeof(Asteroid)));   // the glow field
            if (i == 22) return Worm(enemyBullet, enemyRocket);
            if (i == 23 || i == 24) return Tower("StaticEnemy" + i, i == 24 ? TurretController.TurretTypes.Rocket : TurretController.TurretTypes.Gatling, enemyBullet, enemyRocket, im.ItemCrapMetal, drops);
            var e = Body("StaticEnemy" + i, "Enemy", false, i < 15 ? new[] { typeof(AsteroidController) } : i < 21 ? new[] { typeof(SFB_DemoBomberBug) } : new[] { typeof(SkinnedMeshRenderer), typeof(EnemyMineController) });
            if (i < 15) e.AddComponent<Fracture>().fractured = pieces;
            if (i < 15) Obj("Mesh", e.transform, typeof(MeshRenderer));   // SpaceManager recolours the first child's renderer
            e.AddComponent<ItemDropManager>().DropItems = drops;
            return Ready(e);
        }).ToArray();
        // A bug's bomb: a mine that sinks toward the player, a trigger so that it does not go off on the bug that drops it.
        // It homes in from 3 units only and hits for 2, as the bug itself does.
        var bomb = Ready(Body("BugBomb", "Enemy", true, typeof(SkinnedMeshRenderer), typeof(EnemyMineController)));
        (bomb.GetComponent<EnemyMineController>().Range, bomb.GetComponent<EnemyMineController>().ExplodeDamage) = (3, 2);
        foreach (var bug in gs.StaticEnemies.Skip(15).Take(6)) bug.GetComponent<SFB_DemoBomberBug>().Bomb = bomb;

        // EnemyCreator: a blank ship prefab for the enemy numbers the levels use, three races whose only part is a small gun.
        // A ship fires its gun only: its laser and rocket clips stay empty (a set clip fires that weapon), and so does its
        // shield sphere (a set one raises a shield), but on ship 106, whose code raises its shield.
        var ec = GameObject.Find("EnemyCreator").GetComponent<EnemyCreator>();
        GameObject Ship(string name, bool shield)
        {
            var ship = Body(name, "Enemy", false, typeof(EngineManager), typeof(WeaponManager), typeof(EnemyController));
            ship.GetComponent<BoxCollider>().size = new Vector3(2, 3, 2);
            var ctl = ship.GetComponent<EnemyController>();
            (ctl.ShootDelay, ctl.ShootPause) = (3000, 3000);   // a pirate's pace: a shot in each three-second spell of fire, spells three seconds apart
            foreach (var f in new[] { "SFXLaserShot", "SFXRocketShot" }) SceneFiller.KeepEmpty.Add((ctl, f));
            if (shield) ctl.ShieldSphere = Obj("ShieldSphere", ship.transform, typeof(MeshRenderer));
            else SceneFiller.KeepEmpty.Add((ctl, "ShieldSphere"));
            ship.AddComponent<ItemDropManager>().DropItems = drops;
            Arm(ship.GetComponent<WeaponManager>(), enemyBullet, enemyRocket);
            SceneFiller.FillTree(ship);
            return Engine.Prefab(ship);
        }
        var plain = Ship("EnemyShip", false);
        var shielded = Ship("EnemyShip106", true);
        // Ships 102-105 and 107 carry guns on a pair of wings.
        ec.EnemySettings = new[] { 100, 101, 102, 103, 104, 105, 106, 107, 200, 203, 204, 210, 300 }
            .Select(id => new EnemyCreator.CEnemySettings { EnemyID = id, Name = "Enemy" + id, EnemyPrefab = id == 106 ? shielded : plain, WingsID = id >= 102 && id <= 107 && id != 106 ? 1 : -1 }).ToArray();
        ec.RaceParts = Enumerable.Range(0, 3).Select(r => new EnemyCreator.RacePart()).ToList();
        foreach (var r in ec.RaceParts)
            foreach (var f in typeof(EnemyCreator.RacePart).GetFields()) f.SetValue(r, new List<Globals.ShipPart>());
        // Each race's one small gun, its muzzle a particle system.
        var gun = Obj("EnemyGun", null, typeof(MeshRenderer));
        Obj("Muzzle", gun.transform, typeof(ParticleSystem));
        Engine.Prefab(gun);
        // Each race's wing pair and the transport's cube (ship 100).
        var wing = Engine.Prefab(Obj("EnemyWing", null, typeof(MeshRenderer)));
        var cube = Engine.Prefab(Obj("TransportCube", null, typeof(MeshRenderer)));
        foreach (var r in ec.RaceParts)
        {
            r.WeaponsSmall.Add(new Globals.ShipPart { ID = 101, Part = gun });
            r.WingsLeft.Add(new Globals.ShipPart { ID = 1, Part = wing });
            r.WingsRight.Add(new Globals.ShipPart { ID = 1, Part = wing });
            r.TransportCube.Add(new Globals.ShipPart { ID = 0, Part = cube });
        }

        // The HUDs' bars and score pop-up.
        var popup = Ready(Obj("ScoreTextPrefab", null, typeof(ScoreTextController)));
        foreach (var hud in new[] { "PlayerHUDLeft", "PlayerHUDRight" })
        {
            var h = Panel(hud).GetComponent<PlayerHUD>();
            foreach (var f in typeof(PlayerHUD).GetFields().Where(f => f.Name.StartsWith("Go") && f.FieldType == typeof(GameObject)))
                f.SetValue(h, Obj(f.Name, h.transform, typeof(Image)));
            h.ScoreTextPrefab = popup;
            // The key counter and the three resource slots: an icon that blinks on a change, its count.
            foreach (var f in new[] { "SecretKeyImage", "ResourceImage1", "ResourceImage2", "ResourceImage3" })
            {
                var img = Obj(f, h.transform, typeof(Image), typeof(BlinkUI));
                Label(img.transform, "Count", "");
                typeof(PlayerHUD).GetField(f).SetValue(h, img.GetComponent<Image>());
            }
        }

        // The boss's bar and name, inside its HUD so that they hide with it.
        var boss = Obj("BossHUD", canvas, typeof(Image));
        (gm.BossHUD, gm.BossBar, gm.BossText) = (boss, Obj("BossBar", boss.transform, typeof(Image)), Label(boss.transform, "BossText", ""));
        boss.SetActive(false);
        // The pause labels: the pause text and its "ESC to continue" line, and the missing-joystick line.
        gm.LabelPaused = Obj("LabelPaused", canvas);
        Label(gm.LabelPaused.transform, "PausedText", "_Paused");
        Label(gm.LabelPaused.transform, "ContinueText", "_ESCContinue");
        gm.LabelPaused.SetActive(false);
        gm.LabelPausedNoJoystick = Label(canvas, "LabelPausedNoJoystick", "_NoJoystick").gameObject;
        gm.LabelPausedNoJoystick.SetActive(false);

        // The one-way bomb (F2/F3).
        gm.SuperBomb = Ready(Obj("SuperBomb", null, typeof(SuperBombController)));

        // An explosion effect for each type.
        var explosions = GameObject.Find("ExplosionsManager").GetComponent<ExplosionsManager>();
        explosions.Explosions = Enum.GetValues(typeof(ExplosionsManager.ExplosionTypes)).Cast<ExplosionsManager.ExplosionTypes>().Select(t =>
            new ExplosionsManager.Explosion { ExplosionType = t, ExplosionPS = Ready(Obj("Explosion" + t, null, typeof(ParticleSystem))) }).ToArray();
        explosions.RuinsParts = new[] { Ready(Body("RuinPart", null, false, typeof(ScrapController))) };
        explosions.FireParticles = new[] { effect };
    }

    // A weapon manager's shot prefabs: the bullet for every gun type, the rocket. Its LaserGO (the live beam) stays empty.
    static void Arm(WeaponManager wm, GameObject bullet, GameObject rocket)
    {
        (wm.Bullet, wm.BulletGatling, wm.SlowBullet, wm.Electro, wm.MineBullet, wm.Rocket) = (bullet, bullet, bullet, bullet, bullet, rocket);
        SceneFiller.KeepEmpty.Add((wm, "LaserGO"));
    }

    // A weapon manager that fires the given shots from one gun (its muzzle a particle system).
    static void Gun(WeaponManager wm, GameObject bullet, GameObject rocket)
    {
        Arm(wm, bullet, rocket);
        var gun = Obj("Gun", wm.transform, typeof(ParticleSystem));
        gun.transform.localRotation = Quaternion.Euler(0, 90, 0);   // shots fly along the gun's right: down the play area
        wm.Weapons = new List<WeaponManager.WeaponPart> { new WeaponManager.WeaponPart { WeaponGO = gun, WeaponType = Globals.WeaponTypes.Default, Damage = 1 } };
    }

    // The space worm (22): a head that lays out seven segments behind it and fires the enemy gun.
    // It flies 5 units above the play plane, so its colliders reach down through the plane.
    static GameObject Worm(GameObject bullet, GameObject rocket)
    {
        GameObject Part(string name)
        {
            var go = Body(name, "Enemy", false, typeof(AudioSource), typeof(WeaponManager), typeof(SpacewormController));
            go.GetComponent<BoxCollider>().size = new Vector3(1, 12, 1);
            var worm = go.GetComponent<SpacewormController>();
            worm.WeaponManager = go.GetComponent<WeaponManager>();
            Gun(worm.WeaponManager, bullet, rocket);
            return go;
        }
        var part = Part("SpacewormPart");
        part.GetComponent<WeaponManager>().Weapons.Clear();
        var head = Part("StaticEnemy22");
        head.GetComponent<SpacewormController>().WormPartPrefab = Ready(part);
        return Ready(head);
    }

    // A tower (23 gatling, 24 rocket): base, head, weapon holder and weapon, one fire point; it scrolls down with the ground.
    static GameObject Tower(string name, TurretController.TurretTypes type, GameObject bullet, GameObject rocket, GameObject metal, ItemDropManager.DropItem[] drops)
    {
        var go = Obj(name, null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(TurretController), typeof(ScrollDownWardsY));
        go.tag = "Enemy";
        go.GetComponent<Rigidbody>().useGravity = false;
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = name };
        (go.GetComponent<ScrollDownWardsY>().Speed, go.GetComponent<ScrollDownWardsY>().SpeedZ) = (0, 4);
        var t = go.GetComponent<TurretController>();
        (t.TurretType, t.Bullet, t.Rocket, t.MetalBigItemPrefab) = (type, bullet, rocket, metal);
        Transform parent = go.transform;
        foreach (var part in new[] { "TurretBase", "TurretHead", "TurretWeaponHolder", "TurretWeapon" })
        {
            parent = Obj(part, parent, typeof(MeshRenderer)).transform;
            typeof(TurretController).GetField(part).SetValue(t, parent.gameObject);
        }
        t.FirePoints = new[] { Obj("FirePoint", parent) };
        t.ShootFlarePS = Obj("ShootFlarePS", parent, typeof(ParticleSystem));
        go.AddComponent<ItemDropManager>().DropItems = drops;
        return Ready(go);
    }
}
