/*
 * Checks the player settings that persist or follow the language: the music and effect switches,
 * effect playback, BGM fading, and language-driven date text, logo and strings. Find resolves
 * paths under MainMenuUI with Transform.Find, which also reaches inactive children such as the
 * Open and Close toggle images.
 */
using System.Globalization;
using Dravetix.UI.MenuStates;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SoundAndLanguageTests
    {
        static GameObject Find(string path) { return GameObject.Find("MainMenuUI").transform.Find(path).gameObject; }

        [Fact]
        public void MusicAndEffectSwitchesMuteTheirSoundsAndAreKeptAfterARestart()
        {
            var folder = GameRun.NewSaveFolder();
            GameRun.BootToMenu(folder);
            var audio = GameAudioManager.Instance;
            // The menu starts with its BGM playing unmuted.
            Assert.True(audio.loopBgm.isPlaying && !audio.loopBgm.mute);
            Assert.Equal(AudioName.BGM, audio.loopBgm.clip.name);
            Assert.True(GameRun.Press("MainMenuViewModel.OnClickSetting"));
            Assert.True(Find("Screens/SettingMessageBox/MusicToggle/Open").activeSelf);

            // The music switch mutes the BGM rather than stopping it, and the toggle swaps its
            // Open image for Close.
            Assert.True(GameRun.Press("GameAudioManager.SoundSwitchCommand"));
            Assert.True(audio.loopBgm.mute);
            Assert.True(Find("Screens/SettingMessageBox/MusicToggle/Close").activeSelf);
            Assert.False(Find("Screens/SettingMessageBox/MusicToggle/Open").activeSelf);
            Assert.True(GameRun.Press("GameAudioManager.EffectSwitchCommand"));
            var unlock = audio.transform.Find(AudioName.UnLockItem).GetComponent<AudioSource>();
            audio.PlaySingleAudio(AudioName.UnLockItem);
            // With effects off, a single effect does not start.
            Assert.False(unlock.isPlaying);

            // After a reboot from the same folder both switches come back off, and the round's BGM
            // stays muted.
            GameRun.BootToMenu(folder);
            Assert.True(GameAudioManager.Instance.loopBgm.mute);
            Assert.False((bool)GameRun.Read("GameAudioManager.EffectSwitch"));
            Assert.True(GameRun.Press("MainMenuViewModel.OnClickSetting"));
            Assert.True(Find("Screens/SettingMessageBox/EffectToggle/Close").activeSelf);

            Assert.True(Play.StartRound("EnterSoloGame"));
            Assert.Equal(AudioName.BGMInGame, GameAudioManager.Instance.loopBgm.clip.name);
            Assert.True(GameAudioManager.Instance.loopBgm.mute);
        }

        [Fact]
        public void EffectsStopAndStayOffAsAskedAndAFadedOutBgmCanBeFadedInAgain()
        {
            GameRun.BootToMenu(GameRun.NewSaveFolder());
            var audio = GameAudioManager.Instance;
            var click = audio.transform.Find(AudioName.Click).GetComponent<AudioSource>();
            audio.PlayMultipleAudio(AudioName.Click, this, false);
            // PlayMultipleAudio with false leaves the click not playing.
            Assert.False(click.isPlaying);
            audio.PlaySingleLoopAudio(AudioName.Click);
            Assert.True(GameRun.Press("GameAudioManager.EffectSwitchCommand"));
            audio.StopSingleLoopAudio(AudioName.Click);
            Assert.True(GameRun.Press("GameAudioManager.EffectSwitchCommand"));
            // A loop stopped while effects are off stays stopped after effects are turned back on.
            Assert.False(click.isPlaying);

            audio.FadeOutBgm();
            EngineHost.RunFor(3f);
            // Three seconds after a fade-out the BGM has stopped, and FadeBgm starts it again at
            // once.
            Assert.False(audio.loopBgm.isPlaying);
            audio.FadeBgm(1f, AudioName.BGM);
            Assert.True(audio.loopBgm.isPlaying);
        }

        [Fact]
        public void TextsAndPicturesFollowTheLanguage()
        {
            GameRun.BootToMenu();
            var text = Find("LastLogin").GetComponent<Text>();
            var date = PlayerCharacter.Instance.LastStartGameTime;
            // The last-login text uses the long date pattern ("D") of the current language's
            // culture.
            Assert.Equal(string.Format(new CultureInfo("zh-CN"), "{0:D}", date), text.text);
            Assert.Equal("Logo_zh-CN", Find("Logo").GetComponent<Image>().sprite.name);

            // Language is shared singleton state, so finally puts zh-CN back for the tests that
            // follow.
            Localization.Instance.Language = "en-US";
            try
            {
                Assert.Equal(string.Format(new CultureInfo("en-US"), "{0:D}", date), text.text);
                Assert.Equal("Logo_en-US", Find("Logo").GetComponent<Image>().sprite.name);
                // Text 1215 in English begins with "The store".
                Assert.StartsWith("The store", Localization.Instance.Get(1215));
            }
            finally
            {
                Localization.Instance.Language = "zh-CN";
            }
        }
    }
}
