// The scenes: registers "Main Menu", "Firing Range" and "Tower Of Turrets" with the stand-in engine and
// builds their objects as the scene files hold them, with the helpers that build objects for the prefabs too.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Every build of a registered scene loads the prefabs, builds the objects all scenes share and
    /// then the scene's own objects, set up as the scene files hold them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Names and the builders in Register go by index: the first name with MainMenu, the second
        /// with FiringRange, the third with TowerOfTurrets.
        /// </summary>
        public static readonly string[] Names = { "Main Menu", "Firing Range", "Tower Of Turrets" };

        // How many scene builds have run: the `scene` command waits on it
        public static int Builds;

        // Registers the three scenes with the engine (again on a second call, to the same effect)
        public static void Register()
        {
            Action<GameObject>[] builders = { MainMenu, FiringRange, TowerOfTurrets };
            for (int i = 0; i < Names.Length; i++)
            {
                // The builder is copied into a local inside the loop: the lambdas run later, once
                // i has reached 3, so reading builders[i] inside them would fail.
                Action<GameObject> build = builders[i];
                Engine.RegisterScene(Names[i], () =>
                {
                    // Builds rises as a build starts, which the scene command watches; Common's
                    // objects are built before the scene's own, and the scene builder gets the
                    // Game Control object.
                    Builds++;
                    Prefabs.Load();
                    build(Common());
                });
            }
        }

        // Every scene: "Game Control" (GameControl before SaveInfo, whose Awake reads the weapon list) and the terrain
        static GameObject Common()
        {
            // The three components go on in this order on the one object the scene builders
            // receive.
            GameObject gameControl = Child(null, "Game Control", typeof(GameControl), typeof(SaveInfo), typeof(UIControl));
            GameControl gc = gameControl.GetComponent<GameControl>();
            // Each material field ends in C and its material has the same name without it:
            // blueLightC is set from Mat("blueLight").
            foreach (string material in "blueLightC blueMidC blueDarkC redLightC redMidC redDarkC highlightC deadC".Split(' '))
            {
                // Set reaches the fields whether they are public or not.
                Set(gc, material, Prefabs.Mat(material.TrimEnd('C')));
            }
            gc.tonkPrefab = Prefabs.Tonk;
            gc.towerPrefab = Prefabs.Tower;
            gc.targetPrefab = Prefabs.Target;
            gc.healthDispenserPrefab = Prefabs.Dispenser;
            gameControl.GetComponent<UIControl>().audioMixer = Prefabs.Mixer;
            // The terrain carries only a TerrainCollider.
            Child(null, "Terrain", typeof(TerrainCollider));
            return gameControl;
        }

        static void MainMenu(GameObject gameControl)
        {
            Child(null, "Preference Settings", typeof(PreferenceSettings));
            UIControl ui = gameControl.GetComponent<UIControl>();
            Transform canvas = Child(null, "Canvas").transform;
            // Two text buttons, each with a MenuInfo whose buttonType tells which one it is.
            Child(canvas, "Sines", typeof(TextMeshProUGUI), typeof(MenuInfo)).GetComponent<MenuInfo>().buttonType = MenuInfo.ButtonType.sines;
            Child(canvas, "Stats", typeof(TextMeshProUGUI), typeof(MenuInfo)).GetComponent<MenuInfo>().buttonType = MenuInfo.ButtonType.stats;

            // Settings: UIControl reads each sensitivity slider as its number text's parent
            Transform settings = Child(canvas, "Settings").transform;
            Fill(settings, ui, "resolutionDropdown", typeof(TMP_Dropdown));
            AddDropdown(settings, ui, "graphicsDropdown", "Very Low,Low,Medium,High,Very High,Ultra");
            // Volume runs -80..0 starting at 0, sensitivities 0..10 starting at 5 and 1; these
            // values are set before the listeners below are added, so setting them calls nothing
            // on UIControl.
            AddSlider(settings, ui, "volumeSlider", -80, 0, 0);
            AddSlider(settings, ui, "sensitivitySlider", 0, 10, 5);
            AddSlider(settings, ui, "sensitivityScopedSlider", 0, 10, 1);
            Fill(settings, ui, "volumeNumber", typeof(TextMeshProUGUI));
            // The sensitivity number also carries SliderNumberAssign; the scoped one does not.
            Fill(ui.sensitivitySlider.transform, ui, "sensitivityNumber", typeof(TextMeshProUGUI), typeof(SliderNumberAssign));
            Fill(ui.sensitivityScopedSlider.transform, ui, "sensitivityScopedNumber", typeof(TextMeshProUGUI));
            // Two buttons named after their script's type, each with a Text child that starts with
            // the given words; Set hands over the label's component that matches the script's text
            // field.
            foreach ((Type type, string text) in new[] { (typeof(AutoWeaponSelection), "Alphabetical"), (typeof(InventoryPreferenceButtons), "Hold and Release") })
            {
                GameObject button = Child(settings, type.Name, typeof(Button), type);
                GameObject label = Child(button.transform, "Text", typeof(TextMeshProUGUI));
                label.GetComponent<TextMeshProUGUI>().text = text;
                Set(button.GetComponent(type), "text", label);
            }
            // Their On Value Changed, as the scene wires them
            ui.volumeSlider.onValueChanged.AddListener(v => ui.SetVolume());
            ui.sensitivitySlider.onValueChanged.AddListener(v => ui.SetSensitivity(ui.sensitivitySlider));
            ui.sensitivityScopedSlider.onValueChanged.AddListener(v => ui.SetSensitivityScoped(ui.sensitivityScopedSlider));
            ui.graphicsDropdown.onValueChanged.AddListener(v => ui.SetQuality());
            ui.resolutionDropdown.onValueChanged.AddListener(v => ui.SetResolution());

            // Key bindings: a button per control, named as UserControls knows them, each with its "Button Name"
            GameObject controls = Child(canvas, "Controls", typeof(UserControls));
            UserControls userControls = controls.GetComponent<UserControls>();
            userControls.mainMenu = true;
            // Field names come from the control's name: "Forward" gives forwardButton and "Hand
            // Brake" gives handBrakeButton.
            foreach (string control in new[] { "Forward", "Backward", "Left", "Right", "Inventory", "Hand Brake" })
            {
                GameObject button = Child(controls.transform, control, typeof(Button));
                Child(button.transform, "Button Name", typeof(TextMeshProUGUI));
                Set(userControls, char.ToLower(control[0]) + control.Substring(1).Replace(" ", "") + "Button", button);
            }
            // The back button has no "Button Name" child, unlike the control buttons.
            Set(userControls, "backButton", Child(controls.transform, "Back", typeof(Button)));

            // Research: Research/Viewport/Trees/<tree>/<slot>/Button, so that a weapon button's fifth parent holds "Weapon Info"
            GameObject research = Child(canvas, "Research", typeof(WeaponScrolling));
            WeaponScrolling scrolling = research.GetComponent<WeaponScrolling>();
            // Two arrow buttons, one per name, set on WeaponScrolling's fields of those names.
            Fill(research.transform, scrolling, "leftArrow rightArrow", typeof(Button));
            // One Trees object under Viewport is the tree parent for both WeaponScrolling and
            // UIControl.
            scrolling.treeParent = ui.treeParent = Child(Child(research.transform, "Viewport").transform, "Trees");
            ui.weaponTree = Prefabs.Tree;
            Prefabs.WeaponInfoPanel(research.transform);

            // Loadout, shown on a tank from the Tonk prefab that runs none of the tank's scripts (LoadoutHandler places it)
            GameObject loadout = Child(canvas, "Loadout", typeof(LoadoutHandler));
            LoadoutHandler handler = loadout.GetComponent<LoadoutHandler>();
            // Each entry is "field:options", with the options in the order the dropdown lists
            // them.
            foreach (string dropdown in new[] { "turretDD:Closed,Open,None", "barrelDD:Rifled,Smooth,Suppressed", "armorDD:Medium,Light,Heavy", "tracksDD:Rubber,Metal,Wheels", "girdersDD:Girder,Side Skirts,None" })
            {
                AddDropdown(loadout.transform, handler, dropdown.Split(':')[0], dropdown.Split(':')[1]);
            }
            foreach (TMP_Dropdown dropdown in new[] { handler.turretDD, handler.barrelDD, handler.armorDD, handler.tracksDD, handler.girdersDD })
            {
                // A change on any of the five dropdowns calls UpdatePrices with false.
                dropdown.onValueChanged.AddListener(v => handler.UpdatePrices(false));
            }
            Fill(loadout.transform, handler, "leftText centerText rightText", typeof(TextMeshProUGUI));
            GameObject purchase = Child(loadout.transform, "Purchase", typeof(Button));
            Fill(purchase.transform, handler, "purchaseText", typeof(TextMeshProUGUI));
            // Purchase starts hidden.
            purchase.SetActive(false);
            // The shown tank is a copy of the Tonk prefab at (0, 3, 7); every script in
            // TonkScripts is disabled, its HUD and displayParent children hidden and gravity
            // turned off, so the cast needs each of those types on the prefab as a Behaviour.
            GameObject display = UObject.Instantiate(Prefabs.Tonk, new Vector3(0, 3, 7), Quaternion.identity);
            display.name = "Display Tank";
            foreach (Type script in Prefabs.TonkScripts)
            {
                ((Behaviour)display.GetComponent(script)).enabled = false;
            }
            display.transform.Find("HUD").gameObject.SetActive(false);
            display.transform.Find("displayParent").gameObject.SetActive(false);
            display.GetComponent<Rigidbody>().useGravity = false;
            handler.displayTank = display;
        }

        static void FiringRange(GameObject gameControl)
        {
            // The player starts at the origin, 1.5 up.
            Player(new Vector3(0, 1.5f, 0));
            // One row per target: death type, x and z (y is 2), health, armor, armorP, respawn
            // delay and sway distance; the third, for instance, is a ZeroG target at (8, 2, 45)
            // with 150 health and a sway of 4.
            var targets = new (RangeTarget.DeathType death, float x, float z, int health, int armor, float armorP, float respawnDelay, float sway)[]
            {
                (RangeTarget.DeathType.TurnDead, -8, 25, 100, 0, 0, 3, 0),
                (RangeTarget.DeathType.ActivatePhysics, 0, 35, 200, 50, 0.25f, 5, 0),
                (RangeTarget.DeathType.ZeroG, 8, 45, 150, 0, 0, 0, 4),
                (RangeTarget.DeathType.Delete, 0, 60, 300, 100, 0.5f, 2, 6)
            };
            foreach (var t in targets)
            {
                GameObject target = UObject.Instantiate(Prefabs.Target, new Vector3(t.x, 2, t.z), Quaternion.identity);
                // All four share the name "Target", so Find needs "Target:2" and so on to reach
                // the later ones.
                target.name = "Target";
                RangeTarget range = target.GetComponent<RangeTarget>();
                range.deathType = t.death;
                range.health = t.health;
                range.armor = t.armor;
                range.armorP = t.armorP;
                range.respawnDelay = t.respawnDelay;
                range.horizontalDistance = t.sway;
                // Only a target with a sway distance moves, at speed 0.5; a sway of 0 gets speed
                // 0.
                range.movementSpeed = t.sway > 0 ? 0.5f : 0;
            }
            GameObject dispenser = UObject.Instantiate(Prefabs.Dispenser, new Vector3(12, 0.8f, 20), Quaternion.identity);
            dispenser.name = "Health Dispenser";
            // The dispenser at (12, 0.8, 20) is set as not friendly.
            dispenser.GetComponent<DispenserHandler>().friendly = false;
        }

        static void TowerOfTurrets(GameObject gameControl)
        {
            // TowerOfTurretsControl goes on Game Control after Common's three components, and its
            // door and player fields are filled here.
            TowerOfTurretsControl control = gameControl.AddComponent<TowerOfTurretsControl>();
            string[] doors = { "entranceDoorL", "entranceDoorR", "exitDoorL", "exitDoorR", "exitElevatorDoorL", "exitElevatorDoorR" };
            float[] doorZ = { -95, 95, 140 };
            for (int i = 0; i < doors.Length; i++)
            {
                // Doors come in pairs: an even index is the left door at x -5 moving along -x, an
                // odd index the right at x 5 moving along +x, and i/2 picks z, so exitDoorR (i 3)
                // sits at (5, 5, 95) with moveAxis (1, 0, 0).
                float side = i % 2 == 0 ? -1 : 1;
                GameObject door = Child(null, doors[i], typeof(ElevatorDoor));
                door.transform.position = new Vector3(5 * side, 5, doorZ[i / 2]);
                door.GetComponent<ElevatorDoor>().moveAxis = new Vector3(side, 0, 0);
                Set(control, doors[i], door);
            }
            // The player starts at z -105, ten units before the entrance doors at -95.
            control.playerTank = Player(new Vector3(0, 1.5f, -105));
        }

        // The player's tank: the Tonk prefab (isPlayer and isFriendly) named "Tonk", as the scripts look for it
        static GameObject Player(Vector3 position)
        {
            GameObject tank = UObject.Instantiate(Prefabs.Tonk, position, Quaternion.identity);
            // The copy's name is replaced with "Tonk".
            tank.name = "Tonk";
            return tank;
        }

        // A child object (a root when parent is null) with the given components
        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // With false, SetParent keeps the new object's local position, rotation and scale
                // as they are instead of adjusting them to keep its world position.
                go.transform.SetParent(parent, false);
            }
            // Components go on in the order given.
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        // A child per name, each set on the script's field of that name
        public static void Fill(Transform parent, object script, string fields, params Type[] components)
        {
            // Names are separated by single spaces; each child is named after its field and gets
            // the given components.
            foreach (string field in fields.Split(' '))
            {
                Set(script, field, Child(parent, field, components));
            }
        }

        public static void AddSlider(Transform parent, object script, string field, float min, float max, float value)
        {
            // The range is set before the value: Unity's Slider clamps its value to the range, and
            // the default 0..1 would turn 5 into 1.
            Slider slider = Child(parent, field, typeof(Slider)).GetComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.value = value;
            Set(script, field, slider.gameObject);
        }

        public static void AddDropdown(Transform parent, object script, string field, string options)
        {
            GameObject dropdown = Child(parent, field, typeof(TMP_Dropdown));
            // The options are the comma-separated names, in order.
            dropdown.GetComponent<TMP_Dropdown>().AddOptions(options.Split(',').ToList());
            Set(script, field, dropdown);
        }

        // Sets a field, public or private; a GameObject given for a Transform or component field sets that part of it
        public static void Set(object target, string field, object value)
        {
            // Looks the field up by name, public or not; a private field declared by a base class
            // is not found this way.
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (value is GameObject go && f.FieldType != typeof(GameObject))
            {
                // A Transform field gets the object's transform, any other non-GameObject field
                // the object's component of the field's type.
                value = f.FieldType == typeof(Transform) ? go.transform : go.GetComponent(f.FieldType);
            }
            f.SetValue(target, value);
        }

    }
}
