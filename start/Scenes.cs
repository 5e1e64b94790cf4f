/*
 * Registers one builder per scene name with Engine; Engine.LoadScene later calls that builder to
 * create the scene's objects. Builders run while Engine.Loading is set, so AddComponent and
 * SetActive wake nothing, and every field can be wired after AddComponent. Only when the builder
 * returns does LoadScene send Awake and OnEnable to the scripts on active objects and queue their
 * Start. MainMenu builds a canvas whose buttons and sliders call methods by name. Level builds the
 * play area, the player and camera, the weapon and enemy systems, and the objectives from
 * Objectives.For, then hands the key parts to GameManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WeaponGA;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// Builds each scene as the Unity scene wires it, and registers the builders with the stand-in's
    /// scene loading.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Main Menu", MainMenu);
            Engine.RegisterScene("Mars", () => Level(LevelName.Mars));
            Engine.RegisterScene("Neptune", () => Level(LevelName.Neptune));
            // Jungle is the only scene whose name differs from its LevelName: it builds
            // LevelName.Terra.
            Engine.RegisterScene("Jungle", () => Level(LevelName.Terra));
        }

        #region Main Menu

        static void MainMenu()
        {
            // Assets.Make runs first in each builder, before any Assets member is read.
            Assets.Make();
            Assets.AudioManager("Theme");

            var mainMenu = Go("MainMenu").AddComponent<global::MainMenu>();
            mainMenu.astronautVisualPrefab = Assets.AstronautVisual;
            mainMenu.ghostVisualPrefab = Assets.GhostVisual;
            mainMenu.knightVisualPrefab = Assets.KnightVisual;

            // The canvas is sized from Screen.width and Screen.height as they are at build time.
            var canvas = Ui("Canvas", null, Screen.width, Screen.height);
            var menus = canvas.AddComponent<MenuManager>();

            var title = Ui("Title", canvas.transform);
            var levels = Ui("LevelSelect", canvas.transform);
            var characters = Ui("CharacterSelect", canvas.transform);
            var settings = Ui("Settings", canvas.transform);

            Text("Heading", title.transform, "Main Menu");
            // Targets are named with nameof, so renaming a MenuManager or MainMenu method breaks
            // the build instead of silently breaking the button. The panel passed last is the
            // argument handed to ChangeActiveUI.
            Button("Play", title.transform, menus, nameof(MenuManager.ChangeActiveUI), levels);
            Button("Settings", title.transform, menus, nameof(MenuManager.ChangeActiveUI), settings);
            Button("Quit", title.transform, mainMenu, nameof(global::MainMenu.QuitButtonClick));

            levels.AddComponent<LevelSelectScreen>();
            Text("Heading", levels.transform, "Choose a planet");
            Button("Mars", levels.transform, mainMenu, nameof(global::MainMenu.SelectMars));
            Button("Neptune", levels.transform, mainMenu, nameof(global::MainMenu.SelectNeptune));
            Button("Terra", levels.transform, mainMenu, nameof(global::MainMenu.SelectTerra));
            Button("Next", levels.transform, menus, nameof(MenuManager.ChangeActiveUI), characters);
            Button("Back", levels.transform, menus, nameof(MenuManager.GoBack));

            Text("Heading", characters.transform, "Choose a character");
            Button("Astronaut", characters.transform, mainMenu, nameof(global::MainMenu.SelectAstronaut));
            Button("Ghost", characters.transform, mainMenu, nameof(global::MainMenu.SelectGhost));
            Button("Knight", characters.transform, mainMenu, nameof(global::MainMenu.SelectKnight));
            Button("Start", characters.transform, mainMenu, nameof(global::MainMenu.StartGame));
            Button("Back", characters.transform, menus, nameof(MenuManager.GoBack));

            var settingsMenu = settings.AddComponent<SettingsMenu>();
            Text("Heading", settings.transform, "Settings");
            // Set takes the private field names as strings, so renaming _masterSlider, _bgmSlider
            // or _sfxSlider in SettingsMenu is not caught by the compiler.
            Set(settingsMenu, "_masterSlider", Slider("Master", settings.transform, settingsMenu, nameof(SettingsMenu.SetMasterSlider)));
            Set(settingsMenu, "_bgmSlider", Slider("BGM", settings.transform, settingsMenu, nameof(SettingsMenu.SetBGMSlider)));
            Set(settingsMenu, "_sfxSlider", Slider("SFX", settings.transform, settingsMenu, nameof(SettingsMenu.SetSFXSlider)));
            Button("Apply", settings.transform, settingsMenu, nameof(SettingsMenu.ApplyChanges));
            var music = settings.AddComponent<PlaySoundFunction>();
            music.Source = Assets.Source("Menu Track", settings.transform, 90f);
            Button("Music", settings.transform, music, nameof(PlaySoundFunction.Play));
            Button("Back", settings.transform, menus, nameof(MenuManager.GoBack));

            // The menus other than the title start hidden, as the settings menu asks.
            levels.SetActive(false);
            // Wake skips inactive objects. LevelSelectScreen, SettingsMenu and PlaySoundFunction
            // therefore get Awake and OnEnable only when ChangeActivation first shows their panel.
            characters.SetActive(false);
            settings.SetActive(false);
            // ActiveUI is set after the other panels are hidden, so only the title is shown.
            menus.ActiveUI = title;
        }

        /// <summary>
        /// Makes a 300 by 20 slider whose value changes call the named method on target through a
        /// persistent listener. The slider gets a child label showing its own name and is returned
        /// so the caller can store it.
        /// </summary>
        static Slider Slider(string name, Transform parent, Object target, string method)
        {
            var slider = Ui(name, parent, 300f, 20f).AddComponent<Slider>();
            slider.onValueChanged.AddPersistentListener(target, method);
            Text("Label", slider.transform, name);
            return slider;
        }

        #endregion

        #region Levels

        static void Level(LevelName level)
        {
            Assets.Make();
            // The theme name is the enum name plus " Theme"; for example, LevelName.Terra gives
            // "Terra Theme", not "Jungle Theme".
            Assets.AudioManager(level + " Theme");

            var area = Go("Level Area");
            Box(area, 60f, 60f, true);
            // This relies on Box having put a Collider2D on the area; otherwise mapBoundsCollider
            // receives null.
            Add<RoomGridGenerator>(Go("Room Grid"), ("mapBoundsCollider", area.GetComponent<Collider2D>()));
            foreach (var (x, y) in Rocks(level))
            {
                // Rocks go on the Obstacles layer, which is the layer the spawner and payload
                // masks select.
                var rock = Go("Rock", null, x, y, LayerMask.NameToLayer("Obstacles"));
                Art(rock, "Rock");
                Box(rock, 3f, 3f, false);
            }

            var manager = Go("GameManager");
            var gameManager = manager.AddComponent<GameManager>();
            // The player is a child of the GameManager object and starts at (0, 0).
            var player = Go("Player", manager.transform, 0f, 0f, LayerMask.NameToLayer("Player"));
            player.tag = "Player";
            player.AddComponent<Rigidbody2D>();
            Circle(player, 0.5f, false);
            player.AddComponent<PlayerController>();
            player.AddComponent<PlayerStats>();
            player.AddComponent<PlayerXP>();
            player.AddComponent<CharacterAppearance>();
            var cameraGo = Go("Main Camera", player.transform);
            cameraGo.tag = "MainCamera";
            // As a child of the player, the camera follows it. z = -10 keeps it in front of the 2D
            // scene, and orthographicSize 7 shows 14 units of height.
            cameraGo.transform.localPosition = new Vector3(0f, 0f, -10f);
            var camera = cameraGo.AddComponent<Camera>();
            camera.orthographicSize = 7f;

            var inventory = Go("WeaponInventory", manager.transform);
            var pivot = Go("WeaponPivot", inventory.transform);
            pivot.AddComponent<DirectionalWeaponRotation>();
            // WeaponInventory must be added here before the GetComponent call for
            // intro.weaponInventory below, or that call finds nothing.
            Add<WeaponInventory>(inventory, ("_rotatingParent", pivot.transform));
            var runner = Go("GARunner", manager.transform).AddComponent<GARunner>();

            var assembler = Go("WeaponAssembler").AddComponent<WeaponAssembler>();
            assembler.PrefabLibrary = Assets.WeaponLibrary;

            var ship = Go("Ship");
            ship.AddComponent<SpriteRenderer>();
            Box(ship, 2f, 2f, true);
            var intro = ship.AddComponent<IntroShipController>();
            intro.flyingSprite = Sprite("ShipFlying");
            intro.landedSprite = Sprite("ShipLanded");
            intro.weaponInventory = inventory.GetComponent<WeaponInventory>();

            var enemyManager = Go("Enemy Manager");
            Go("Enemies", enemyManager.transform);
            var spawner = enemyManager.AddComponent<EnemySpawner2D>();
            spawner.cam = camera;
            spawner.obstacleMask = LayerMask.GetMask("Obstacles");
            // enemyPrefabs and the two tier groups refer to the same two enemy prefabs.
            spawner.enemyPrefabs = new[] { Assets.MeleeEnemy, Assets.RangedEnemy };
            spawner.maxAliveStart = 8;
            spawner.spawnIntervalStart = 2f;
            spawner.tierGroups = new[]
            {
                new EnemySpawner2D.TierGroup { name = "Melee", prefabs = new[] { Assets.MeleeEnemy }, baseWeight = 1f },
                new EnemySpawner2D.TierGroup { name = "Ranged", prefabs = new[] { Assets.RangedEnemy }, baseWeight = 0.5f, unlockAtSeconds = 30f, bonusWeightAtEnd = 1.5f }
            };

            var objectives = Go("ObjectiveManager").AddComponent<ObjectiveManager>();
            var types = new List<ObjectiveType>();
            var points = new List<Transform>();
            // Entry i becomes types[i] and points[i]. For Mars, the first entry becomes
            // ObjectiveType Zone and a "Zone Spawn" point at (10, 0) under the ObjectiveManager.
            foreach (var (name, prefab, x, y) in Objectives.For(level))
            {
                types.Add(new ObjectiveType { name = name, prefab = prefab });
                points.Add(Go(name + " Spawn", objectives.transform, x, y).transform);
            }
            // As with the settings sliders, the field names are strings that a rename in
            // ObjectiveManager would not update.
            Set(objectives, "_objectives", types);
            Set(objectives, "_spawnPoints", points);

            // GameManager is wired last, once every part it refers to exists. Its Awake runs only
            // after the builder returns, so it already sees these fields.
            gameManager.Camera = camera;
            gameManager.GARunner = runner;
            gameManager.ObjectiveManager = objectives;
            gameManager.IntroShipController = intro;
            gameManager.UIManagerPrefab = Assets.InGameUI;
            gameManager.AstronautVisualPrefab = Assets.AstronautVisual;
            gameManager.GhostVisualPrefab = Assets.GhostVisual;
            gameManager.KnightVisualPrefab = Assets.KnightVisual;
        }

        /// <summary>
        /// Each level has three rocks. Terra, like any other level not listed, takes the default
        /// set, mirroring the default case in Objectives.For.
        /// </summary>
        static (float x, float y)[] Rocks(LevelName level) => level switch
        {
            LevelName.Mars => new[] { (-20f, 10f), (20f, -8f), (6f, -20f) },
            LevelName.Neptune => new[] { (-12f, 11f), (20f, 10f), (14f, -14f) },
            _ => new[] { (4f, 14f), (-18f, -14f), (20f, -16f) }
        };

        #endregion
    }
}
