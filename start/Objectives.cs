/*
 * Builds, for each level, a lazy sequence of objective prefabs, each with the x, y of its spawn
 * point. Scenes.Level walks the sequence and turns each entry into an ObjectiveType plus a
 * spawn-point child of the ObjectiveManager. Every prefab comes from Engine.Prefab, so it stays
 * out of the scene and gets no Awake or Start until it is instantiated. Parts built as a prefab's
 * children are cloned with it, and the script's references to them are remapped to the clone's own
 * children. Separate prefabs, such as the laser or the orb, stay shared references. For is an
 * iterator, so the marker objects it makes are only created as enumeration reaches them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using WeaponGA;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// Each level's objective prefabs, wired as their scripts expect, with where they spawn. The
    /// points they travel to (waypoints, targets, orb spots, "spawnroom1") are placed in the level.
    /// </summary>
    public static class Objectives
    {
        /// <summary>
        /// Each tuple's name and prefab become one ObjectiveType, and its x, y become one spawn
        /// point. The order of the yields is therefore the order of both lists that Scenes.Level
        /// builds.
        /// </summary>
        public static IEnumerable<(ObjectiveNames name, GameObject prefab, float x, float y)> For(LevelName level)
        {
            switch (level)
            {
                case LevelName.Mars:
                    yield return (ObjectiveNames.Zone, Zone(), 10f, 0f);
                    yield return (ObjectiveNames.KillEnemies, KillZone(), -10f, 0f);
                    yield return (ObjectiveNames.Crystal, Crystal(), 0f, 14f);
                    // The target at (-2, -12) lies on the cart's row, 12 units to the right of the
                    // cart's spawn at (-14, -12). ZonePayloadMover is given only this one
                    // transform.
                    yield return (ObjectiveNames.Payload, ZonePayloadMover(Go("PayloadTarget", null, -2f, -12f).transform), -14f, -12f);
                    break;
                case LevelName.Neptune:
                    // The payload spawns at (-12, 6). Its waypoints are passed in this order:
                    // (-12, 16), which is 10 units up, then (-4, 16), which is 8 units right.
                    yield return (ObjectiveNames.Payload, Payload(Go("Waypoint 1", null, -12f, 16f).transform, Go("Waypoint 2", null, -4f, 16f).transform), -12f, 6f);
                    yield return (ObjectiveNames.SimonSays, SimonSays(), 12f, 0f);
                    // These five ObjSpawn markers are made between two yields, so they exist only
                    // if enumeration goes past SimonSays. The foreach in Scenes.Level always does.
                    foreach (var (x, y) in new[] { (6f, -18f), (-6f, -18f), (0f, -22f), (8f, -10f), (-8f, -10f) })
                        Go("ObjSpawn", null, x, y);
                    yield return (ObjectiveNames.Shrine, Shrine(), 0f, -14f);
                    break;
                default:
                    // The default case covers Terra and any other level. spawnroom1 is created
                    // before the first yield, as soon as enumeration starts.
                    Go("spawnroom1", null, 10f, 14f);
                    yield return (ObjectiveNames.ZonePayload, ZonePayload(), 10f, 0f);
                    yield return (ObjectiveNames.Defend, Defense(), -12f, 0f);
                    break;
            }
        }

        static GameObject Zone()
        {
            var go = Engine.Prefab("Zone");
            Art(go, "ZoneCircle");
            Circle(go, 3f, true);
            go.AddComponent<ObjectiveZone>();
            return go;
        }

        static GameObject KillZone()
        {
            var go = Engine.Prefab("KillZone");
            Art(go, "KillZoneCircle");
            Circle(go, 5f, true);
            var particles = Go("KillParticles", go.transform).AddComponent<ParticleSystem>();
            Add<ObjectiveKillZone>(go, ("killParticle", particles));
            return go;
        }

        static GameObject Crystal()
        {
            // The laser is its own prefab rather than a child. Instantiating a crystal keeps
            // laserPrefab pointing at this one shared laser and does not clone it.
            var laser = Engine.Prefab("Laser");
            Art(laser, "LaserBeam", Color.red);
            Box(laser, 8f, 0.3f, true, 4.5f);
            laser.AddComponent<CrystalLaser>();

            var go = Engine.Prefab("Crystal");
            // go.layer takes a layer index from NameToLayer, unlike the mask fields set elsewhere,
            // which take GetMask bit masks. For example, a layer at index 8 is index 8 here but
            // mask 256 there.
            go.layer = LayerMask.NameToLayer("Enemy");
            Art(go, "Crystal");
            Circle(go, 1f, false);
            var crystal = go.AddComponent<CrystalObjective>();
            crystal.laserPrefab = laser;
            // LaserPivot and the HealthBar are children of the crystal. A cloned crystal's
            // laserPivot and healthFill therefore point at its own pivot and bar.
            crystal.laserPivot = Go("LaserPivot", go.transform).transform;
            crystal.healthFill = Ui("HealthBar", go.transform, 100f, 10f).AddComponent<Image>();
            return go;
        }

        static GameObject ZonePayloadMover(Transform target)
        {
            var go = Engine.Prefab("PayloadCart");
            Art(go, "Cart");
            Circle(go, 1f, true);
            go.AddComponent<ZonePayloadMover>().target = target;
            return go;
        }

        static GameObject Payload(params Transform[] waypoints)
        {
            var go = Engine.Prefab("Payload");
            Art(go, "Payload");
            Circle(go, 1f, true);
            go.AddComponent<Animator>();
            // PayloadPathfinder and ObjectivePayload get the same Obstacles mask, which matches
            // the layer that Scenes.Level puts on the rocks.
            go.AddComponent<PayloadPathfinder>().obstacleMask = LayerMask.GetMask("Obstacles");
            var payload = go.AddComponent<ObjectivePayload>();
            payload.waypoints = waypoints;
            payload.obstacleMask = LayerMask.GetMask("Obstacles");
            return go;
        }

        static GameObject SimonSays()
        {
            var go = Engine.Prefab("SimonSays");
            Circle(go, 1f, true);
            var simon = go.AddComponent<ObjectiveSimonSays>();
            simon.screenRenderer = Art(Go("Screen", go.transform, 0f, 1f), "SimonScreen", Color.black);
            simon.screenLight = Go("Light", go.transform, 0f, 1f).AddComponent<Light2D>();
            simon.sfxSource = go.AddComponent<AudioSource>();
            simon.correctSfx = Assets.Clip("Correct", 1f);
            simon.incorrectSfx = Assets.Clip("Incorrect", 1f);
            var plates = new List<GameObject>();
            // The plate count follows simon.colors as read right after AddComponent. The prefab is
            // outside the scene, so no Awake has run yet, and colors must already be filled when
            // the component is constructed. Plate i sits at x = -3 + 2i, y = -3; for four colors
            // that gives x = -3, -1, 1 and 3.
            for (int i = 0; i < simon.colors.Length; i++)
            {
                var plate = Go("Plate " + i, go.transform, -3f + 2f * i, -3f);
                var sr = Art(plate, "Plate");
                Box(plate, 1f, 1f, true);
                var sp = plate.AddComponent<SimonPlate>();
                // The plate is a child in the same tree as simon. Cloning therefore remaps
                // parentSimon to the clone's own ObjectiveSimonSays, and colorPlates to the
                // clone's own plates.
                sp.parentSimon = simon;
                sp.colorIndex = i;
                sp.sr = sr;
                plates.Add(plate);
            }
            simon.colorPlates = plates.ToArray();
            return go;
        }

        static GameObject Shrine()
        {
            var orb = Engine.Prefab("Orb");
            Art(orb, "Orb", Color.cyan);
            Circle(orb, 0.4f, true);
            orb.AddComponent<ShrineOrb>();

            var go = Engine.Prefab("Shrine");
            Art(go, "Shrine");
            Circle(go, 1f, true);
            go.AddComponent<ObjectiveShrine>().orbPrefab = orb;
            return go;
        }

        static GameObject ZonePayload()
        {
            var cart = Engine.Prefab("ZoneCart");
            Art(cart, "Cart");
            cart.AddComponent<Animator>();

            var go = Engine.Prefab("ZonePayload");
            Art(go, "CaptureZone");
            // The cart is a separate prefab, so every ZonePayload clone refers to this same cart
            // prefab.
            go.AddComponent<ObjectiveZonePayload>().payloadPrefab = cart;
            return go;
        }

        static GameObject Defense()
        {
            var go = Engine.Prefab("DefensePoint");
            Art(go, "DefenseCircle");
            go.AddComponent<CircleCollider2D>();
            // enemyLayer is a bit mask from GetMask, not a layer index.
            go.AddComponent<ObjectiveDefense>().enemyLayer = LayerMask.GetMask("Enemy");
            return go;
        }
    }
}
