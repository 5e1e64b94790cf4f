using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using WeaponGA;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// The assets and prefabs that the scenes share, made once with blank placeholder art: the
    /// audio mixer and clips, the character visuals, the weapon library, the enemies and the
    /// in-game UI.
    /// </summary>
    public static class Assets
    {
        static bool s_made;

        public static AudioMixer Mixer;
        public static AudioMixerGroup Master, Bgm, Sfx;
        public static GameObject AstronautVisual, GhostVisual, KnightVisual;
        public static WeaponPrefabLibrary WeaponLibrary;
        public static GameObject MeleeEnemy, RangedEnemy, XpPickup;
        public static InGameUIManager InGameUI;

        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);

        public static void Make()
        {
            if (s_made) return;
            s_made = true;

            Mixer = new AudioMixer("MasterVolume", "BGMVolume", "SFXVolume") { name = "MainMixer" };
            Master = new AudioMixerGroup("Master");
            Bgm = new AudioMixerGroup("BGM");
            Sfx = new AudioMixerGroup("SFX");

            AstronautVisual = Character("Astronaut", 5f, 100);
            GhostVisual = Character("Ghost", 6.5f, 70);
            KnightVisual = Character("Knight", 4f, 150);

            WeaponLibrary = MakeWeaponLibrary();
            XpPickup = MakeXpPickup();
            MeleeEnemy = MakeMeleeEnemy();
            RangedEnemy = MakeRangedEnemy();
            InGameUI = MakeInGameUI();
        }

        static GameObject Character(string name, float moveSpeed, int maxHealth)
        {
            var go = Engine.Prefab(name + "Visual");
            Art(go, name);
            Add<CharacterDefinition>(go).data = new CharacterData { characterName = name, moveSpeed = moveSpeed, maxHealth = maxHealth };
            return go;
        }

        /// <summary>The scene's AudioManager: the default music and a source for every global sound.</summary>
        public static AudioManager AudioManager(string music)
        {
            var go = Go("AudioManager");
            var manager = go.AddComponent<AudioManager>();
            manager.Mixer = Mixer;
            manager.Master = Master;
            manager.BGM = Bgm;
            manager.SFX = Sfx;
            Set(manager, "_defaultMusic", Source(music, go.transform, 120f));
            Set(manager, "_placeHolderSFX", Source("PlaceHolder", go.transform, 1f));
            var sounds = new List<SoundMap>();
            foreach (GlobalSound sound in Enum.GetValues(typeof(GlobalSound)))
                sounds.Add(new SoundMap { sound = sound, source = Source(sound.ToString(), go.transform, 1f) });
            Set(manager, "_globalSoundsList", sounds);
            return manager;
        }

        public static AudioSource Source(string name, Transform parent, float seconds)
        {
            var source = Go(name, parent).AddComponent<AudioSource>();
            source.clip = Clip(name, seconds);
            return source;
        }

        #region Weapons

        static WeaponPrefabLibrary MakeWeaponLibrary()
        {
            var library = ScriptableObject.CreateInstance<WeaponPrefabLibrary>();
            library.StraightProjectilePrefab = Projectile<ProjectileStraight>("Bullet");
            library.SinusoidalProjectilePrefab = Projectile<ProjectileSinusoidal>("WaveBullet");
            library.LShapeProjectilePrefab = Projectile<ProjectileLShape>("BentBullet");

            var ranged = Engine.Prefab("RangedWeapon");
            var rangedVisuals = Go("Visuals", ranged.transform);
            var rangedBehaviour = Add<RangedWeaponBehavior>(ranged);
            rangedBehaviour.VisualParent = rangedVisuals.transform;
            rangedBehaviour.StraightProjectilePrefab = library.StraightProjectilePrefab;
            rangedBehaviour.SinusoidalProjectilePrefab = library.SinusoidalProjectilePrefab;
            rangedBehaviour.LShapeProjectilePrefab = library.LShapeProjectilePrefab;
            AddSkins<ProjectileSpread>(rangedVisuals.transform, library.RangedSkins, skin => Go("MuzzlePoint", skin, 0.5f));
            Add<WeaponController>(ranged, ("_spriteRenderer", rangedVisuals.transform.GetChild(0).GetComponent<SpriteRenderer>()));
            library.RangedWeaponBasePrefab = ranged;

            var melee = Engine.Prefab("MeleeWeapon");
            var meleeVisuals = Go("Visuals", melee.transform);
            var meleeBehaviour = Add<MeleeWeaponBehavior>(melee);
            meleeBehaviour.VisualParent = meleeVisuals.transform;
            AddSkins<MeleePattern>(meleeVisuals.transform, library.MeleeSkins, skin =>
            {
                var origin = Go("AttackOrigin", Go("SwingPivot", skin).transform, 0.8f);
                Box(origin, 1.6f, 0.5f, true, 0.4f);
                Add<MeleeHitboxHandler>(origin);
            });
            Add<WeaponController>(melee, ("_spriteRenderer", meleeVisuals.transform.GetChild(0).GetComponent<SpriteRenderer>()));
            library.MeleeWeaponBasePrefab = melee;
            return library;
        }

        /// <summary>A skin child per shape and fire-rate tier, named "Shape_Tier", with its skin definition.</summary>
        static void AddSkins<TShape>(Transform visuals, List<WeaponSkinDefinition> skins, Action<Transform> dress) where TShape : struct, Enum
        {
            foreach (TShape shape in Enum.GetValues(typeof(TShape)))
                foreach (var tier in new[] { "Fast", "Slow" })
                {
                    string skinName = shape + "_" + tier;
                    var skin = Go(skinName, visuals);
                    Art(skin, skinName);
                    dress(skin.transform);
                    var definition = ScriptableObject.CreateInstance<WeaponSkinDefinition>();
                    definition.name = skinName;
                    definition.IsRanged = shape is ProjectileSpread;
                    if (shape is ProjectileSpread spread) definition.SpreadMode = spread;
                    if (shape is MeleePattern pattern) definition.MeleePattern = pattern;
                    definition.FireRateTier = tier;
                    definition.SkinChildName = skinName;
                    skins.Add(definition);
                }
        }

        static GameObject Projectile<T>(string name) where T : ProjectileBase
        {
            var go = Engine.Prefab(name);
            go.layer = LayerMask.NameToLayer("PlayerProjectiles");
            Art(go, name);
            Circle(go, 0.15f, true);
            go.AddComponent<T>();
            return go;
        }

        #endregion

        #region Enemies

        static GameObject MakeXpPickup()
        {
            var go = Engine.Prefab("XP");
            Art(go, "XPGem", Color.green);
            Circle(go, 0.4f, true);
            go.AddComponent<XPPickup>();
            return go;
        }

        static GameObject Enemy(string name, float radius)
        {
            var go = Engine.Prefab(name);
            go.layer = LayerMask.NameToLayer("Enemy");
            Art(go, name);
            go.AddComponent<Rigidbody2D>();
            Circle(go, radius, true);
            Add<EnemyHealth>(go, ("_xpPickupPrefab", XpPickup.GetComponent<XPPickup>())).maxHealth = 12;
            return go;
        }

        static GameObject MakeMeleeEnemy()
        {
            var go = Enemy("Slime", 0.6f);
            var movement = go.AddComponent<EnemyMovement>();
            movement.moveSpeed = 2.5f;
            movement.stopRadius = 0.8f;
            movement.obstacleMask = LayerMask.GetMask("Obstacles");
            movement.enemyMask = LayerMask.GetMask("Enemy");
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle", 1f);
            animator.AddState("Attack", 0.5f, "isAttacking", 0.25f, "AnimEvent_DealDamage");
            var attack = go.AddComponent<RepeatingAttack>();
            attack.damage = 2;
            attack.cooldown = 1f;
            attack.animator = animator;
            return go;
        }

        static GameObject MakeRangedEnemy()
        {
            var shot = Engine.Prefab("EnemyShot");
            shot.layer = LayerMask.NameToLayer("EnemyProjectiles");
            Art(shot, "EnemyShot", Color.red);
            Circle(shot, 0.2f, true);
            shot.AddComponent<Rigidbody2D>();
            shot.AddComponent<RangedProjectile>();

            var go = Enemy("Spitter", 0.5f);
            var animator = go.AddComponent<Animator>();
            animator.AddState("Idle", 1f);
            animator.AddState("Attack", 0.5f, null, 0.25f, "AnimEvent_Shoot");
            var movement = go.AddComponent<RangedMovement>();
            movement.animator = animator;
            var attack = go.AddComponent<RangedAttack>();
            attack.animator = animator;
            attack.projectilePrefab = shot;
            attack.shootPoint = Go("ShootPoint", go.transform, 0.4f).transform;
            attack.damage = 3;
            attack.projectileSpeed = 6f;
            return go;
        }

        #endregion

        #region In-game UI

        static InGameUIManager MakeInGameUI()
        {
            var root = Engine.Prefab("InGameUI");
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            var menus = root.AddComponent<MenuManager>();
            var manager = root.AddComponent<InGameUIManager>();
            var screens = Ui("Screens", root.transform);

            var hud = Ui("HUD", screens.transform);
            var xpBar = Ui("XPBar", hud.transform, 600f, 30f);
            xpBar.AddComponent<Slider>();
            Add<XPBarUI>(xpBar, ("_tmpText", Text("Level", xpBar.transform, "LVL: 1")));
            var slot = Engine.Prefab("WeaponSlot");
            slot.AddComponent<RectTransform>().sizeDelta = new Vector2(64f, 64f);
            slot.AddComponent<Image>();
            Add<UIInventory>(Ui("Inventory", hud.transform), ("_weaponDisplayPrefab", slot));
            MakeObjectiveElements(hud.transform);

            var pause = Ui("PauseMenu", screens.transform);
            var pauseMenu = pause.AddComponent<PauseMenu>();
            Text("Title", pause.transform, "Paused");
            Button("Resume", pause.transform, manager, nameof(InGameUIManager.ResumeButtonOnClick));
            var inventory = Ui("InventoryMenu", screens.transform);
            Button("Inventory", pause.transform, menus, nameof(MenuManager.ChangeActiveUI), inventory);
            Button("Main Menu", pause.transform, manager, nameof(InGameUIManager.MainMenuButtonOnClick));

            var entry = Engine.Prefab("WeaponEntry");
            entry.AddComponent<RectTransform>().sizeDelta = new Vector2(800f, 120f);
            var item = entry.AddComponent<UIInventoryMenuItem>();
            item.UIImage = Ui("Icon", entry.transform).AddComponent<Image>();
            item.descriptionUI = Text("Description", entry.transform, "");
            Text("Title", inventory.transform, "Inventory");
            Add<UIInventoryMenu>(inventory, ("_weaponDisplayPrefab", entry), ("_scrollRect", inventory.AddComponent<ScrollRect>()));
            Button("Back", inventory.transform, menus, nameof(MenuManager.GoBack));

            var levelUp = Ui("LevelUpMenu", screens.transform);
            Text("Title", levelUp.transform, "Level Up!");
            var card = Engine.Prefab("Card");
            card.AddComponent<RectTransform>().sizeDelta = new Vector2(500f, 120f);
            card.AddComponent<Image>();
            card.AddComponent<Button>();
            var pick = card.AddComponent<UIPickWeapon>();
            pick.weaponImage = Ui("Preview", card.transform).AddComponent<Image>();
            pick.tmpText = Text("Text", card.transform, "");
            Add<UILevelUpMenu>(levelUp, ("_weaponContainerPrefab", pick),
                ("_background", (RectTransform)Ui("Background", levelUp.transform, 600f, 800f).transform),
                ("_previewStagingParent", Go("PreviewStaging", root.transform, 1000f, 1000f).transform));

            var gameOver = Ui("GameOver", screens.transform);
            Text("Title", gameOver.transform, "Game Over");
            Button("Main Menu", gameOver.transform, manager, nameof(InGameUIManager.MainMenuButtonOnClick));
            var win = Ui("Win", screens.transform);
            Text("Title", win.transform, "You made it out!");
            Button("Main Menu", win.transform, manager, nameof(InGameUIManager.MainMenuButtonOnClick));

            var notice = Ui("ObjectiveNotice", root.transform);
            Text("Text", notice.transform, "Objective complete!");

            var hpCanvas = Go("HPCanvas", root.transform);
            hpCanvas.AddComponent<UIFollowPlayer>();
            var hp = Text("HP", hpCanvas.transform, "HP");
            hp.gameObject.AddComponent<UIHPDisplay>();

            menus.ActiveUI = hud;
            Set(manager, "_menuManager", menus);
            Set(manager, "_pauseMenu", pauseMenu);
            Set(manager, "_levelUpMenu", levelUp.GetComponent<UILevelUpMenu>());
            Set(manager, "_endScreen", gameOver);
            Set(manager, "_winScreen", win);
            Set(manager, "_completeObjectiveNotification", notice);
            return manager;
        }

        static void MakeObjectiveElements(Transform hud)
        {
            var objectives = Ui("Objectives", hud, 600f, 300f);
            objectives.AddComponent<TMPro.TextMeshProUGUI>();
            var icons = new List<UIObjectiveIcon>();
            foreach (ObjectiveNames name in Enum.GetValues(typeof(ObjectiveNames)))
            {
                if (name == ObjectiveNames.None) continue;
                var icon = Ui(name + "Icon", objectives.transform, 48f, 48f);
                icon.AddComponent<Image>().sprite = Sprite(name + "Icon");
                Text("Label", icon.transform, "");
                icons.Add(new UIObjectiveIcon { Name = name, IconObject = icon, DebugText = "-> " + name });
            }
            var indicator = Engine.Prefab("Indicator");
            indicator.AddComponent<RectTransform>().sizeDelta = new Vector2(64f, 64f);
            indicator.AddComponent<CanvasGroup>();
            indicator.AddComponent<UIObjectiveIndicator>();
            Add<UIObjectiveElements>(objectives, ("_icons", icons), ("_indicatorPrefab", indicator.GetComponent<UIObjectiveIndicator>()));
        }

        #endregion
    }
}
