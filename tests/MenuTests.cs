/*
 * Drives the menus and audio through a Game harness that is disposed after each test. Do issues
 * scripted clicks, slides and waits, and Screen and Output return the rendered text and the log.
 * Mixer reads the decibel value that the sliders actually produced, and saved settings are checked
 * both in the data path's PlayerPrefs.txt and by reloading the menu scene.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Reads an exposed mixer parameter by name and ignores whether GetFloat found it.
        /// </summary>
        static float Mixer(string name)
        {
            Start.Assets.Mixer.GetFloat(name, out var value);
            return value;
        }

        [Fact]
        public void Menus_show_one_menu_switch_on_buttons_and_go_back()
        {
            using var game = new Game();
            Assert.Contains("menu: Title", game.Screen());
            // Only the active menu is rendered, so a button that belongs to another menu must not
            // appear on the title screen.
            Assert.DoesNotContain("button: Mars", game.Screen());

            game.Do("click Play", "click Next");
            Assert.Contains("menu: CharacterSelect", game.Screen());
            // Back retraces the visited menus in reverse: CharacterSelect to LevelSelect, then
            // LevelSelect to Title.
            game.Do("click Back");
            Assert.Contains("menu: LevelSelect", game.Screen());
            game.Do("click Back");
            Assert.Contains("menu: Title", game.Screen());

            // With no history left, going back logs an error and keeps the title menu on screen.
            Game.Find<MenuManager>().GoBack();
            Assert.Contains("[error] No previous UI to go to!", game.Output);
            Assert.Contains("menu: Title", game.Screen());
        }

        [Fact]
        public void Start_loads_the_chosen_level_with_the_characters_visual_and_stats()
        {
            using var game = new Game();
            game.Enter("Terra", "Ghost");

            Assert.Contains("scene: Jungle", game.Screen());
            Assert.Equal(WeaponGA.LevelName.Terra, WeaponGA.RuntimeSelections.SelectedLevel);
            Assert.Equal(WeaponGA.CharacterName.Ghost, WeaponGA.RuntimeSelections.SelectedCharacter);
            Assert.Equal(70, GameManager.Instance.GetPlayerStats().Health);
            // Passing true includes inactive children, so exactly one character visual may exist
            // on the player, hidden or not.
            Assert.Single(GameManager.Instance.Player.GetComponentsInChildren<CharacterDefinition>(true));

            // The narrow x range after one second of movement pins down how far the player travels
            // with the chosen character's stats.
            game.Do("wait 4", "click Card 1", "move 1 0", "wait 1");
            Assert.InRange(GameManager.Instance.Player.transform.position.x, 6.2f, 6.6f);
        }

        [Fact]
        public void Start_with_no_level_picked_loads_Mars()
        {
            using var game = new Game();
            // No level is clicked on the way to Start, so the level falls back to Mars.
            game.Do("click Play", "click Next", "click Knight", "click Start", "wait 0.1");
            Assert.Contains("scene: Mars", game.Screen());
        }

        [Fact]
        public void Quit_ends_the_program()
        {
            using var game = new Game();
            game.Do("click Quit");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void Volume_sliders_set_decibels_Apply_saves_them_and_the_next_start_restores_them()
        {
            using var game = new Game();
            // On the linear -80 to 5 dB scale, Master 0.5 maps to -80 + 0.5 × 85 = -37.5 and SFX 0
            // hits the -80 floor; Apply writes them to PlayerPrefs.txt.
            game.Do("click Settings", "slide Master 0.5", "slide SFX 0", "click Apply", "click Back");
            Assert.Equal(-37.5f, Mixer("MasterVolume"));
            Assert.Equal(-80f, Mixer("SFXVolume"));
            Assert.Contains("MasterVolume=-37.5", File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt")));

            // BGM is moved but not applied; after Back the mixer holds 0 rather than the -63 that
            // 0.2 would map to.
            game.Do("click Settings", "slide BGM 0.2", "click Back");
            Assert.Equal(0f, Mixer("BGMVolume"));

            // A value outside 0 to 1 is logged as an error and leaves the applied Master value
            // untouched.
            game.Do("click Settings", "slide Master 1.5");
            Assert.Contains("[error] volume slider set above 1 or below 0, it is set to 1.5", game.Output);
            Assert.Equal(-37.5f, Mixer("MasterVolume"));

            // Overwriting the mixer before reloading shows that the saved values are reapplied on
            // load.
            Start.Assets.Mixer.SetFloat("MasterVolume", 0f);
            Engine.LoadScene("Main Menu");
            Engine.Frame();
            Assert.Equal(-37.5f, Mixer("MasterVolume"));
            Assert.Equal(-80f, Mixer("SFXVolume"));
        }

        [Fact]
        public void Music_loops_one_track_at_a_time_and_sounds_play_by_name()
        {
            using var game = new Game();
            var theme = Game.Named("Theme").GetComponent<AudioSource>();
            Assert.True(theme.isPlaying && theme.loop);
            Assert.Contains("[sound] Theme (BGM)", game.Output);

            // Do returns the output its commands produced; Music starts the menu track and stops
            // the theme, so only one track plays.
            Assert.Contains("[sound] Menu Track (BGM)", game.Do("click Settings", "click Music"));
            Assert.False(theme.isPlaying);

            AudioManager.Instance.PlayGlobalSFX(GlobalSound.ButtonClick);
            Assert.Contains("[sound] ButtonClick (SFX)", game.Output);
            AudioManager.Instance.PlayGlobalSFX((GlobalSound)99);
            Assert.Contains("[error] Could not find 99", game.Output);
        }

        [Fact]
        public void An_SFX_instance_is_a_separate_copy_that_plays_loops_stops_and_is_destroyed()
        {
            using var game = new Game();
            // The shared LaserSFX source is kept to show that playing the instance leaves it
            // silent.
            var shared = Game.Named("LaserSFX").GetComponent<AudioSource>();
            var instance = AudioManager.Instance.SFXInstanceFromGlobal(GlobalSound.LaserSFX);
            instance.PlaySFX(loop: true);
            game.Do("wait 2");
            Assert.True(instance.IsPlaying);
            Assert.False(shared.isPlaying);

            instance.Stop();
            Assert.False(instance.IsPlaying);
            instance.PlaySFX();
            // The count is taken while the copy exists; the short wait lets its removal take
            // effect before the count drops by one.
            int copies = AudioManager.Instance.transform.childCount;
            instance.StopAndDestroy();
            game.Do("wait 0.1");
            Assert.Equal(copies - 1, AudioManager.Instance.transform.childCount);
            Assert.Null(AudioManager.Instance.SFXInstanceFromGlobal((GlobalSound)99));
        }

        [Fact]
        public void Decibels_map_linearly_from_minus_80_to_5_and_near_zero_is_silence()
        {
            using var game = new Game();
            var settings = Game.Named("Canvas").GetComponentInChildren<SettingsMenu>(true);
            game.Do("click Settings");
            settings.SetBGMSlider(1f);
            Assert.Equal(5f, Mixer("BGMVolume"));
            // On the linear scale 0.0005 would give about -79.96, but values this near zero are
            // forced to the -80 floor.
            settings.SetBGMSlider(0.0005f);
            Assert.Equal(-80f, Mixer("BGMVolume"));
            // Negative input also ends at -80, and the log names the value it was given.
            settings.SetBGMSlider(-0.1f);
            Assert.Equal(-80f, Mixer("BGMVolume"));
            Assert.Contains("set to -0.1", game.Output);
        }
    }
}
