/*
 * Drives the audio manager through simulated frames. Each test builds a fresh library and manager,
 * then plays background music, sound effects or voice-over and checks source states, volumes, clip
 * names, callbacks, tasks and logs. Manager() is the shared setup and has to run first, because it
 * also sets _lib, which the tests read for entry lookups. The timing bounds in these tests fit
 * frames of about 1/60 s, so 30 frames is about half a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Zenject;

namespace Architecture.Tests
{
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// Each clip's length in seconds is the second argument. The tests later look these names
        /// up in other letter cases, so the lookups have to ignore case.
        /// </summary>
        private readonly AudioClip _calm1 = Clip("Calm1", 1f), _calm2 = Clip("Calm2", 2f), _menu = Clip("Menu", 1f),
            _click = Clip("Click", 0.5f), _long = Clip("Long", 5f), _voice = Clip("Voice", 1f), _orphan = Clip("Orphan", 1f);

        private BaseAudioLibrary _lib;

        /// <summary>
        /// Makes a mono clip of seconds × 1000 samples at 1000 Hz, so its length comes out in
        /// seconds. For example, Clip("Click", 0.5f) gives 500 samples, which is 0.5 s.
        /// </summary>
        private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

        /// <summary>
        /// Wires a library and an AudioManager through the container, as an installer would, and
        /// returns the manager by its interface.
        /// </summary>
        private IAudioManager Manager()
        {
            _lib = ScriptableObject.CreateInstance<BaseAudioLibrary>();
            // Calm1 is listed twice and there is a null slot. The library test expects six
            // initialized entries from these eight, so the duplicate and the null are dropped.
            _lib.entries = new List<AudioClip> { _calm1, _calm2, _menu, _click, _long, _voice, _calm1, null };
            // The Lost theme holds a clip that is not among the entries, which makes validation
            // log the error the library test looks for.
            _lib.soundThemeClipCollections = new List<SoundThemeClipCollection>
            {
                new SoundThemeClipCollection { stringTag = "Calm", audioClips = new List<AudioClip> { _calm1, _calm2 } },
                new SoundThemeClipCollection { stringTag = "Lost", audioClips = new List<AudioClip> { _orphan } }
            };
            // Called directly so that entriesInitializedList is built before the loop below reads
            // it.
            _lib.OnValidate();
            AudioMixerGroup music = new AudioMixerGroup { name = "Music" }, bgm = new AudioMixerGroup { name = "BGM" },
                sfx = new AudioMixerGroup { name = "SFX" };
            // Sends Calm1 and Calm2 to Music, Menu to BGM and every other entry to SFX. Menu is
            // the only BGM entry, which is why the mixer fallback and the random BGM lookup both
            // come out as Menu.
            foreach (var e in _lib.entriesInitializedList)
            {
                e.MixerGroup = e.Name.StartsWith("Calm") ? music : e.Name == "Menu" ? bgm : sfx;
            }
            // The container binds itself when created. The library goes in as an instance, and the
            // manager as a single that is made on first use.
            var container = new DiContainer();
            container.BindInstance(_lib);
            container.BindSingle<AudioManager>();
            // Initialize calls every binding's provider, so the single manager is built here with
            // the library injected, and Initialize runs on it if it is an IInitializable. Resolve
            // then returns that same instance through its IAudioManager binding.
            container.Initialize();
            return container.Resolve<IAudioManager>();
        }

        /// <summary>
        /// Clip name on the underlying AudioSource, which is what the assertions compare.
        /// </summary>
        private static string Playing(AudioSourceMono source) => source.GetAudioSource().clip.name;

        [Fact]
        public void PlayBgmByNameThenByIdFadesOverWithCallbacksAndANonLoopingTrackReplays()
        {
            var audio = Manager();
            audio.PlayBGM("calm1");
            var source = audio.CurrentBGM;
            Assert.Equal("Calm1", Playing(source));
            Assert.Equal(AudioSourceState.PLAYING, source.SourceState);

            var calls = new List<string>();
            // Switches by ID, uppercased to show that ID lookup ignores case, passing false, a 500
            // ms fade and two callback lists. The recorded strings show the first list runs once
            // the old track is silent (Calm1 still set, volume 0) and the second once Calm2 is
            // set.
            audio.PlayBGM(_lib.GetSoundPresetByName("Calm2").ID.ToUpperInvariant(), false, 500,
                new List<Action> { () => calls.Add("silenced " + Playing(source) + " " + source.GetVolume()) },
                new List<Action> { () => calls.Add("new " + Playing(source)) });
            Frames.Run(15);
            // 15 frames is about half of the 500 ms fade, so the volume is partway down from 0.5
            // and neither callback has run yet.
            Assert.InRange(source.GetVolume(), 0.05f, 0.45f);
            Assert.Empty(calls);
            Assert.True(Frames.RunUntil(() => calls.Count == 2, 40));
            Assert.Equal(new[] { "silenced Calm1 0", "new Calm2" }, calls);
            // The same source carries the new track, with its volume back at 0.5 and no volume
            // transition still running.
            Assert.Same(source, audio.CurrentBGM);
            Assert.Equal(0.5f, source.GetVolume());
            Assert.False(source.IsTransVolume);

            var ends = 0;
            source.OnFinishedPlaying += () => ends++;
            // Calm2 is 2 s, about 120 frames. One frame after it finishes, the test expects it
            // playing Calm2 again.
            Assert.True(Frames.RunUntil(() => ends == 1, 130));
            Frames.Step();
            Assert.Equal(AudioSourceState.PLAYING, source.SourceState);
            Assert.Equal("Calm2", Playing(source));

            // An unknown name logs a warning that contains it and leaves the current track
            // playing.
            audio.PlayBGM("nope");
            Frames.Run(3);
            Assert.Contains(Logs, l => l.type == LogType.Warning && l.message.Contains("nope"));
            Assert.Equal("Calm2", Playing(audio.CurrentBGM));
            Assert.Equal(AudioSourceState.PLAYING, source.SourceState);
        }

        [Fact]
        public void PauseHoldsTheTrackResumeGoesOnAndStopFadesOutAndDestroys()
        {
            var audio = Manager();
            audio.PlayBGM("Calm1", false);
            var source = audio.CurrentBGM;
            float endedAt = 0;
            source.OnFinishedPlaying += () => endedAt = endedAt > 0 ? endedAt : Time.time;
            // 30 frames of play is about 0.5 s of the 1 s clip. The 120 paused frames that follow
            // (2 s) neither advance the track nor finish it.
            Frames.Run(30);
            audio.PauseBGM();
            Frames.Run(120);
            Assert.Equal(AudioSourceState.PAUSED, source.SourceState);
            Assert.False(source.GetAudioSource().isPlaying);
            Assert.Equal(0f, endedAt);

            audio.ResumeBGM();
            Assert.Equal(AudioSourceState.PLAYING, source.SourceState);
            Assert.True(Frames.RunUntil(() => endedAt > 0, 40));
            // About 2.5 s had passed at resume and 0.5 s of the clip remained, so the end lands
            // near 3 s.
            Assert.InRange(endedAt, 2.99f, 3.05f);

            // StopBGM fades out instead of cutting off: after 30 frames the source still exists,
            // with its volume partway down.
            audio.StopBGM();
            Frames.Run(30);
            // On engine objects, == and != treat destroyed objects as null, so these checks tell
            // whether the source and its object were destroyed.
            Assert.True(source != null);
            Assert.InRange(source.GetVolume(), 0.1f, 0.4f);
            Assert.True(Frames.RunUntil(() => audio.CurrentBGM == null, 40));
            Assert.True(source.gameObject == null);
        }

        [Fact]
        public void ThemeTagPicksAnotherTrackFallsBackToBgmMixerAndChainsANonLoopingTrack()
        {
            var audio = Manager();
            audio.PlayBGM("Calm1");
            // With Calm1 playing, the Calm theme (matched ignoring case) picks its other clip,
            // Calm2. Asking again while Calm2 plays picks Calm1.
            audio.PlayBGMFromThemeTag("cALM");
            Frames.Run(2);
            Assert.Equal("Calm2", Playing(audio.CurrentBGM));
            audio.PlayBGMFromThemeTag("Calm");
            Frames.Run(2);
            Assert.Equal("Calm1", Playing(audio.CurrentBGM));

            // An unknown tag falls back to a track on the BGM mixer group, which here can only be
            // Menu.
            audio.PlayBGMFromThemeTag("missing");
            Frames.Run(2);
            Assert.Equal("Menu", Playing(audio.CurrentBGM));

            // With Calm set as the theme tag, the non-looping Calm1 is followed by a track from
            // that theme when it ends. Here that is Calm2, and the follow-up loops.
            audio.SetBGMThemeTag("Calm");
            audio.PlayBGM("Calm1", false, 100);
            Assert.True(Frames.RunUntil(() => Playing(audio.CurrentBGM) == "Calm1", 20));
            Assert.True(Frames.RunUntil(() => Playing(audio.CurrentBGM) == "Calm2", 80));
            Assert.True(audio.CurrentBGM.IsLoop());
        }

        [Fact]
        public void AssignedSourcePlaysTheNextBgmAndThePausedOneComesBackWhenItEnds()
        {
            var audio = Manager();
            audio.PlayBGM("Menu");
            var menu = audio.CurrentBGM;
            var custom = audio.CreateNewSource("cutscene music");
            // Assigning the new source with true, false leaves the menu track PAUSED yet still
            // audible at reduced volume after 30 frames, and no exception may be logged.
            audio.AssignCurrentBGMSource(custom, true, false);
            Frames.Run(30);
            Assert.DoesNotContain(Logs, l => l.type == LogType.Exception);
            Assert.Equal(AudioSourceState.PAUSED, menu.SourceState);
            Assert.True(menu.GetAudioSource().isPlaying);
            Assert.InRange(menu.GetVolume(), 0.1f, 0.4f);

            // The next BGM goes to the assigned source. 40 frames later the menu's AudioSource has
            // stopped, while its state stays PAUSED.
            audio.PlayBGM("Calm1", false);
            Frames.Run(2);
            Assert.Same(custom, audio.CurrentBGM);
            Assert.Equal(AudioSourceState.PLAYING, custom.SourceState);
            Frames.Run(40);
            Assert.False(menu.GetAudioSource().isPlaying);
            Assert.Equal(AudioSourceState.PAUSED, menu.SourceState);

            var menuEnded = false;
            menu.OnFinishedPlaying += () => menuEnded = true;
            // When the 1 s Calm1 ends, the menu track becomes current again, plays at 0.5 volume
            // and runs to its own finish.
            Assert.True(Frames.RunUntil(() => audio.CurrentBGM == menu, 30));
            Assert.Equal(AudioSourceState.PLAYING, menu.SourceState);
            Assert.Equal(0.5f, menu.GetVolume());
            Assert.True(Frames.RunUntil(() => menuEnded, 70));
        }

        [Fact]
        public void AssigningASourceWithoutPauseLetsTheCurrentTrackPlayOutOnce()
        {
            var audio = Manager();
            audio.PlayBGM("Calm1", false);
            var calm = audio.CurrentBGM;
            var ends = 0;
            calm.OnFinishedPlaying += () => ends++;
            Frames.Run(10);
            // With default arguments, assigning a source leaves Calm1 playing. It finishes exactly
            // once and ends NOT_PLAYING, with no replay as in the first test.
            audio.AssignCurrentBGMSource(audio.CreateNewSource("cutscene music"));
            Frames.Run(20);
            Assert.Equal(AudioSourceState.PLAYING, calm.SourceState);
            Assert.Equal(0, ends);
            Assert.True(Frames.RunUntil(() => ends > 0, 60));
            Frames.Run(5);
            Assert.Equal(AudioSourceState.NOT_PLAYING, calm.SourceState);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void AFadedStopStopsTheSourceWhenTheFadeEnds()
        {
            var audio = Manager();
            audio.PlayAudioVO("Long");
            var voice = audio.CurrentVO.Single();
            // The second voice-over, with true and a 500 ms fade, fades out the Long one. It is
            // still playing after 20 frames and destroyed within 20 more, around the 30 frames the
            // fade takes.
            audio.PlayAudioVO(_lib.GetSoundPresetByName("Voice"), true, 500);
            Frames.Run(20);
            Assert.True(voice.GetAudioSource().isPlaying);
            Assert.True(Frames.RunUntil(() => voice == null, 20));
        }

        [Fact]
        public void SfxByNameEntryAndReferencePlayOnNewSourcesThatGoWhenTheClipEnds()
        {
            var audio = Manager();
            // Name lookup ignores case, and the source plays through the SFX mixer group set in
            // Manager().
            var byName = audio.PlaySFXAsync("CLICK");
            var first = audio.CurrentSfx.Single();
            Assert.Equal(AudioSourceState.PLAYING, first.SourceState);
            Assert.Equal("SFX", first.GetAudioSource().outputAudioMixerGroup.name);
            var byEntry = audio.PlaySFXAsync(_lib.GetSoundPresetByName("Voice"));
            var byReference = audio.PlaySFXAsync(new AudioLibraryEntryReference
                { referenced = new List<AudioLibraryEntry> { _lib.GetSoundPresetByName("Long") } }, false);
            // Each call made its own source, and CurrentSfx keeps them in play order.
            Assert.Equal(new[] { "Click", "Voice", "Long" }, audio.CurrentSfx.Select(s => s.preset.Name));

            // The click is 0.5 s, so its task succeeds near Time.time 0.5. One frame later its
            // source is destroyed and dropped from CurrentSfx.
            Assert.True(Frames.RunUntil(() => byName.Status != UniTaskStatus.Pending, 40));
            Assert.Equal(UniTaskStatus.Succeeded, byName.Status);
            Assert.InRange(Time.time, 0.49f, 0.54f);
            Frames.Step();
            Assert.True(first == null);
            Assert.Equal(new[] { "Voice", "Long" }, audio.CurrentSfx.Select(s => s.preset.Name));
            // Voice's 1 s task completes next, leaving only the 5 s Long, whose task is still
            // pending.
            Assert.True(Frames.RunUntil(() => byEntry.Status != UniTaskStatus.Pending, 40));
            Assert.Single(audio.CurrentSfx);
            Assert.Equal(UniTaskStatus.Pending, byReference.Status);
        }

        [Fact]
        public void StopSfxByNameStopsOnlyThoseStopAllStopsTheRestAndMissingSoundsPlayNothing()
        {
            var audio = Manager();
            audio.PlaySFXAsync("Click").Forget();
            audio.PlaySFXAsync("click").Forget();
            var longOne = audio.PlaySFXAsync("Long");
            // Stopping by name ignores case and ends both clicks but not Long, which keeps
            // playing.
            var stop = audio.StopSFXAsync("CLICK");
            Assert.True(Frames.RunUntil(() => stop.Status == UniTaskStatus.Succeeded, 5));
            Frames.Step();
            Assert.Equal(new[] { "Long" }, audio.CurrentSfx.Select(s => s.preset.Name));
            Assert.Equal(AudioSourceState.PLAYING, audio.CurrentSfx[0].SourceState);

            audio.PlaySFXAsync("Voice").Forget();
            // StopAll empties CurrentSfx within a few frames and completes the Long task as
            // Succeeded, even though it was cut short.
            var all = audio.StopAllSFXAsync();
            Assert.True(Frames.RunUntil(() => all.Status == UniTaskStatus.Succeeded && audio.CurrentSfx.Count == 0, 5));
            Assert.Equal(UniTaskStatus.Succeeded, longOne.Status);

            // A missing name and an empty reference each log the missing-sound message, two in
            // all, so the unknown voice-over does not log that message. None of the three calls
            // leaves an AudioSource behind.
            audio.PlaySFXAsync("nope").Forget();
            audio.PlaySFXAsync(new AudioLibraryEntryReference { referenced = new List<AudioLibraryEntry>() }, false).Forget();
            audio.PlayAudioVO("nope");
            Frames.Step();
            Assert.Equal(2, Logs.Count(l => l.message == "Cannot create sfx source mono with missing sound"));
            Assert.Empty(audio.CurrentSfx);
            Assert.Empty(audio.CurrentVO);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<AudioSource>());
        }

        [Fact]
        public void VoiceOverStopsTheEarlierOnesUnlessAskedToKeepThem()
        {
            var audio = Manager();
            audio.PlayAudioVO("Voice");
            // Passing false keeps Voice playing alongside Long.
            audio.PlayAudioVO("Long", false);
            var earlier = audio.CurrentVO.ToList();
            Assert.Equal(2, earlier.Count);
            Assert.All(earlier, v => Assert.Equal(AudioSourceState.PLAYING, v.SourceState));

            // A default call stops and destroys both earlier voice-overs within three frames.
            audio.PlayAudioVO("Click");
            Frames.Run(3);
            Assert.Equal("Click", audio.CurrentVO.Single().preset.Name);
            Assert.Equal(AudioSourceState.PLAYING, audio.CurrentVO[0].SourceState);
            Assert.All(earlier, v => Assert.True(v == null));
        }

        [Fact]
        public void LibraryLooksUpEntriesThemesAndMixersAndValidatesThemeClips()
        {
            // Setup alone logs the orphan-clip error caused by the Lost theme.
            Manager();
            Assert.Contains(Logs, l => l.type == LogType.Error &&
                                      l.message == "Orphan clip from sountThemeClipCollection not assigned in initializedEntries");
            // Eight entries, minus the second Calm1 and the null, leave six.
            Assert.Equal(6, _lib.entriesInitializedList.Count);
            // Name and ID lookups ignore case, and Data is the clip itself.
            var click = _lib.GetSoundPresetByName("cLiCk");
            Assert.Same(_click, click.Data);
            Assert.Same(click, _lib.GetLibraryEntryByID(click.ID.ToUpperInvariant()));
            Assert.Null(_lib.GetSoundPresetByName("nope"));
            Assert.Null(_lib.GetLibraryEntryByID("nope"));
            Assert.Equal(new[] { _calm1, _calm2 }, _lib.GetSoundThemeClipCollectionsByTag("CALM").audioClips);
            Assert.Null(_lib.GetSoundThemeClipCollectionsByTag("none"));
            // Menu is the only BGM entry, so the random pick is fixed. The mixer name also matches
            // ignoring case.
            Assert.Equal("Menu", _lib.GetRandomBGMSoundPresetFromMixerName("Bgm").Name);
            Assert.Null(_lib.GetRandomBGMSoundPresetFromMixerName("none"));
        }
    }
}
