/*
 * Exercises each objective type inside a level built by Level.Quiet, steering the player with
 * Level.GoTo or Level.Follow, advancing time with wait commands and reading hidden timers and
 * lists through Level.Private. Completion is read from the GameManager's CompleteObjectives table.
 * Many targets are rolled at start, so the tests use fields such as requiredTime, requiredKills or
 * orbCount instead of fixed numbers. The last two tests cover what completion drives elsewhere:
 * the level counter, the notice and indicators, and the ship that ends the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ObjectiveTests
    {
        static bool Complete(ObjectiveNames name) => GameManager.Instance.CompleteObjectives[name];

        [Fact]
        public void Zone_completes_after_the_rolled_time_inside_and_progress_decays_after_leaving()
        {
            using var game = Level.Quiet();
            var zone = Game.Find<ObjectiveZone>();
            // Three seconds inside, then a step out to y 5 leaves the zone with partial progress.
            Level.GoTo(game, 10f, 0f);
            game.Do("wait 3");
            Level.GoTo(game, 10f, 5f);
            float held = Level.Private<float>(zone, "timeInside");
            // Progress holds still for the first four seconds after leaving and only begins to
            // fall within the next two.
            game.Do("wait 4");
            Assert.Equal(held, Level.Private<float>(zone, "timeInside"));
            game.Do("wait 2");
            Assert.True(Level.Private<float>(zone, "timeInside") < held);

            Level.GoTo(game, 10f, 0f);
            game.Do("wait " + zone.requiredTime);
            Assert.True(Complete(ObjectiveNames.Zone));
            // Completion grants XP, which raises CurrentLVL to 2 here.
            Assert.Equal(2, GameManager.Instance.CurrentLVL);
        }

        [Fact]
        public void Kill_zone_counts_only_kills_inside_it_up_to_the_rolled_number()
        {
            using var game = Level.Quiet();
            var zone = Game.Find<ObjectiveKillZone>();
            // This enemy dies at (8, 8), outside the zone, so its kill must not count.
            var outside = Level.Spawn(Start.Assets.MeleeEnemy, 8f, 8f);
            outside.GetComponent<EnemyHealth>().TakeDamage(50);
            for (int i = 0; i < zone.requiredKills; i++)
            {
                Assert.False(Complete(ObjectiveNames.KillEnemies));
                var enemy = Level.Spawn(Start.Assets.MeleeEnemy, -12f, 2f);
                // The short wait lets the zone register the enemy before it dies, and the check at
                // the top of each pass shows completion never comes early.
                game.Do("wait 0.1");
                enemy.GetComponent<EnemyHealth>().TakeDamage(50);
            }

            Assert.True(Complete(ObjectiveNames.KillEnemies));
            Assert.Equal($"KillZone Progress: {zone.requiredKills}/{zone.requiredKills} kills", zone.StatusText());
        }
    
        [Fact]
        public void Payload_is_escorted_along_the_A_star_path_round_the_rock_through_its_waypoints()
        {
            using var game = Level.Quiet("Neptune");
            var payload = Game.Find<ObjectivePayload>();
            var path = Level.Private<List<Vector3>>(payload, "path");
            // No path point may lie within 2 units of the rock near (-12, 11) on both axes.
            Assert.DoesNotContain(path, p => Mathf.Abs(p.x + 12f) < 2f && Mathf.Abs(p.y - 11f) < 2f);
            // A pebble 0.2 off the first diagonal step, clear of the path's cells.
            Start.Build.Circle(Start.Build.Go("Pebble", null, -11.64f, 6.64f, LayerMask.NameToLayer("Obstacles")), 0.05f, false);

            // Standing at (-12, 4) beside the payload moves it; at (-12, -2) it must not move for
            // a full second.
            Level.GoTo(game, -12f, 4f);
            game.Do("wait 1");
            Level.GoTo(game, -12f, -2f);
            Vector3 stopped = payload.transform.position;
            game.Do("wait 1");
            Assert.Equal(stopped, payload.transform.position);

            Level.Follow(game, payload.transform, 20f);
            Assert.True(payload.objectiveCompleted);
            Assert.True(Complete(ObjectiveNames.Payload));
            // Twenty seconds of following is enough to bring the payload within one unit of its
            // second waypoint.
            Assert.True(Vector3.Distance(payload.transform.position, payload.waypoints[1].position) < 1f);
        }

        [Fact]
        public void The_pathfinder_finds_a_clear_path_and_falls_back_to_the_goal_when_there_is_none()
        {
            using var game = Level.Quiet("Neptune");
            var finder = Game.Find<PayloadPathfinder>();
            // The path ends exactly at the goal, and every point passes the finder's own clearance
            // radius and obstacle mask.
            var path = finder.FindPath(new Vector3(-12f, 6f, 0f), new Vector3(-12f, 16f, 0f));
            Assert.Equal(new Vector3(-12f, 16f, 0f), path.Last());
            Assert.All(path, p => Assert.Null(Physics2D.OverlapCircle(p, finder.clearanceRadius, finder.obstacleMask)));

            // A goal inside the rock has no clear path, so the result is the goal alone and a
            // message is logged.
            var unreachable = finder.FindPath(new Vector3(-12f, 6f, 0f), new Vector3(-12f, 11f, 0f));
            Assert.Equal(new[] { new Vector3(-12f, 11f, 0f) }, unreachable);
            Assert.Contains("Pathfinder: No valid path found.", game.Output);
        }

        [Fact]
        public void Zone_payload_mover_rolls_straight_to_its_target_while_the_player_is_near()
        {
            using var game = Level.Quiet();
            var cart = Game.Find<ZonePayloadMover>();
            game.Do("wait 2");
            Assert.Equal(new Vector3(-14f, -12f, 0f), cart.transform.position);

            Level.GoTo(game, -14f, -10f);
            Level.Follow(game, cart.transform, 8f);
            Assert.True(cart.objectiveCompleted);
            Assert.True(Complete(ObjectiveNames.Payload));
            // The target shares the start's y of -12, so an unchanged y shows the cart rolled in a
            // straight line.
            Assert.Equal(-12f, cart.transform.position.y);
        }
    
        static void Press(Game game, int plate)
        {
            // Plates are 2 units apart from x 9, so plate 0 is at 9 and plate 3 at 15; the player
            // drops to y -4.6, slides to that x, then steps up to y -3.
            float x = 9f + 2f * plate;
            Level.GoTo(game, GameManager.Instance.Player.transform.position.x, -4.6f);
            Level.GoTo(game, x, -4.6f);
            Level.GoTo(game, x, -3f);
        }

        [Fact]
        public void Simon_says_grows_the_sequence_on_success_and_replays_it_after_a_wrong_plate_or_a_timeout()
        {
            using var game = Level.Quiet("Neptune");
            var simon = Game.Find<ObjectiveSimonSays>();
            var sequence = Level.Private<List<int>>(simon, "sequence");
            Level.GoTo(game, 12f, -5f);
            game.Do("wait 4");
            Assert.True(simon.AcceptingInput);
            // Adding one modulo 4 always picks a plate other than the first in the sequence,
            // wrapping 3 to 0.
            Press(game, (sequence[0] + 1) % 4);
            game.Do("wait 0.1");
            Assert.False(simon.AcceptingInput);
            Assert.Contains("[sound] Incorrect (SFX)", game.Output);
            Assert.Single(sequence);

            // Sitting through the replay and the whole input timeout without pressing also leaves
            // the sequence at one step.
            game.Do("wait " + (4.8f + simon.inputTimeout));
            Assert.Single(sequence);
            Assert.False(simon.AcceptingInput);

            while (!Complete(ObjectiveNames.SimonSays))
            {
                int round = sequence.Count;
                // Polls in 0.1 second steps, for up to 20 seconds, until input opens.
                for (int i = 0; i < 200 && !simon.AcceptingInput; i++) game.Do("wait 0.1");
                // A copy is pressed because a correct round adds a step to the live list.
                foreach (int plate in sequence.ToList()) Press(game, plate);
                game.Do("wait 1.5");
                // Each correct round either finishes the objective or grows the sequence by
                // exactly one.
                Assert.True(Complete(ObjectiveNames.SimonSays) || sequence.Count == round + 1);
            }
            Assert.Equal(simon.maxSequenceLengthChosen, sequence.Count);
        }

        [Fact]
        public void Zone_payload_is_captured_then_its_payload_is_escorted_to_its_destination()
        {
            using var game = Level.Quiet("Terra");
            var objective = Game.Find<ObjectiveZonePayload>();
            Level.GoTo(game, 10f, 1f);
            game.Do("wait 2");
            Level.GoTo(game, 10f, -6f);
            float held = Level.Private<float>(objective, "captureProgress");
            game.Do("wait 2");
            // Two seconds outside lower capture progress by one, to one decimal place, which is
            // half a unit per second.
            Assert.Equal(held - 1f, Level.Private<float>(objective, "captureProgress"), 1);
            Level.GoTo(game, 10f, 1f);
            game.Do("wait 5");
            var cart = Game.Named("ZoneCart").transform;

            Level.Follow(game, cart, 12f);
            Assert.True(Complete(ObjectiveNames.ZonePayload));
            Assert.True(Vector3.Distance(cart.position, Game.Named("spawnroom1").transform.position) <= 1f);
        }
    
        [Fact]
        public void A_zone_payload_without_a_destination_is_escorted_ten_units_up()
        {
            using var game = Level.Quiet("Terra");
            var objective = Game.Find<ObjectiveZonePayload>();
            // With no destination, the cart's target is ten units above it, so it ends with y
            // between 9 and 10.
            objective.payloadDestination = null;
            Level.GoTo(game, 10f, 1f);
            game.Do("wait 6.5");

            Level.Follow(game, Game.Named("ZoneCart").transform, 8f);
            Assert.True(Complete(ObjectiveNames.ZonePayload));
            Assert.InRange(Game.Named("ZoneCart").transform.position.y, 9f, 10f);
        }

        [Fact]
        public void Shrine_orbs_launch_when_the_player_comes_near_and_each_is_carried_back()
        {
            using var game = Level.Quiet("Neptune");
            var shrine = Game.Find<ObjectiveShrine>();
            game.Do("wait 1");
            Assert.Empty(shrine.spawnedOrbs);
            Level.GoTo(game, 0f, -10f);
            // Orbs launch orbLaunchDelay apart, and three extra seconds give margin for the last
            // one.
            game.Do("wait " + (shrine.orbCount * shrine.orbLaunchDelay + 3f));
            Assert.Equal(shrine.orbCount, shrine.spawnedOrbs.Count);
            Assert.Contains("[sound] LaunchOrb (SFX)", game.Output);

            // A copy is iterated so that a change to spawnedOrbs while collecting does not break
            // the loop.
            foreach (var orb in shrine.spawnedOrbs.ToList())
            {
                Level.GoTo(game, orb.transform.position.x, orb.transform.position.y);
                game.Do("wait 0.1");
                // Touching an orb attaches an OrbFollower to it.
                Assert.NotNull(orb.GetComponent<OrbFollower>());
            }
            Assert.Contains("[sound] GrabOrb (SFX)", game.Output);
            Level.GoTo(game, 0f, -12.5f);
            game.Do("wait 3");

            Assert.Equal($"Shrine: {shrine.orbCount}/{shrine.orbCount} orbs returned", shrine.StatusText());
            Assert.True(Complete(ObjectiveNames.Shrine));
        }

        [Fact]
        public void A_shrine_with_fewer_orb_spots_than_rolled_orbs_completes_when_the_launched_ones_return()
        {
            using var game = Level.Quiet("Neptune");
            var shrine = Game.Find<ObjectiveShrine>();
            // Every ObjSpawn but the first is removed, so only one spot remains.
            foreach (var spot in Object.FindObjectsOfType<Transform>().Where(t => t.name == "ObjSpawn").Skip(1)) Object.Destroy(spot.gameObject);
            Level.GoTo(game, 0f, -10f);
            game.Do("wait 3");
            // Only one orb launches, however many were rolled, and returning it is enough.
            var orb = Assert.Single(shrine.spawnedOrbs);
            Level.GoTo(game, orb.transform.position.x, orb.transform.position.y);
            game.Do("wait 0.1");
            Level.GoTo(game, 0f, -12.5f);
            game.Do("wait 3");

            Assert.True(Complete(ObjectiveNames.Shrine));
        }

        [Fact]
        public void Defense_holds_for_the_rolled_time_and_an_enemy_inside_resets_it()
        {
            using var game = Level.Quiet("Terra");
            var defense = Game.Find<ObjectiveDefense>();
            Level.GoTo(game, -12f, 0f);
            game.Do("wait 2");
            var enemy = Level.Spawn(Start.Assets.MeleeEnemy, -15f, 3f);
            // Movement is off so the enemy stays inside; within half a second the timer resets to
            // 0 and the failure sound plays.
            enemy.GetComponent<EnemyMovement>().enabled = false;
            game.Do("wait 0.5");
            Assert.Equal(0f, Level.Private<float>(defense, "defenseTimer"));
            Assert.Contains("[sound] DefenseFailure (SFX)", game.Output);

            enemy.GetComponent<EnemyHealth>().TakeDamage(50);
            // The timer restarts after the kill: one second short of defenseDuration the objective
            // is still open, and 0.2 seconds later it is complete.
            game.Do("wait " + (defense.defenseDuration - 1));
            Assert.False(Complete(ObjectiveNames.Defend));
            game.Do("wait 1.2");
            Assert.True(Complete(ObjectiveNames.Defend));
        }

        [Fact]
        public void Crystal_fires_rotating_lasers_when_hit_heals_after_a_quiet_spell_and_breaks()
        {
            using var game = Level.Quiet();
            var crystal = Game.Find<CrystalObjective>();
            Level.GoTo(game, 0f, 8f);
            crystal.TakeDamage(30);
            // A hit spawns four lasers, the pivot turns them, and the player at (0, 8) takes
            // damage.
            Assert.Equal(4, Level.Count("Laser"));
            var pivot = crystal.laserPivot.rotation;
            game.Do("wait 6");
            Assert.NotEqual(pivot, crystal.laserPivot.rotation);
            Assert.True(GameManager.Instance.GetPlayerStats().Health < 100);

            // Ten quiet seconds at (0, 2) remove the lasers and refill the crystal to its maximum.
            Level.GoTo(game, 0f, 2f);
            game.Do("wait 10");
            Assert.Equal(0, Level.Count("Laser"));
            Assert.Equal($"Crystal HP: {crystal.maxHealthValue}/{crystal.maxHealthValue}", crystal.StatusText());

            game.Do("mouse 960 1080");
            // A ranged weapon dealing 20 every 0.25 seconds with range 9 breaks the crystal within
            // three seconds from (0, 5), and no laser remains.
            Level.Equip(Level.Config(WeaponGA.WeaponType.Ranged, damage: 20, cooldown: 0.25f, range: 9f));
            Level.GoTo(game, 0f, 5f);
            game.Do("wait 3");
            Assert.True(Complete(ObjectiveNames.Crystal));
            Assert.Equal(0, Level.Count("Laser"));
        }
    
        [Fact]
        public void A_completed_objective_grants_XP_is_marked_shows_the_notice_and_the_UI_lists_and_points_at_objectives()
        {
            using var game = Level.Quiet();
            string screen = game.Screen();
            // The backreference \1 requires the crystal's current HP to equal its maximum.
            Assert.Matches("text: Zone Progress: 0.0/\\d+ seconds \\| KillZone Progress: 0/\\d kills \\| Crystal HP: (\\d+)/\\1", screen);
            var indicators = Object.FindObjectsOfType<UIObjectiveIndicator>();
            // Only the third indicator is visible at first, matching arrow text that names the
            // crystal and not the zone.
            Assert.Equal(new[] { 0f, 0f, 1f }, indicators.Select(i => i.CanvasGroup.alpha));
            Assert.Contains("text: -> Crystal", screen);
            Assert.DoesNotContain("text: -> Zone", screen);
            var notice = Level.Private<GameObject>(GameManager.Instance.UIManager, "_completeObjectiveNotification");
            Assert.False(notice.activeSelf);

            GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.Crystal);
            Assert.True(Complete(ObjectiveNames.Crystal));
            Assert.Equal(2, GameManager.Instance.CurrentLVL);
            Assert.True(notice.activeSelf);
            game.Do("wait 1");
            game.Pick();
            game.Do("wait 0.1");
            // Once the crystal is complete, its indicator fades to 0.
            Assert.Equal(0f, Object.FindObjectsOfType<UIObjectiveIndicator>()[2].CanvasGroup.alpha);
            game.Do("wait 5");
            // The notice is still shown one second after the grant and is gone after six.
            Assert.False(notice.activeSelf);
        }

        [Fact]
        public void With_every_objective_done_the_list_adds_the_ship_and_walking_into_it_wins()
        {
            using var game = Level.Quiet("Terra");
            Level.GoTo(game, 0f, -4f);
            Level.GoTo(game, 0f, -0.5f);
            game.Do("wait 1");
            // Walking into the ship before the objectives are done does not win.
            Assert.DoesNotContain("menu: Win", game.Screen());

            Level.GoTo(game, 0f, -4f);
            GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.ZonePayload);
            GameManager.Instance.ObjectiveManager.GrantObjectiveXP(ObjectiveNames.Defend);
            game.Do("wait 1");
            // One Pick follows each of the two grants, after which the objective list sends the
            // player back to the ship.
            game.Pick();
            game.Do("wait 1");
            game.Pick();
            Assert.Contains("Go back to your ship!", game.Screen());

            Level.GoTo(game, 0f, -0.5f);
            game.Do("wait 3.5");
            Assert.Contains("menu: Win", game.Screen());
            // Entering the ship now shows the Win menu, lifts the ship above y 10 and ends the
            // game.
            Assert.True(GameManager.Instance.IntroShipController.transform.position.y > 10f);
            Assert.True(GameManager.Instance.IsGameEnded);
        }
    }
}
