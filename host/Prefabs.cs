// The prefabs: assets built once, in the first scene build, and kept across scene loads (Tonk, Tower, Target,
// Health Dispenser, damage number, smoke trail, inventory weapon and divider, weapon tree) with their blank art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.Scenes;

namespace Host
{
    /// <summary>
    /// Holds the prefabs and shared art in static fields so they outlive scene loads. Load fills
    /// them once, and every later scene build reuses them.
    /// </summary>
    public static class Prefabs
    {
        public static GameObject Tonk, Tower, Target, Dispenser, DamageText, SmokeTrail, InventoryItem, Divider, Tree;
        public static Sprite Blank;
        public static AudioMixer Mixer;

        // The Tonk's scripts beside Initialization, Deaths and ModifierHandler (the menu's display tank has them disabled)
        public static readonly Type[] TonkScripts =
        {
            typeof(TankColorSwap), typeof(CameraControl), typeof(UIController), typeof(Inventory), typeof(InventoryScroll),
            typeof(Movement), typeof(Shooting), typeof(CustomWeaponCreation), typeof(AIHandler)
        };

        /// <summary>
        /// These are space-separated names. Each becomes a child of the display and is set into the
        /// script field of the same name, so every name here needs a matching field.
        /// </summary>
        const string DisplaySprites = "healthDisplayBorder healthDisplayBackground healthDisplayBar armorDisplayBorder armorDisplayBackground armorDisplayBar";
        const string DisplayTexts = "healthDisplayText armorDisplayText usernameDisplay";
        /// <summary>
        /// Every name here must stay a direct child of the HUD, because BuildTonk finds each one
        /// with hud.Find to switch it off.
        /// </summary>
        const string AimHud = "aimCornerTL aimCornerTR aimCornerBL aimCornerBR aimWallT aimWallB aimWallL aimWallR aimGuidelineL aimGuidelineR aimPowerHUD aimReloadHUD aimDot aimChasseDirection aimTurretDirection aimCameraDirection";

        // CustomWeaponCreation's sliders (field min max value, as its own defaults) and toggles
        const string CustomSliders = "damageInput 0 500 10,damageRangeInput 0 500 0,speedInput 0 500 100,explosionSizeInput 0 50 1,explosionSizeVarianceInput 0 50 0,"
            + "explosionPowerInput 0 100 1,recoilInput 0 50 2,volleysInput 1 20 1,volleyDelayInput 0 5 0,projectilesInput 1 50 1,spreadInput 0 90 0,"
            + "bounceNumberInput 0 20 0,bounceDamageBoostInput 0 100 0,trackingRangeInput 0 500 0,gravityModInput -5 5 1,accelerationInput 0 50 0,"
            + "teleportDistanceInput 0 100 0,teleportMinYInput -50 50 0,teleportMaxYInput -50 50 0,nearbyDistanceInput 0 100 0,nearbyLimitInput -1 20 0,"
            + "debuffStrengthInput 0 10 0,debuffDurationInput 0 60 0,DOTHitsInput 0 50 0,DOTDamageInput 0 100 0,DOTDelayInput 0 10 0,"
            + "hitWithoutYSpeedInput 0 500 0,lifeTimeInput -1 60 -1";
        /// <summary>
        /// Space-separated with no commas, because CustomWeapon splits this string on ' ' only.
        /// </summary>
        const string CustomToggles = "onHitInstantiateInput onExplodeInstantiateInput onHitSplitInput onExplodeSplitInput onHitBounceInput explodeOnBounceInput "
            + "onApexInput onApexStopInput onApexExplodeInput onApexShootInput onApexSplitInput guidedInput trackingInput ignoresGroundInput ignoresArmorInput "
            + "proximityExplodeInput teleportSelfToHitInput hitWithoutYInput hitStickInput hitStickTonkInput startLifeTimeOnHitInput startLifeTimeOnStickInput explodeOnExpireInput";

        static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();

        /// <summary>
        /// Creates a material on the first use of a name and returns that same instance afterwards.
        /// Everything using "Blank" shares one material, so a change to it shows on all of them.
        /// </summary>
        public static Material Mat(string name)
        {
            if (!materials.TryGetValue(name, out Material material))
            {
                materials[name] = material = new Material { name = name };
            }
            return material;
        }

        // Builds the prefabs and weapons the first time (inside a scene build) and makes them assets
        public static void Load()
        {
            // Tonk is set partway through the build, so any later call returns here and keeps the
            // first objects.
            if (Tonk != null)
            {
                return;
            }
            // Set before BuildTree and Weapons.Load, which give Blank to every tree slot image and
            // weapon image.
            Blank = new Sprite { name = "Blank" };
            Mixer = new AudioMixer { name = "Mixer" };
            DamageText = Child(null, "Damage Number", typeof(TextMeshPro), typeof(DamageNumber), typeof(Rigidbody), typeof(SphereCollider));
            DamageText.GetComponent<SphereCollider>().radius = 0.2f;
            DamageText.GetComponent<SphereCollider>().enabled = false;
            SmokeTrail = Child(null, "Smoke Trail", typeof(ParticleSystem));
            InventoryItem = Child(null, "Inventory Weapon", typeof(InventoryWeapon));
            Fill(InventoryItem.transform, InventoryItem.GetComponent<InventoryWeapon>(), "weaponNameObject weaponCountObject", typeof(TextMeshProUGUI));
            Fill(InventoryItem.transform, InventoryItem.GetComponent<InventoryWeapon>(), "weaponImageObject", typeof(Image));
            Child(InventoryItem.transform, "Button", typeof(Button));
            Divider = Child(null, "Inventory Divider", typeof(Image));
            Tree = BuildTree();
            // Body, Effects and the inventory copy DamageText, SmokeTrail, InventoryItem and
            // Divider into the tanks, so those four are built first. Built after, the tanks would
            // hold null.
            Tonk = BuildTonk();
            Tower = BuildTower();
            Target = BuildTarget();
            Dispenser = BuildDispenser();
            // Weapons.Load runs last, and its projectiles and shards are made assets together with
            // the rest.
            foreach (GameObject prefab in new[] { DamageText, SmokeTrail, InventoryItem, Divider, Tree, Tonk, Tower, Target, Dispenser }.Concat(Weapons.Load()))
            {
                Engine.MakeAsset(prefab);
            }
        }

        // The weapon tree: "Tree Name", "Tree XP" and the slots "[#-1-2]", "[#-2-2]", "[#-3-2]" (the tree's number replaces #)
        static GameObject BuildTree()
        {
            GameObject tree = Child(null, "Weapon Tree", typeof(WeaponTree));
            WeaponTree weaponTree = tree.GetComponent<WeaponTree>();
            Set(weaponTree, "treeName", Child(tree.transform, "Tree Name", typeof(TextMeshProUGUI)));
            Set(weaponTree, "treeXP", Child(tree.transform, "Tree XP", typeof(TextMeshProUGUI)));
            foreach (string name in new[] { "[#-1-2]", "[#-2-2]", "[#-3-2]" })
            {
                GameObject slot = Child(tree.transform, name);
                Child(slot.transform, "xp", typeof(TextMeshProUGUI));
                Child(slot.transform, "Image", typeof(Image)).GetComponent<Image>().sprite = Blank;
                Child(slot.transform, "Button", typeof(Button), typeof(WeaponButtons));
                // Kept in slot order: index 0 is "[#-1-2]" and index 2 is "[#-3-2]".
                weaponTree.weaponButtons.Add(slot);
            }
            return tree;
        }

        static GameObject BuildTonk()
        {
            Initialization tank = Body("Tonk", 1.5f, 3, TonkScripts);
            GameObject tonk = tank.gameObject;
            Transform root = tonk.transform;
            tonk.GetComponent<Rigidbody>().mass = 500;
            tonk.GetComponent<AIHandler>().enabled = false; // not an AI: no tower stats on Start

            // The parts GameControl.SetLoadout, TankColorSwap and Deaths find by name
            Parts(root, "Girder - L,Girder - R,Girder - Side Skirt L,Girder - Side Skirt R,Barrel - Standard,Barrel - Suppressed,Turret - Closed,Turret - Open,Turret - None");
            Parts(Child(root, "Armor - Medium").transform, "Armor - Back,Armor - Front,Armor - Left,Armor - Right");
            Parts(Child(root, "Armor - Heavy").transform, "Armor - Top Full,Armor - Top F,Armor - Top B,Armor - Front Corner L,Armor - Front Corner R,"
                + "Armor - Lower Glacis Back,Armor - Lower Glacis Front,Armor - Top Corner L,Armor - Top Corner R");
            Movement movement = tonk.GetComponent<Movement>();
            // Visual parts are named prefix + side + pair number, such as "Wheels - L1" in the
            // tracked group and "Wheels - Bare L1" in the bare one.
            movement.trackInfos = Wheels(root, "Wheels - Tracked", "Wheels - ");
            movement.wheelInfos = Wheels(root, "Wheels - Bare", "Wheels - Bare ");
            // Needs the "Wheels - Tracked" group made by the Wheels call above; root.Find finds
            // nothing before it exists.
            Parts(root.Find("Wheels - Tracked"), "Wheels - LB,Wheels - LF,Wheels - RB,Wheels - RF,Wheels - Tracks L,Wheels - Tracks R");
            foreach (string turret in new[] { "Turret - Closed", "Turret - Open", "Turret - None" })
            {
                root.Find(turret).localPosition = new Vector3(0, 0.5f, 0);
            }

            // Cameras (both MainCamera, one active at a time), muzzle and aim helpers; Initialization.Start puts muzzle, flash and aim camera on the barrel
            Fill(root, tank, "phantomCamera phantomTarget phantomAim muzzle");
            Fill(root, tank, "muzzleFlash", typeof(MeshRenderer));
            Fill(root, tank, "cameraAim", typeof(Camera));
            // phantomCamera is read from the field that Fill set just above. The Fill order
            // therefore matters here, and again for weaponImage below.
            Fill(tank.phantomCamera.transform, tank, "cameraThirdPerson", typeof(Camera));
            tank.phantomCamera.transform.localPosition = new Vector3(0, 1, 0);
            tank.cameraThirdPerson.transform.localPosition = new Vector3(0, 3, -7);
            tank.cameraThirdPerson.tag = tank.cameraAim.tag = "MainCamera";
            // Both cameras carry the MainCamera tag, and only the third-person one starts active,
            // so only it can be Camera.main at the start.
            tank.cameraAim.SetActive(false);
            Effects(tank);

            // The HUD, whose parts UIController fills and CameraControl switches (the aim HUD starts off)
            Transform hud = Child(root, "HUD").transform;
            Fill(hud, tank, "healthText armorText weaponName speedText", typeof(TextMeshProUGUI));
            Fill(hud, tank, "healthBar armorBar powerBar weaponImage reloadBar aimPowerBar aimReloadBar", typeof(Image));
            Fill(hud, tank, "healthHUD armorHUD powerHUD speedHUD speedometerHUD speedometerBar speedometerLimit reloadHUD " + AimHud);
            Fill(tank.weaponImage.transform, tank, "weaponAmount", typeof(TextMeshProUGUI));
            // aimPowerBar and aimReloadBar are the Images filled above, hidden along with the rest
            // of the aim HUD. hud.Find needs each name to be a direct child of HUD.
            foreach (string aim in (AimHud + " aimPowerBar aimReloadBar").Split(' '))
            {
                hud.Find(aim).gameObject.SetActive(false);
            }

            // The inventory: Inventory/Background/Item List/<divider>/<weapon>/Button, whose fifth parent holds "Weapon Info"
            Inventory inventory = tonk.GetComponent<Inventory>();
            inventory.inventoryScreen = Child(root, "Inventory");
            GameObject items = Child(Child(inventory.inventoryScreen.transform, "Background").transform, "Item List");
            WeaponInfoPanel(inventory.inventoryScreen.transform);
            inventory.inventoryScreen.SetActive(false);
            Set(inventory, "inventoryWeaponPrefab", InventoryItem);
            Set(inventory, "inventoryDividerPrefab", Divider);
            Set(tonk.GetComponent<InventoryScroll>(), "movingPart", items);

            // The pause menus (off until Escape); the Firing Range's holds the custom weapon's pages
            Transform escape = Child(root, "Escape Menu").transform;
            GameObject rangeMenu = Child(escape, "Pause Menu (Firing Range)");
            GameObject towerMenu = Child(escape, "Pause Menu (Tower Of Turrets)");
            Child(towerMenu.transform, "Stats", typeof(TextMeshProUGUI));
            CustomWeapon(tonk.GetComponent<CustomWeaponCreation>(), Child(rangeMenu.transform, "Custom Weapon").transform);
            rangeMenu.SetActive(false);
            towerMenu.SetActive(false);
            return tonk;
        }

        static GameObject BuildTower()
        {
            // A tower gets only these five scripts beside Body's own, with no Movement, camera
            // control or custom weapon.
            Initialization tank = Body("Tower", 1, 4, typeof(TankColorSwap), typeof(AIHandler), typeof(Shooting), typeof(Inventory), typeof(UIController));
            GameObject tower = tank.gameObject;
            // Both are false: the tower is on the hostile side, and its shots earn no XP.
            tank.isPlayer = tank.isFriendly = false;
            tower.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            tower.GetComponent<MeshRenderer>().materials = new[] { Mat("Blank"), Mat("Blank") };
            Parts(tower.transform, "Tower Barrel,Tower Cap");
            // Parts are found in the order listed, so partList[0] is the barrel that barrelObject
            // takes below.
            foreach (GameObject part in new[] { "Tower Barrel", "Tower Cap" }.Select(n => tower.transform.Find(n).gameObject))
            {
                part.transform.localPosition = new Vector3(0, 2, 0);
                tank.partList.Add(part);
            }
            tank.barrelObject = tank.partList[0];
            Fill(tank.barrelObject.transform, tank, "muzzle");
            Fill(tank.barrelObject.transform, tank, "muzzleFlash", typeof(MeshRenderer));
            // The flash at z 1.9 sits just behind the muzzle at z 2, both along the barrel.
            tank.muzzle.transform.localPosition = new Vector3(0, 0, 2);
            tank.muzzleFlash.transform.localPosition = new Vector3(0, 0, 1.9f);
            Effects(tank);
            AIHandler ai = tower.GetComponent<AIHandler>();
            Fill(tower.transform, ai, "targetRotation");
            ai.targetRotation.transform.localPosition = new Vector3(0, 2, 0);
            return tower;
        }

        // Held in place (frozen) with gravity on, so that ActivatePhysics drops it and ZeroG floats it
        static GameObject BuildTarget()
        {
            Initialization tank = Body("Target", 1.5f, 2.5f, typeof(RangeTarget));
            tank.isPlayer = tank.isFriendly = false;
            tank.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            tank.GetComponent<RangeTarget>().health = 100;
            Parts(tank.transform, "Target Outer,Target Mid,Target Inner");
            return tank.gameObject;
        }

        static GameObject BuildDispenser()
        {
            // The dispenser is not built with Body, so it has no Initialization or Rigidbody.
            // WeaponBasic reads its side from DispenserHandler.friendly instead.
            GameObject dispenser = Child(null, "Health Dispenser", typeof(MeshRenderer), typeof(SphereCollider), typeof(DispenserHandler), typeof(Deaths));
            dispenser.GetComponent<MeshRenderer>().materials = Enumerable.Repeat(Mat("Blank"), 6).ToArray();
            dispenser.GetComponent<SphereCollider>().radius = 1;
            dispenser.GetComponent<Deaths>().damageNumber = DamageText;
            DispenserHandler handler = dispenser.GetComponent<DispenserHandler>();
            Transform root = dispenser.transform;
            Fill(root, handler, "healthLiquid", typeof(MeshRenderer));
            Fill(root, handler, "targetRotatation");
            Child(root, "Range Circle", typeof(MeshRenderer));
            Display(root, handler, 2.5f, "healthDisplayBorder healthDisplayBackground healthDisplayBar liquidDisplayBorder liquidDisplayBackground liquidDisplayBar",
                "healthDisplayText liquidDisplayText");
            Fill(root, handler, "healSpray smokeEngine fireEngine fireball explosionShrapnel shrapnel", typeof(ParticleSystem));
            handler.smokeTrail = SmokeTrail;
            return dispenser;
        }

        // What Tonk, Tower and Target share: a body, Initialization with its display above, Deaths, ModifierHandler
        static Initialization Body(string name, float radius, float displayHeight, params Type[] scripts)
        {
            GameObject body = Child(null, name, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Initialization), typeof(Deaths), typeof(ModifierHandler));
            foreach (Type script in scripts)
            {
                body.AddComponent(script);
            }
            body.GetComponent<SphereCollider>().radius = radius;
            body.GetComponent<Deaths>().damageNumber = DamageText;
            Initialization tank = body.GetComponent<Initialization>();
            Display(body.transform, tank, displayHeight, DisplaySprites, DisplayTexts);
            return tank;
        }

        // The health and armor (or liquid) display above a tank, tower, target or dispenser
        static void Display(Transform root, object script, float height, string sprites, string texts)
        {
            GameObject display = Child(root, "displayParent");
            display.transform.localPosition = new Vector3(0, height, 0);
            Set(script, "displayParent", display);
            Fill(display.transform, script, sprites, typeof(SpriteRenderer));
            Fill(display.transform, script, texts, typeof(TextMeshPro));
        }

        // The particle systems of a tank or tower, under its "particles" object
        static void Effects(Initialization tank)
        {
            Fill(tank.transform, tank, "particles");
            Fill(tank.particles.transform, tank, "smokeEngine fireEngine smokeBurst smokePlume fireball explosionShrapnel shrapnel", typeof(ParticleSystem));
            tank.smokeTrail = SmokeTrail;
        }

        // A part of a tank or tower: shown, with a collider that Deaths turns on when the part flies off
        static GameObject Part(Transform parent, string name)
        {
            GameObject part = Child(parent, name, typeof(MeshRenderer), typeof(MeshCollider));
            part.GetComponent<MeshCollider>().enabled = false;
            return part;
        }

        static void Parts(Transform parent, string names)
        {
            foreach (string name in names.Split(','))
            {
                Part(parent, name);
            }
        }

        // Five pairs of wheels in a group, each a part with a WheelCollider at its place; the front pair steers
        static List<WheelInfos> Wheels(Transform root, string group, string prefix)
        {
            Transform parent = Child(root, group).transform;
            var pairs = new List<WheelInfos>();
            for (int i = 1; i <= 5; i++)
            {
                var pair = new WheelInfos { steering = i == 1 };
                foreach (char side in "LR")
                {
                    Transform visual = Part(parent, prefix + side + i).transform;
                    WheelCollider wheel = Child(parent, "Wheel Collider " + side + i, typeof(WheelCollider)).GetComponent<WheelCollider>();
                    visual.localPosition = wheel.transform.localPosition = new Vector3(side == 'L' ? -1.1f : 1.1f, -0.6f, 2.4f - 0.8f * i);
                    // The visual part goes in leftCollider/rightCollider and the WheelCollider
                    // goes in leftWheel/rightWheel. The part and its collider share one position.
                    if (side == 'L')
                    {
                        pair.leftWheel = wheel;
                        pair.leftCollider = visual;
                    }
                    else
                    {
                        pair.rightWheel = wheel;
                        pair.rightCollider = visual;
                    }
                }
                pairs.Add(pair);
            }
            return pairs;
        }

        // CustomWeaponCreation's three pages of inputs, page number, buttons and code box
        static void CustomWeapon(CustomWeaponCreation creation, Transform panel)
        {
            Fill(panel, creation, "page1 page2 page3");
            Fill(panel, creation, "nextPageButton previousPageButton", typeof(Button));
            Fill(panel, creation, "pageNumberObject", typeof(TextMeshProUGUI));
            Fill(panel, creation, "weaponCodeBox", typeof(TMP_InputField));
            Transform[] pages = { creation.page1.transform, creation.page2.transform, creation.page3.transform };
            // n is not reset between sliders and toggles, so all the items go round the three
            // pages in one sequence.
            int n = 0;
            foreach (string[] s in CustomSliders.Split(',').Select(s => s.Split(' ')))
            {
                // Each entry is "field min max value". Invariant culture makes "-5" and decimals
                // parse the same on any locale.
                float[] range = s.Skip(1).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                AddSlider(pages[n++ % 3], creation, s[0], range[0], range[1], range[2]);
            }
            // The 28 sliders leave n at 28, so the first toggle lands on page 2 (28 % 3 = 1). The
            // 51 items end up 17 per page.
            foreach (string toggle in CustomToggles.Split(' '))
            {
                Fill(pages[n++ % 3], creation, toggle, typeof(Toggle));
            }
            AddDropdown(pages[0], creation, "instantiateObjectInput", "None,Shrapnel");
            // Options follow Enum.GetNames, which lists names by underlying value, and WeaponBasic
            // casts the chosen value straight back to Debuffs.
            AddDropdown(pages[1], creation, "debuffInput", string.Join(",", Enum.GetNames(typeof(GameControl.Debuffs))));
            creation.lifeTime = -1; // as its slider: no lifetime
        }

        // The "Weapon Info" panel (off until a right click), in the menu's research and in a tank's inventory
        public static void WeaponInfoPanel(Transform parent)
        {
            GameObject panel = Child(parent, "Weapon Info", typeof(WeaponInfo));
            WeaponInfo info = panel.GetComponent<WeaponInfo>();
            Fill(panel.transform, info, "weaponName weaponStats weaponDescription xpCost", typeof(TextMeshProUGUI));
            Fill(panel.transform, info, "weaponImage", typeof(Image));
            panel.SetActive(false);
        }
    }
}
